/*
 * Builds one scenario player from node data, adds it to the shared map data and resets the map's
 * lootable resource amounts. Missing or empty keys fall back to the defaults below, and
 * base.LoadData runs last.
 */
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	/// <summary>
	/// Scenario player info.
	/// 
	/// Represents a player within the scenario
	/// </summary>
	public class ScenarioPlayerInfo : ScenarioStaticObject
	{
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			string colorString = "1,0,0;0,0,0";
			string playerName = "Player";
			int allianceId = 0;
			// With no PlayerId, the id is a random number between 10000 and 99999, so it differs
			// from load to load.
			string playerId = GameUtil.GetRandom(10000, 99999).ToString();

			if (ContainsKey(data, "PlayerName"))
			{
				playerName = data["PlayerName"].ToString();
			}
			if (ContainsKey(data, "PlayerId"))
			{
				playerId = data["PlayerId"].ToString();
			}
			if (ContainsKey(data, "ColorString"))
			{
				colorString = data["ColorString"].ToString();
			}
			if (ContainsKey(data, "AllianceId"))
			{
				string temp = data["AllianceId"].ToString();
				// The marker "PLAYER" takes the local player's alliance; any other value must
				// parse as an integer.
				if (temp == "PLAYER")
				{
					allianceId = PlayerManager.GetLocalAllianceId();
				}
				else
				{
					allianceId = Convert.ToInt32(data["AllianceId"]);
				}
			}
			
			// The resource dictionary is replaced on every load, so a later player node drops
			// amounts set by an earlier one. Level always gets an entry, with 1 as the default.
			mapData.lootableResources = new Dictionary<string, int>();
			
			if (ContainsKey(data, "Coins"))
			{
				mapData.lootableResources["coins"] = Convert.ToInt32(data["Coins"]);
			}
			
			if (ContainsKey(data, "Level"))
			{
				mapData.lootableResources["level"] = Convert.ToInt32(data["Level"]);
			}
			else
			{
				mapData.lootableResources["level"] = 1;	// Default to level 1
			}

			if (ContainsKey(data, "Resource1"))
			{
				mapData.lootableResources["wood"] = Convert.ToInt32(data["Resource1"]);
			}
			if (ContainsKey(data, "Resource2"))
			{
				mapData.lootableResources["veg"] = Convert.ToInt32(data["Resource2"]);
			}

			mapData.AddPlayer(playerId, playerName, colorString, allianceId);

			base.LoadData(data, mapData);
		}
	}
}
