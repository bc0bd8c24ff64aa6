/*
 * Sets the AI mode of listed units through SetTerminator, then always emits output. The mode comes
 * from the input when one is given and from Mode otherwise. Ids that are not units are skipped. An
 * empty TargetList just emits output.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    public class ScenarioSetAI: ScenarioLogic
	{
		public string targetList;
		public int mode;
		
		
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			if (data.ContainsKey("TargetList")) {
				targetList = data["TargetList"].ToString();
			}
			
			if (data.ContainsKey("Mode")) {
				mode = Convert.ToInt32(data["Mode"]);
			}
			
			base.LoadData(data, mapData);
		}

		public override void OnInput(object data, bool passOutput) {
			if (string.IsNullOrEmpty(targetList)) {
				OnOutput(null);
				return;
			}
			string[] uniqueIds = targetList.Split(',');
			int govMode = mode;
			if (data != null) {
				// A non-null input overrides the configured mode for this call only.
				govMode = Convert.ToInt32(data);
			}
			
			foreach (string uniqueId in uniqueIds) {
				UnitObject unit = MapManager.GetGridObjectByUniqueId(uniqueId) as UnitObject;
				if (unit != null) {
					unit.SetTerminator(govMode);
				}
			}
			
			OnOutput(null);
		}
    }
}
