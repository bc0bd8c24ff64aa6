/*
 * Teleporter definition data whose constructor sets the "teleporter" tag that type() returns, and
 * whose CreatePrefab turns the definition into a scene object under the map container.
 */
using UnityEngine;

namespace com.raldaRex.dv8.vo {
public class TeleporterVO : BuildableGridObjectVO, IVOIn {

	public int 		maxCapacity;
	public int 		cooldown;
	
	public TeleporterVO() {
		_type = "teleporter";
	}
	
	/// <summary>
	/// Returns null when no prefab loads under this name; without a map container the prefab stays
	/// unparented.
	/// </summary>
	public override GridObject CreatePrefab() {
		GameObject mapContainer = game.MapManager.GetMapContainer();
		GameObject prefab = game.PrefabManager.LoadTeleporter(name);
		if(prefab == null) return null;
		if(mapContainer != null) prefab.transform.parent = mapContainer.transform;
		
		GridObject grid = prefab.GetComponent<Teleporter>();
		grid.SetPrefab(prefab);
		
		return grid;
	}

}
}
