/*
 * Spawn pad core data with a spawn type and the id of the unit it spawns. It builds its map object
 * from a prefab.
 */
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo
{
public class SpawnPadVO : UpgradableGridObjectVO, IVOIn
{
	public int spawnType;
	public string spawnUnitId;
	
	public SpawnPadVO()
	{
		_type = "spawnpad";
	}

	/// <summary>
	/// Loads the prefab through PrefabManager.LoadTeleporter by this pad's name. If loading fails
	/// or there is no SpawnPadObject component, it logs an error and returns null. Otherwise it
	/// parents the object under the map container when there is one.
	/// </summary>
	public override GridObject CreatePrefab()
	{
		GameObject container  = MapManager.GetMapContainer();
		GridObject component = null;
		SpawnPadVO data = this;
		
		GameObject go = PrefabManager.LoadTeleporter(data.name);
		
		if (go != null)
		{
			component = go.GetComponent<SpawnPadObject>();
		}
		
		if (component == null)
		{
			GameUtil.Error("SpawnPad (" + data.name + ") has no SpawnPad script attached to it!");
			return null;
		}
		
		if (go == null)
		{
			return null;
		}
		
		if (container != null)
		{
			go.transform.parent = container.transform;
		}
		
		component.SetPrefab(go);
		return component;
	}
}
}
