/*
 * Trap definition on top of repairable grid object data. It tags itself "trap", loads and parents
 * a scene prefab carrying a TrapObject component, requires a build slot, and takes its portrait
 * from the "DefencePortrait" atlas.
 */
using UnityEngine;

namespace com.raldaRex.dv8.vo {

public class TrapVO : RepairableGridObjectVO, IVOIn {

	public int					attack;
	public int 					attackRadius;
	public int 					numUses;
	public string 				impactEffectId;
	public int 					blastRadius;
	
	
	public TrapVO() {
		_type = "trap";
	}
	
	public override GridObject CreatePrefab() {
		GameObject mapContainer = game.MapManager.GetMapContainer();
		GameObject prefab = game.PrefabManager.LoadTrap(name);
		if(prefab == null) return null;
		if(mapContainer != null) prefab.transform.parent = mapContainer.transform;
		
		GridObject grid = prefab.GetComponent<TrapObject>();
		grid.SetPrefab(prefab);
		
		return grid;
	}
	
	public override bool OnRequireBuildSlot() {
		return true;
	}
	
	public override string GetPortraitAtlas() {
		return "DefencePortrait";
	}

}
}
