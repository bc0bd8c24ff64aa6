/*
 * Runs the unit upgrade dialog. It lists the unlocked units that have a positive sortOrder. For
 * the unit chosen, it shows the stat bars for the current, next and maximum level, the research
 * time, and an upgrade button that depends on any research in progress. Awake localises the
 * labels, wires the buttons and subscribes to scenario events. Open then rebuilds the list if a
 * rebuild is flagged, and SetItem redraws the selected unit. While the shown unit is being
 * researched, a one-second timer drives the countdown. Research and dependency events either
 * redraw the dialog at once when it is open or flag a rebuild for the next Open.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using UnityEngine.UI;

public class DialogUpgradeUnit : DialogBaseUpgrade
{
	[Header("References")]
	public UpgradeBar						healthBar;
	public UpgradeBar						accuracyBar;
	public UpgradeBar						actionPointBar;
	public UpgradeBar						attackBuildingBar;
	public UpgradeBar						attackUnitBar;
	public UpgradeBar						attackRadiusBar;
	public UpgradeBar						areaOfEffectBar;
	public Text								healthBarTitle;
	public Text								accuracyBarTitle;
	public Text								actionPointBarTitle;
	public Text								attackBuildingBarTitle;
	public Text								attackUnitBarTitle;
	public Text								attackRadiusBarTitle;
	public Text								areaOfEffectTitle;





	#region - Variables and Getters/Setters ...

	/// <summary>
	/// The unit shown in the detail panel. It stays null until RebuildUnitList or a list click sets
	/// it.
	/// </summary>
	private		UnitVO								item;
	private		UpgradeItem							selectedItem;
	/// <summary>
	/// Non-null only while research of the shown unit is counting down. StartUpdater creates it and
	/// ClearUpdater nulls it again.
	/// </summary>
	private		Timer								updater;
	/// <summary>
	/// Holds the result of GetResearchData from the last SetItem. Non-null means some unit is being
	/// researched, and OnUpgradeClick uses that to choose between finishing and starting research.
	/// </summary>
	private		PlayerUnitLevelVO					researchInProgress;
	/// <summary>
	/// Maps each list entry to its unit. GenerateObjectList rebuilds it, and selection and click
	/// handling look units up through it.
	/// </summary>
	private		Dictionary<UpgradeItem, UnitVO>		objectLookup;
	/// <summary>
	/// Starts true in Awake so that the first Open builds the list. While the dialog is closed,
	/// OnUpgradeEvent sets it again instead of redrawing.
	/// </summary>
	private		bool								_rebuildRequired;

	#endregion





	#region - Initialisation & Destruction ...

	private void Awake()
	{
		gameObject.SetActive(false);

		// Translate
		Langify(upgradeTimeTitle.text, 		"uiResearchTime");
		Langify(healthBarTitle.text, 		"uiUpgradeUnitHealth");
		Langify(accuracyBarTitle.text, 		"uiUpgradeUnitAccuracy");
		Langify(actionPointBarTitle.text, 	"uiUpgradeUnitEnergy");
		Langify(attackBuildingBarTitle.text,"uiUpgradeUnitBuildings");
		Langify(attackUnitBarTitle.text, 	"uiUpgradeUnitUnits");
		Langify(attackRadiusBarTitle.text, 	"uiUpgradeUnitRange");
		Langify(areaOfEffectTitle,			"uiUpgradeUnitAreaOfEffect");

		// Setup buttons
		UIManager.SetOnClick("UpgradeUnitButton", upgradeButton, OnUpgradeClick);
		// The close button is optional. If nothing is found at "bg/closeButton", no handler is
		// attached.
		Button close = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
		if (close != null)
		{
			UIManager.SetOnClick(close, button => Close());
		}

		// Allow clicking off the dialog
		SetCloseDetector();


		// Events
		_rebuildRequired = true;
		// This subscription is made once in Awake, so events still arrive while the dialog is
		// closed.
		EventManager.event_ScenarioEvent += OnUpgradeEvent;

	}

	/// <summary>
	/// Rebuilds the list entries, then picks a default unit if none is chosen yet. The default is
	/// the first SortedUnitData entry with a positive sortOrder; the unlock check
	/// GenerateObjectList applies is not used here.
	/// </summary>
	private void RebuildUnitList()
	{
		ClearObjectList();
		GenerateObjectList();

		if (item == null)
		{
			foreach (UnitVO vo in GameManager.SortedUnitData)
			{
				if (vo.sortOrder > 0)
				{
					SetItem(vo);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Redraws everything for one unit and remembers it as item. It fetches level data for the
	/// current level, the next level and maxLevels, then falls back wherever a lookup returns null.
	/// </summary>
	private void SetItem(UnitVO unit)
	{
		item							= unit;

		int currentLevel				= GameManager.GetCurrentUnitLevel(unit.id);
		UnitLevelVO currentLevelData	= GameManager.GetUnitLevelVO(unit.id, currentLevel);
		UnitLevelVO nextLevelData		= GameManager.GetUnitLevelVO(unit.id, currentLevel+1);
		UnitLevelVO maxLevelData		= GameManager.GetUnitLevelVO(unit.id, unit.maxLevels);

		
		// With no data for the current level, a level-one record is built from the unit's base
		// stats.
		if (currentLevelData == null)	currentLevelData = GetLevelOneData(unit);
		// When no next or max level data exists, such as at the top level, the current data is
		// reused, so the bars show no further gain.
		if (nextLevelData == null)		nextLevelData = currentLevelData;
		if (maxLevelData == null)		maxLevelData = currentLevelData;

		// Set title
		SetTitle(unit.GetName(), currentLevel);

		// Set time left
		SetTimeLeft(nextLevelData.researchTime);

		// Load image
		string image = unit.GetLargePortrait();
		Sprite sprite = InterfaceController.GetPortrait(image);
		imageContainer.sprite = sprite;


		// Bar values
		SetBarValue(healthBar, 				currentLevelData.maxHealth, 			nextLevelData.maxHealth, 		maxLevelData.maxHealth);
		SetBarValue(accuracyBar, 			currentLevelData.accuracy,			 	nextLevelData.accuracy, 		maxLevelData.accuracy);
		SetBarValue(actionPointBar, 		currentLevelData.actionPointTime, 		nextLevelData.actionPointTime, 	maxLevelData.actionPointTime);
		SetBarValue(attackBuildingBar, 		currentLevelData.attackVsBuilding,		nextLevelData.attackVsBuilding, maxLevelData.attackVsBuilding);
		SetBarValue(attackUnitBar, 			currentLevelData.attackVsUnit,			nextLevelData.attackVsUnit, 	maxLevelData.attackVsUnit);
		SetBarValue(attackRadiusBar, 		currentLevelData.attackRadius,			nextLevelData.attackRadius, 	maxLevelData.attackRadius);
		SetBarValue(areaOfEffectBar, 		currentLevelData.blastRadius, 			nextLevelData.blastRadius, 		maxLevelData.blastRadius);

		// Item display
		SetObjectDisplay(unit);


		// Upgrade button and research check
		researchInProgress = GameManager.GetResearchData();
		// There are three cases: no research running, this unit being researched, or another unit
		// being researched.
		if (researchInProgress == null)
		{
			SetUpgradeButton("uiUpgradeBtn", nextLevelData.researchCost, nextLevelData.researchCostResource);

			// The level check is inclusive. For example, maxLevels 3 and current level 3 disables
			// the button with the max-level message.
			if (unit.maxLevels <= GameManager.GetCurrentUnitLevel(unit.id))
			{
				// Max level
				SetUpgradeAvailable(false, L.S("uiUpgradeMaxLevel"));
			}
			else if (GameManager.GetResearchDependencyLevel() < nextLevelData.minResearchLevel)
			{
				// The localised template takes %s for the required level and %u for the
				// upper-cased dependency name. A literal backslash-n in the text becomes a real
				// line break.
				GridObject research	= GameManager.GetResearchDependency();
				string name 		= research.GetCoreName(true);
				string message 		= L.S("uiUnitUpgradeRequired");
				message 			= message.Replace("%s", nextLevelData.minResearchLevel.ToString());
				message 			= message.Replace("%u", name.ToUpper());
				message				= message.Replace("\\n", "\n");
				SetUpgradeAvailable(false, message);
			}
			else
			{
				SetUpgradeAvailable(true);
			}
		}
		else if (researchInProgress.unitId == unit.id)
		{
			// No cost is set here. StartUpdater calls OnTimerUpdate at once, which labels the
			// button as the finish action with its current cost.
			SetUpgradeAvailable(true);
			StartUpdater();
		}
		else
		{
			// Only one research can run at a time, so the cost is still shown but the button is
			// disabled with an explanation.
			SetUpgradeButton("uiUpgradeBtn", nextLevelData.researchCost, nextLevelData.researchCostResource);
			SetUpgradeAvailable(false, L.S("uiResearchAlreadyActive"));
		}
	}

	/// <summary>
	/// Tolerates unassigned bars, so a prefab can leave some bars out. The bar label is always
	/// empty.
	/// </summary>
	private void SetBarValue(UpgradeBar display, int current, int next, int max)
	{
		if (display == null) return;

		display.SetBarDisplay(current, next, max, string.Empty);
	}

	/// <summary>
	/// Creates the timer only if none exists, which is why a unit switch must call ClearUpdater
	/// first. It runs every second with a repeat count of -1, and it is called once right away so
	/// the countdown appears without a one-second delay.
	/// </summary>
	private void StartUpdater()
	{
		if (updater == null)
		{
			updater = new Timer(1d, -1, OnTimerUpdate, TimerType.FIXED);
			OnTimerUpdate();
		}
	}

	private void ClearUpdater()
	{
		if (updater == null) return;

		updater.Remove();
		updater = null;
	}

	/// <summary>
	/// Builds a level-one record by copying the base UnitVO stats, for units with no level table
	/// entry.
	/// </summary>
	private UnitLevelVO GetLevelOneData(UnitVO unit)
	{
		UnitLevelVO vo = new UnitLevelVO();
		vo.level = 1;
		vo.unitId = unit.id;
		vo.maxHealth = unit.maxHealth;
		vo.maxActionPoints = unit.maxActionPoints;
		vo.actionPointTime = unit.actionPointTime;
		vo.attackAPCost = unit.attackAPCost;
		vo.ammoQuantity = unit.ammoQuantity;
		vo.ammoResource = unit.ammoResource;
		vo.attackAmmoCost = unit.attackAmmoCost;
		vo.attackRadius = unit.attackRadius;
		vo.attackVsBuilding = unit.attackVsBuilding;
		vo.attackVsUnit = unit.attackVsUnit;
		vo.attackRadius = unit.attackRadius;
		vo.accuracy = unit.accuracy;
		vo.speed = unit.speed;
		return vo;
	}
	
	#endregion





	#region - DialogBase Callbacks ...

	public override void Open()
	{
		// A full rebuild is needed only after a relevant event while closed; the current item is
		// refreshed either way, to pick up elapsed time and a research finished meanwhile.
		if (_rebuildRequired)
		{
			RebuildUnitList();
			_rebuildRequired = false;
		}
		SetItem(item);

		base.Open();
	}

	/// <summary>
	/// Stops the countdown timer so that it does not keep running and redrawing while the dialog is
	/// hidden.
	/// </summary>
	public override void Close()
	{
		ClearUpdater();
		base.Close();
	}

	/// <summary>
	/// Untoggles the previously selected entry, then toggles the entry whose unit is the same
	/// reference as current. If no entry matches, nothing is highlighted.
	/// </summary>
	void SetObjectDisplay (UnitVO current)
	{
		// Disable previous selection
		if (selectedItem != null)
		{
			selectedItem.button.Toggle(false);
		}


		// Find selected object
		foreach (var pair in objectLookup)
		{
			if (pair.Value == current)
			{
				pair.Key.button.Toggle(true);
				selectedItem = pair.Key;
				break;
			}
		}
	}

	/// <summary>
	/// Creates fresh entries and a fresh lookup. Units with a sortOrder of zero or below, and
	/// locked units, are skipped.
	/// </summary>
	void GenerateObjectList ()
	{
		// Add current units
		objectList = new List<UpgradeItem>();
		objectLookup = new Dictionary<UpgradeItem, UnitVO>();
		
		int currentLevel;
		
		
		foreach (var unit in GameManager.SortedUnitData)
		{
			if (unit.sortOrder <= 0)
				continue;
			
			if (GameManager.IsUnitUnlocked(unit) == false)
				continue;
			
			currentLevel = GameManager.GetCurrentUnitLevel(unit.id);
			
			AddUpgradableItem(unit, currentLevel);
		}
	}

	/// <summary>
	/// Creates one list entry through the base overload using the unit's name, level and portrait.
	/// If the entry is for the shown unit, it is preselected.
	/// </summary>
	void AddUpgradableItem (UnitVO unit, int level)
	{
		string name 	= unit.GetName();
		Sprite portrait = InterfaceController.GetPortrait(unit.GetPortraitName());
		
		UpgradeItem item = AddUpgradableItem(name, level, portrait);
		
		if (this.item == unit)
		{
			selectedItem = item;
			item.button.Toggle(true);
		}
		
		// The handler is bound to the button's offState. OnItemSelected finds the UpgradeItem on
		// that button's parent, so offState must be a direct child of the entry.
		UIManager.SetOnClick(item.button.offState, OnItemSelected);
		objectLookup.Add(item, unit);
	}
	
	#endregion





	#region - Button Callbacks ...

	/// <summary>
	/// researchInProgress is non-null only when SetItem enabled the button for the unit being
	/// researched, so a click then finishes that research. Otherwise the click starts research on
	/// item. Either way the dialog closes.
	/// </summary>
	private void OnUpgradeClick (Button button)
	{
		if (researchInProgress != null)
		{
			ActionManager.DoRequestCompleteResearch(item, true);
		}
		else
		{
			ActionManager.DoRequestStartResearch(item);
		}
		
		Close();
	}

	/// <summary>
	/// While time remains, it refreshes the countdown and the finish cost in cash. Once time
	/// reaches zero, or when no research is known, it stops the timer and reruns SetItem, which
	/// fetches fresh research data.
	/// </summary>
	void OnTimerUpdate ()
	{
		if (researchInProgress != null)
		{
			int timeLeft = researchInProgress.GetTimeLeft();
			
			if (timeLeft > 0)
			{
				SetTimeLeft(timeLeft);
				SetUpgradeButton("uiFinishResearch", researchInProgress.GetFinishCost(), "cash");
				return;
			}
		}

		ClearUpdater();
		SetItem(item);
	}

	void OnItemSelected (Button button)
	{
		GameObject buttonObject = button.gameObject.transform.parent.gameObject;
		UpgradeItem item = buttonObject.GetComponent<UpgradeItem>();
		
		if (item != null)
		{
			// The timer is cleared first because StartUpdater will not replace a timer that still
			// exists.
			ClearUpdater();
			UnitVO unit = objectLookup[item];
			SetItem(unit);
		}
	}
	
	#endregion





	#region - Event Listeners ...

	/// <summary>
	/// A research start for the shown unit redraws it directly. A research finish for the shown
	/// unit, or UPGRADE_COMPLETE for an object the units depend on, needs a full rebuild because
	/// list levels and requirements change.
	/// </summary>
	void OnUpgradeEvent (string id, object data)
	{
		PlayerUnitLevelVO levelData = data as PlayerUnitLevelVO;

		bool refresh = false;
		if (id == EventManager.START_UNIT_RESEARCH)
		{
			if (levelData != null && item != null && levelData.unitId == item.id)
			{
				SetItem(item);
			}
		}
		else if (id == EventManager.FINISH_UNIT_RESEARCH)
		{
			if (levelData != null && item != null)
			{
				if (levelData.unitId == item.id)
				{
					refresh = true;
				}
			}
		}
		else if (id == EventManager.UPGRADE_COMPLETE)
		{
			// The event data may not be an UpgradableObject, in which case u is null. That null is
			// still passed to the dependency check.
			UpgradableObject u = data as UpgradableObject;
			if (GameManager.IsObjectDependency("unit", u) == true)
			{
				refresh = true; 
			}
		}


		// Need to refresh display?
		if (refresh == true)
		{
			// Redraws immediately when visible. Otherwise only the flag is set, and Open performs
			// the rebuild later.
			if (IsOpen() == true)
			{
				RebuildUnitList();
				ClearUpdater();
				SetItem(item);
			}
			else
			{
				_rebuildRequired = true;
			}
		}
	}
	
	#endregion
}
