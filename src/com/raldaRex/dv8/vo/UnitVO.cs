/*
 * Unit definition adding combat, training and presentation data to travelling object data.
 * CreatePrefab loads and parents a prefab carrying a UnitObject component. The portrait getters
 * derive missing names and store them in their fields. GetMaxAllowed lifts the cap while
 * GameManager.Population is active, and LevelData swaps in the record for the unit's current
 * level.
 */
using UnityEngine;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo {
[System.Serializable]
public class UnitVO : TravellingObjectVO, IVOIn {

	public bool		isIgnoreLineOfSight;
	public bool		isIgnoreCover;
	public string 	smallPortraitName;
	public string 	largePortraitName;
	public string 	firingEffectId;
	public string 	impactEffectId;
	public string 	deathSoundLibraryName;
	public string 	deathSoundClassName;
	public string 	classNameTrained;
	public string 	battleIconClassName;
	public string 	ammoResource;
	public string 	aiAttackPreference;
	public int 		shopUnlockCost;
	public int 		trainingTime;
	public int 		trainNowCost;
	public int 		powReleaseCost;
	public int 		ammoQuantity;
	public int 		attackVsUnit;
	public int 		teleportCooldown;
	public int 		attackVsBuilding;
	public int 		attackRadius;
	public int 		attackAPCost;
	public int 		attackAmmoCost;
	public int 		reloadTime;
	public int 		maxLevels;
	public int 		population;
	public int 		accuracy;
	public bool 	isModerator;
	public bool 	isRecon;
	public bool		isHealer;
	public bool 	isMelee;
	public bool 	isStealth;
	public int 		recallTime;
	public int 		trainIndex;
	public int 		blastRadius;
	
	
	public UnitVO() {
		_type = "unit";
	}
	
	public override GridObject CreatePrefab() {
		GameObject mapContainer = game.MapManager.GetMapContainer();
		GameObject prefab = game.PrefabManager.LoadUnit(name);
		if(prefab == null) return null;
		if(mapContainer != null) prefab.transform.parent = mapContainer.transform;
		
		GridObject grid = prefab.GetComponent<UnitObject>();
		grid.SetPrefab(prefab);
		
		return grid;
	}
	
	public override string GetPortraitAtlas() {
		return "UnitPortrait";
	}
	
	public override string GetPortraitName() {
		// An empty name is replaced and stored on the first call: if the base name is "X", the
		// field becomes "X_Small" and later calls return it directly.
		if(string.IsNullOrEmpty(smallPortraitName)) smallPortraitName = base.GetPortraitName() + "_Small";
		return smallPortraitName;
	}
	
	public override string GetLargePortrait() {
		// Built from the base portrait name rather than GetPortraitName, so the result is
		// "X_Large", not "X_Small_Large".
		if(string.IsNullOrEmpty(largePortraitName)) largePortraitName = base.GetPortraitName() + "_Large";			
		return largePortraitName;
	}
	
	public override int GetLevelRequired() {
		return minLevel;
	}
	
	public override int GetMaxAllowed() {
		// A fixed 9999 cap applies while GameManager.Population is active; otherwise the base rule
		// decides.
		if(GameManager.Population.IsActive()) {
			return 9999;
		}
		return base.GetMaxAllowed();
	}
	
	public UnitVO LevelData {
		get {
			// Avatars keep their own data and skip the level lookup.
			if(this is AvatarVO) return this;
			
			int level = GameManager.GetCurrentUnitLevel(id);
			UnitLevelVO unit = GameManager.GetUnitLevelVO(id, level);
			// Falls back to this unit when no record exists for its current level.
			if(unit != null) return unit;
			
			return this;
		}
	}

}
}
