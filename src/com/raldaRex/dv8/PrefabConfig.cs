/*
 * Serializable prefab references plus a list of map surrounds keyed by size; GetMapSurround picks
 * one at random among those whose size matches exactly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.raldaRex.dv8 {


	[System.Serializable]
	public class MapSurround
	{
		public string name;
		public int sizeX;
		public int sizeY;
	}
	
	[System.Serializable]
	public class AbilityPrefabKV
	{
		public string abilityId;
		public AbilityInfo prefab;
	}

	[System.Serializable]
	public class PrefabConfig : BaseConfig
	{
		public GameObject introMovie;
		public GameObject avatarScene;

		public GameObject areaOfEffect;
		public GameObject selectRadius;
		public GameObject mapPointer;
		public GameObject queueWaypoint;
		public AttackZone attackZone;
		public AbilityPrefabKV[] abilities;
		public UnitIndicator unitIndicator;
		public GameObject placementDust;
		public GameObject turretVisionTile;
		
		public CrateObject crateObject;
		public TerritoryControlFlag territoryFlag;
		
		public List<MapSurround> mapSurrounds;

		public InterfaceController interfaceController;

		public MapSurround GetMapSurround(int x, int y)
		{
			var list = GetMapSurrounds(x, y);

			if(list.Count == 0)
				return null;

			// Range with int arguments excludes the upper bound, so every index from 0 to Count-1
			// can be chosen.
			int idx = UnityEngine.Random.Range(0, list.Count);
			return list[idx];
		}

		public List<MapSurround> GetMapSurrounds(int x, int y)
		{
			var list = new List<MapSurround>();

			foreach(var mapSurround in mapSurrounds)
			{
				// Both dimensions must match. Duplicate entries are kept, so a surround listed
				// twice is twice as likely to be picked.
				if(mapSurround.sizeX == x && mapSurround.sizeY == y)
					list.Add(mapSurround);
			}

			return list;
		}
	}
}
