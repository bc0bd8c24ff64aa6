/*
 * Core data for a silo storing one resource up to `capacity`. It builds its map object from a
 * prefab.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo
{
public class SiloVO : BuildableGridObjectVO, IVOIn
{
	public string resource;
	public int capacity;

	public SiloVO()
	{
		_type = "silo";
	}

	/// <summary>
	/// Loads the silo prefab by name and parents it under the map container when there is one.
	/// Returns null if the prefab is missing or lacks a SiloObject component, logging an error in
	/// the second case.
	/// </summary>
	public override GridObject CreatePrefab()
	{
		GameObject container  = MapManager.GetMapContainer();
		GameObject go = PrefabManager.LoadSilo(name);
		
		if (go == null)
		{
			return null;
		}
		
		if (container != null)
		{
			go.transform.parent = container.transform;
		}
		
		GridObject component = go.GetComponent<SiloObject>();
		if (component == null)
		{
			GameUtil.Error("Silo (" + name + ") has no Silo script attached to it!");
			return null;
		}
		
		// The component is handed its own game object before it is returned.
		component.SetPrefab(go);
		return component;
	}

	public override string GetPortraitAtlas()
	{
		return "FactoryPortrait";
	}
}
}
