/*
 * Terrain tile definition that builds its floor prefab on demand and reports no info display.
 * CreatePrefab loads the floor by name, requires a TerrainObject component on it, and parents it
 * under the map container when one exists.
 */
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo {
public class TerrainVO : PurchasableGridObjectVO, IVOIn {
		
	public TerrainVO() { _type = "terrain"; }

	public override GridObject CreatePrefab() {
		GameObject mapContainer = MapManager.GetMapContainer();
		TerrainVO vo = this;
		GridObject terrain = null;
		
		GameObject prefab = PrefabManager.LoadFloor(vo.name);
		if(prefab != null) terrain = prefab.GetComponent<TerrainObject>();
		
		// A missing prefab also lands here, since terrain stays null, so both cases log the error
		// and return null.
		if(terrain == null) {
			GameUtil.Error( "Terrain (" + vo.name + ") has no Terrain script attached to it!" );
			return null;
		}
		
		if(prefab == null) return null;
		
		if(mapContainer != null) prefab.transform.parent = mapContainer.transform;
		
		terrain.SetPrefab(prefab);
		
		return terrain;
	}

	public override bool HasInfoDisplay() {
		return false;
	}

}
}
