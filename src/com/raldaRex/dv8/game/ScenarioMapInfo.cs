/*
 * Copies map-wide settings from a node's data into the shared PlayerMapDataVO and registers the
 * map's owning player on it. Every key is read through ContainsKey, so a missing or empty value
 * leaves the existing mapData field as it was, and the owner's color and name start from the
 * defaults below. The owner is resolved after all settings. Only then does base.LoadData run, with
 * the same dictionary, which by that point may hold a rewritten PlayerId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	/*
	 Reference to the map and player info inside a scenario.
	 Loads all of the scenario and player info and expects that to be available when it's requested.
	 */
	public class ScenarioMapInfo : ScenarioStaticObject
	{
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			if (ContainsKey(data, "BaseName"))
			{
				mapData.name = data["BaseName"].ToString();
			}

			// Fallbacks used when ColorString or BaseLeader is missing or empty.
			string colorString = "1,0,0;0,0,0";
			string baseLeaderName = "Samuel L. Jackson";

			// Color string from json example
//					{ 
//						"ColorString": "1,4,4,4,0,0,0,0;4,4,2,0,0,6,7,0;0,4,4,4,0,7,0,0",
//						"Position": "Any",
//						"Direction": "Any",
//					}

			if (ContainsKey(data, "ColorString"))
			{
				colorString = data["ColorString"].ToString();
			}

			if (ContainsKey(data, "BaseLeader"))
			{
				baseLeaderName = data["BaseLeader"].ToString();
			}
			// Values go through Convert, so text that does not parse throws a FormatException and
			// stops the rest of the load, for example "yes" for a boolean key.
			if (ContainsKey(data, "ScorePoints"))
			{
				mapData.totalScorePoints = Convert.ToInt32(data["ScorePoints"]);
			}
			if (ContainsKey(data, "CameraAngle"))
			{
				mapData.cameraAngle = Convert.ToSingle(data["CameraAngle"]);
			}
			if (ContainsKey(data, "MedalWinDelay"))
			{
				mapData.medalWinDelay = Convert.ToSingle(data["MedalWinDelay"]);
			}
			if (ContainsKey(data, "MedalSystem"))
			{
				mapData.localMedalSystem = Convert.ToBoolean(data["MedalSystem"]);
			}
			if (ContainsKey(data, "MedalVictory"))
			{
				mapData.localMedalVictory = Convert.ToInt32(data["MedalVictory"]);
			}
			if (ContainsKey(data, "RoadFlash"))
			{
				mapData.roadFlash = Convert.ToBoolean(data["RoadFlash"]);
			}
			if (ContainsKey(data, "TimeLimit"))
			{
				mapData.timeLimit = Convert.ToInt32(data["TimeLimit"]);
			}
			if (ContainsKey(data, "BlockTimeUp"))
			{
				mapData.blockTimeUp = Convert.ToBoolean(data["BlockTimeUp"]);
			}
			if (ContainsKey(data, "TimeUpWin"))
			{
				mapData.timeUpWin = Convert.ToBoolean(data["TimeUpWin"]);
			}
			if (ContainsKey(data, "CameraFOV"))
			{
				mapData.cameraFOV = Convert.ToSingle(data["CameraFOV"]);
			}
			if (ContainsKey(data, "CameraX"))
			{
				mapData.posY = Convert.ToInt32(data["CameraX"]);
			}
			if (ContainsKey(data, "CameraY"))
			{
				mapData.posX = Convert.ToInt32(data["CameraY"]);
			}
			if (ContainsKey(data, "Surround"))
			{
				mapData.surround = data["Surround"].ToString();
			}
			if (ContainsKey(data, "Biome"))
			{
				mapData.biome = data["Biome"].ToString();
			}
			if (ContainsKey(data, "Version"))
			{
				mapData.localVersion = Convert.ToInt32(data["Version"]);
			}
			if (ContainsKey(data, "MapId"))
			{
				mapData.mapId = data["MapId"].ToString();
			}

			int allianceId = 0;
			if (ContainsKey(data, "AllianceId"))
			{
				allianceId = Convert.ToInt32(data["AllianceId"]);
			}
			
			// Added for offline scenarios, should be obsolete for live clients
			string playerId = "0";
			string playerName = baseLeaderName;
			// IsPlayersMap true writes the marker "PLAYER" into the caller's dictionary, so both
			// the PlayerId check below and base.LoadData see it; false leaves any given PlayerId
			// unchanged.
			if (ContainsKey(data, "IsPlayersMap"))
			{
				bool playerMap = Convert.ToBoolean(data["IsPlayersMap"]);
				if (playerMap)
				{
					data["PlayerId"] = "PLAYER";
				}
			}
			
			if (ContainsKey(data, "PlayerId"))
			{		
				playerId = data["PlayerId"].ToString();
				// The marker swaps in the local player's id, name and alliance, and it clears the
				// BaseName read above. Without a PlayerId, the owner gets id "0" and the
				// BaseLeader name.
				if (playerId == "PLAYER")
				{
					playerId = PlayerManager.GetLocalPlayerId();
					playerName = PlayerManager.GetLocalName();
					allianceId = PlayerManager.GetLocalAllianceId();
					mapData.name = string.Empty;
				}
			}

			// The alliance given to AddPlayer is also stored as the map's own allianceId, along
			// with the resolved playerId.
			mapData.AddPlayer(playerId, playerName, colorString, allianceId);
			mapData.allianceId = allianceId;
			mapData.playerId = playerId;

			base.LoadData(data, mapData);
		}
	}
}
