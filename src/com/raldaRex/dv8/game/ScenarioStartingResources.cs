/*
 * Applies starting resource values from scenario data. Each known key that is present is converted
 * to an int and written to the global player data or to mapData, and absent keys leave the current
 * values unchanged. Some keys go to fields with other names: Hardware to wood, Supplies to veg and
 * Infamy to totalScorePoints.
 */
namespace com.raldaRex.dv8.game {
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioStartingResources : ScenarioLogic {
	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);
		if(data.ContainsKey("Cash")){
			int value = Convert.ToInt32(data["Cash"]);
			GameManager.PlayerData.cash = value;
		}
		if(data.ContainsKey("Coins")){
			int value = Convert.ToInt32(data["Coins"]);
			GameManager.PlayerData.coins = value;
		}
		if(data.ContainsKey("Hardware")){
			int value = Convert.ToInt32(data["Hardware"]);
			GameManager.PlayerData.wood = value;
		}
		if(data.ContainsKey("Supplies")){
			int value = Convert.ToInt32(data["Supplies"]);
			GameManager.PlayerData.veg = value;
		}
		if(data.ContainsKey("Infamy")){
			int value = Convert.ToInt32(data["Infamy"]);
			GameManager.PlayerData.totalScorePoints = value;
		}
		if(data.ContainsKey("Level")){
			int value = Convert.ToInt32(data["Level"]);
			GameManager.PlayerData.level = value;
		}
		if(data.ContainsKey("XP")){
			int value = Convert.ToInt32(data["XP"]);
			GameManager.PlayerData.XP = value;
		}
		// Both population values go to the map data, not to the global player data.
		if(data.ContainsKey("AttackPopulation")){
			int value = Convert.ToInt32(data["AttackPopulation"]);
			mapData.population = value;
		}
		if(data.ContainsKey("DefensePopulation")) {
			int value = Convert.ToInt32(data["DefensePopulation"]);
			mapData.defensePopulation = value;
		}
		if(data.ContainsKey("HqLevel")){
			int level = Convert.ToInt32(data["HqLevel"]);
			GameManager.PlayerData.upgradeDependencyLevel = level;
		}
		if(data.ContainsKey("BarracksLevel")){
			int level = Convert.ToInt32(data["BarracksLevel"]);
			// Levels start at 1, so a BarracksLevel of 1 reads index 0 of defensePopulationCaps.
			GameManager.PlayerData.defenseMaxPopulation = GameManager.SetupData.defensePopulationCaps[level-1];
			SiloVO silo = GameManager.GetDefenseDependencyData() as SiloVO;
			BuildingLevelVO levelData = GameManager.GetBuildingLevel(silo, level);
			// When no level entry is found for the defense dependency building, its base capacity
			// becomes the maximum population.
			int capacity = levelData == null ? silo.capacity : levelData.siloCapacity;
			GameManager.PlayerData.maxPopulation = capacity;
		}
	}
}
}
