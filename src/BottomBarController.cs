/*
 * Keeps one instantiated bar per BottomBarType and chooses which one to show for a selected
 * object. Show tests the object in a fixed order (avatar, unit, damaged repairable, upgradable
 * with its dependency checks, sellable, removable) and opens the first match; an object that
 * matches none leaves the current bar as it was. Open always closes the current bar first, so at
 * most one bar is tracked, and it reports upgradable selections to the scenario logic.
 */
using System.Collections.Generic;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using UnityEngine;
using UnityEngine.UI;

public class BottomBarController : MonoBehaviour
{
	private Dictionary<BottomBarType, BottomBarBase> _lookup;
	private BottomBarBase _currentBottomBar;

	public void Awake()
	{
		_lookup = new Dictionary<BottomBarType, BottomBarBase>();
	}

	public void AddType(BottomBarType type, BottomBarBase prefab)
	{
		if(prefab == null)
		{
			return;
		}
		
		BottomBarBase newBar = (BottomBarBase) MonoBehaviour.Instantiate(prefab);

		// Each type can be added only once, because Dictionary.Add throws on a duplicate key. A
		// skipped null prefab leaves its type unregistered, and opening that type later throws in
		// the lookup.
		_lookup.Add(type, newBar);
	}
	
	public bool IsOpen()
	{
		return _currentBottomBar != null;
	}
	
	public void Show(PurchasableObject obj)
	{
		string type = obj.GetCoreType();
		
		if(type == "avatar")
		{
			Open(BottomBarType.AVATAR, obj);
			return;
		}
	
		if(type == "unit")
		{
			// If map is mine open defense bar otherwise open attack bar
			if(MapManager.IsLocalPlayersMap())
			{
				Open(BottomBarType.UNIT_DEFENSE, obj);
			}
			else
			{
				Open(BottomBarType.UNIT_ATTACK, obj);
			}
			
			return;
		}
		
		RepairableObject repairable = obj as RepairableObject;

		//Show repair bar!
		if(repairable != null && repairable.GetHealth() < repairable.GetMaxHealth())
		{
			Open(BottomBarType.REPAIR, obj);
			return;
		}

		UpgradableObject upgradable = obj as UpgradableObject;
		
		//Show headquarters bar.
		if(upgradable != null)
		{
			//Dependency for other buildings upgrade
			if(GameManager.IsUpgradeDependency(upgradable))
			{
				Open(BottomBarType.HEADQUARTERS, obj);
				return;
			}
			
			//Dependency for other unit ugrades, like research lab
			if(GameManager.IsResearchDependency(upgradable))
			{
				Open(BottomBarType.RESEARCH, obj);
				return;
			}
			
			GridObjectVO depVo = GameManager.GetDependencyObject("unit");
			
			// The object GetDependencyObject returns for "unit" is matched by id and type; a match
			// sends a scenario logic event and opens the barracks bar.
			if(depVo != null && depVo.id == upgradable.GetCoreId() && depVo.type() == upgradable.GetCoreType())
			{
				ScenarioManager.LogicEvent("SequenceTrainUnits", "Selected_Barracks");

				Open(BottomBarType.BARRACKS, obj);
				return;
			}
			
			// Upgradables with a single level fall through to the sell and remove checks.
			if(upgradable.GetMaxLevel() > 1)
			{
				Open(BottomBarType.BUILDING, obj);
				return;
			}
		}
		
		//Show sellable bar!
		if(obj.CorePurchase.sellPrice > 0)
		{
			Open(BottomBarType.SELLABLE, obj);
			return;
		}
		
		// Show removable bar
		DecorationObject dec = obj as DecorationObject;
		
		if(dec != null && dec.PlayerDecoration.removalCost > 0)
		{
			Open(BottomBarType.REMOVABLE, obj);
			return;
		}
	}

	public void Close(bool deselect=false)
	{
		if(_currentBottomBar != null)
		{
			_currentBottomBar.Close(deselect);
			_currentBottomBar = null;
			
			// The event fires only when a bar was actually open.
			EventManager.OnScenarioEvent("CloseBottomBar");
		}
	}

	private void Open(BottomBarType type, PurchasableObject obj)
	{
		Close();
		_currentBottomBar = _lookup[type];
		_currentBottomBar.Open(obj);
		
		if(obj is UpgradableObject)
		{
			// For unique id 42 the id reads "Selected;42;" followed by the core name.
			string id = "Selected;" + obj.GetUniqueId() + ";" + obj.GetCoreName(false);
			
			ScenarioManager.LogicEvent("SequenceUpgradeObject", "SelectedObject");
			ScenarioManager.LogicEvent("SequenceUpgradeObject", id);
		}
	}
}
