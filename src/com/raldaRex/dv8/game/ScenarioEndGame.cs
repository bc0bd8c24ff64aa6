/*
 * Scenario logic node that ends the singleplayer game. A loss recalls the local player's invasion,
 * a win completes the campaign, and output null fires either way.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.manager;

namespace com.raldaRex.dv8.game
{
	public class ScenarioEndGame : ScenarioLogic
	{
		public bool isVictory;

		public ScenarioEndGame (){}

		public override void LoadData(Dictionary<string , object> data , PlayerMapDataVO mapData){
			base.LoadData(data , mapData);
            if(data.ContainsKey("IsVictory")) {
				isVictory = Convert.ToBoolean(data["IsVictory"]);
			}
		}
		
		public override void OnInput(object data, bool passOutput){
			
            bool victory = isVictory;
            // Valid input data overrides isVictory through Convert.ToBoolean on its text, so
            // "true" or "False" work and any other text throws FormatException.
            if(DataValid(data)) { 
                victory = Convert.ToBoolean(data.ToString());
            }
            if (!victory) {
                MapManager.ThisMap.RemoveInvader(PlayerManager.GetLocalPlayerId(), InvasionEndType.Recall, true, false, 0f);
            }
            else {
                // Successful win
                SingleplayerCampaign.Complete();
            }

			OnOutput(null);
		}
	}
}
