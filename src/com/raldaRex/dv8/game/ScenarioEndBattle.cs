/*
 * Scenario logic node that ends one invader's attack on the current map by recalling it through
 * MapManager.ThisMap.RemoveInvader, then fires output.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	public class ScenarioEndBattle : ScenarioLogic
	{
		public string attackerId;
		public ScenarioEndBattle() : base(){}

		public override void LoadData (Dictionary<string, object> data, PlayerMapDataVO mapData){
			base.LoadData(data, mapData);
			
			if(data.ContainsKey("PlayerId")){
				attackerId = data["PlayerId"].ToString();
			}
		}

		public override void OnInput (object data, bool passOutput){
			
			// Without a PlayerId nothing happens and no output fires.
			if(string.IsNullOrEmpty(attackerId)) {
				return;
			}
			
			// "PLAYER" is replaced in the field itself, so later inputs reuse the resolved local
			// player id.
			if(attackerId == "PLAYER"){
				attackerId = PlayerManager.GetLocalPlayerId();
			}

            MapManager.ThisMap.RemoveInvader(attackerId, InvasionEndType.Recall, false, true, 0f);

            if (passOutput) {
                OnOutput(data);
            }
            else {
                OnOutput(null);
            }
		}
		
	}
}
