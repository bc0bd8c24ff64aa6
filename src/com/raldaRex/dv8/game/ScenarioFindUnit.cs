/*
 * Scenario logic node that finds a unit by core id and owner and gives it a new unique id. OnInput
 * scans MapManager.GetGridObjects for UnitObjects matching targetCoreId and targetPlayerId. It
 * keeps the first match, or the healthiest when mostHealth is set, and writes setUniqueId into
 * that unit's PlayerData. Output null fires whether or not a unit was found.
 */
using System;
using System.Collections.Generic;

using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	public class ScenarioFindUnit : ScenarioLogic
	{
		public string targetCoreId;
		public string targetPlayerId;
		public string setUniqueId;
        public bool mostHealth;

		public ScenarioFindUnit (){}

		/// <summary>
		/// Its own keys are read before base.LoadData; mostHealth defaults to false.
		/// </summary>
		public override void LoadData(Dictionary<string,object> data, PlayerMapDataVO mapData){
			if(data.ContainsKey("TargetCoreId")){
				targetCoreId = data["TargetCoreId"].ToString();
			}
			if(data.ContainsKey("TargetPlayerId")){
				targetPlayerId = data["TargetPlayerId"].ToString();
			}
			if(data.ContainsKey("SetUniqueId")){
				setUniqueId = data["SetUniqueId"].ToString();
			}
            if (data.ContainsKey("MostHealth")) {
                mostHealth = Convert.ToBoolean(data["MostHealth"]);
            }
			
			base.LoadData(data, mapData);
		}
		
		public override void OnInput(object data, bool passOutput){
			
			// The "PLAYER" placeholder is overwritten in the field, so later lookups use the
			// resolved id.
			if(targetPlayerId == "PLAYER"){
				targetPlayerId = PlayerManager.GetLocalPlayerId();
			}

            UnitObject targetObject = null;

            foreach (GridObject obj in MapManager.GetGridObjects()){
                UnitObject u = obj as UnitObject;
                if (u == null) continue;

                if(u.GetCoreId() == targetCoreId && u.GetPlayerId() == targetPlayerId){
                    if (!mostHealth) {
                        targetObject = u;
                        break;
                    }
                    else {
                        // Strict greater-than keeps the earlier unit on a health tie; for example,
                        // healths 50, 80 and 80 pick the first 80.
                        if(targetObject == null || u.GetHealth() > targetObject.GetHealth()) {
                            targetObject = u;
                        }
                    }
                }
            }

            if (targetObject != null) {
                targetObject.PlayerData.uniqueId = setUniqueId;
            }

            OnOutput(null);
		}
	}
}
