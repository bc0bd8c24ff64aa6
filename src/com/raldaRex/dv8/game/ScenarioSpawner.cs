/*
 * Creates a configured object at the logic's x and y when input arrives. It copies the loaded data
 * as creation info for TileMapParser.NewObject.
 */
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    public class ScenarioSpawner: ScenarioLogic
	{
		public Dictionary<string, object> info;
		public string objectType;
		public string objectCoreId;
		
		
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			info = new Dictionary<string, object>();
			base.LoadData(data, mapData);
			
			if (data.ContainsKey("ObjectType")) {
				objectType = data["ObjectType"].ToString();
			}
			
			if (data.ContainsKey("ObjectCoreId")) {
				objectCoreId = data["ObjectCoreId"].ToString();
			}

			if (!data.ContainsKey("Teleport") && objectType == "unit") {
				// Units default to Teleport true. The key is added to the caller's data dictionary
				// as well as copied into info.
				data.Add("Teleport", true);
			}
			
			foreach (KeyValuePair<string, object> entry in data) {
				info[entry.Key] = entry.Value;
			}
		}

		public override void OnInput(object data, bool passOutput) {
			// Spawning is skipped, with no output, while any unit stands on the tile.
			List<GridObject> gridObjects = MapManager.GetObjectsAtPos((int)x, (int)y);
			foreach (GridObject gridObject in gridObjects) {
				if (gridObject is UnitObject) {
					return;
				}
			}
			
			string coreId = objectCoreId;
			// A comma list of core ids picks one at random. For example, "a,b,c" calls
			// GetRandom(0, 2).
			if (objectCoreId.Contains(",")) {
				string[] options = objectCoreId.Split(',');
				coreId = options[GameUtil.GetRandom(0, options.Length-1)];
			}
			GridObject go = TileMapParser.NewObject(objectType, coreId, info, (int)x, (int)y);
			// Output is emitted only if an object was created.
			if (go != null) {
				OnOutput(null);
			}
		}
    }
}
