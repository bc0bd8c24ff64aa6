/*
 * Shows the attack victory summary. LoadData reads the rewards, and OnInput records them as
 * session data, adding them to the player's resources during the walkthrough. It then opens the
 * summary and plays the win music. Output is held back until the "AttackSummaryClosed" scenario
 * event arrives, which also unsubscribes the handler and restores normal music.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    public class ScenarioShowVictory: ScenarioLogic
	{
		public bool showRepelled;
		public bool showMedals;
		public float damage;
		public int score;
		public int coins;
		public List<int> resources;
		
		
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			base.LoadData(data, mapData);
		
			if (data.ContainsKey("ShowRepelled")) {
				showRepelled = Convert.ToBoolean(data["ShowRepelled"]);
			}
			
			if (data.ContainsKey("ShowMedals")) {
				showMedals = Convert.ToBoolean(data["ShowMedals"]);
			}
			
			if (data.ContainsKey("BaseDamage")) {
				damage = Convert.ToSingle(data["BaseDamage"]);
			}
			else {
				// Damage resets to 0 when absent, but Score and Coins keep their previous values.
				damage = 0f;
			}
			
			if (data.ContainsKey("Score")) {
				score = Convert.ToInt32(data["Score"]);
			}
			
			if (data.ContainsKey("Coins")) {
				coins = Convert.ToInt32(data["Coins"]);
			}
			
			int offset = 1;
			resources = new List<int>();
			
			// Resource keys are read from Resource1 upward and stop at the first missing number.
			// For example, Resource1 and Resource3 without Resource2 load only one value.
			while (data.ContainsKey("Resource" + offset)) {
				resources.Add(Convert.ToInt32(data["Resource" + offset++]));
			}
		}

		public override void OnInput(object data, bool passOutput) {
			EventManager.event_ScenarioEvent += OnDialogClosed;
			MapManager.SetBaseDamage(damage);
			ResourceManager.SetSessionData("infamy", score);
			ResourceManager.SetSessionData("coins", coins);
			
			if (GameManager.IsInWalkthrough()) {
				ResourceManager.AddCoins(coins);
				ResourceManager.AddInfamy(score);
			}
			
			int index = resources.Count;
			// Only the first two resources are used. Index 0 goes to "wood" and hardware, and
			// index 1 to "veg" and power. Any further entries are ignored.
			while (index-- > 0) {
				switch (index) {
					case 0:
						ResourceManager.SetSessionData("wood", resources[index]);
						if (GameManager.IsInWalkthrough()) {
							ResourceManager.AddHardware(resources[index]);
						}
						break;
					case 1:
						ResourceManager.SetSessionData("veg", resources[index]);
						if (GameManager.IsInWalkthrough()) {
							ResourceManager.AddPower(resources[index]);
						}
						break;
				}
			}
			GameManager.UI.ShowAttackSummary(true, true, showRepelled);			
			AudioManager.ForceMusic(GameSettings.Music.GetWinTrack(), 1f, 1f);
		}
		
		private void OnDialogClosed(string id, object data=null) {
			if (id == "AttackSummaryClosed") {
				EventManager.event_ScenarioEvent -= OnDialogClosed;
				AudioManager.PlayAppropriate(1f, false);
				OnOutput(null);
			}
		}
    }
}
