/*
 * Scenario logic node that calls SetDontDeselect(true) on each listed travelling unit, then
 * outputs null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.manager;

namespace com.raldaRex.dv8.game
{
    public class ScenarioDontDeselect : ScenarioLogic
    {
        public string unitUniqueId;

        public ScenarioDontDeselect() { }

        
		public override void LoadData(Dictionary<string , object> data , PlayerMapDataVO mapData){
			if(data.ContainsKey("UnitUniqueId")){
				unitUniqueId = data["UnitUniqueId"].ToString();
			}

			base.LoadData(data, mapData);
		}
		
		public override void OnInput(object data, bool passOutput){

            // unitUniqueId is a comma-separated list split on commas only, so any spaces stay part
            // of the ids. Unknown ids and matches that are not TravellingObjects are skipped.
            var ids = unitUniqueId.Split(',');
            foreach (var id in ids) {

                GridObject obj = MapManager.GetGridObjectByUniqueId(id);
                if (obj == null) continue;

                TravellingObject unit = obj as TravellingObject;
                if (unit == null) continue;

                unit.SetDontDeselect(true);
            }
			
			OnOutput(null);
		}
    }
}
