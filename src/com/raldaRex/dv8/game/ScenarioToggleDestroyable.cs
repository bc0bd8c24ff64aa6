/*
 * Sets the isDestroyable flag on the grid objects named in Targets, a semicolon-separated list of
 * unique ids, then forwards the input unchanged.
 */
namespace com.raldaRex.dv8.game {
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioToggleDestroyable : ScenarioLogic {
	public string targets;
	public bool isDestroyable;

	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);
		if(data.ContainsKey("Destroyable")){
			isDestroyable = Convert.ToBoolean(data["Destroyable"]);
		}
		if(data.ContainsKey("Targets")){
			targets = data["Targets"].ToString();
		}
	}

	public override void OnInput(object data, bool passOutput){
		// --- if the targets are invalid
		//
		if(string.IsNullOrEmpty(targets)){
			OnOutput(data);
			return;
		}

		// --- otherwise, let's toggle away
		//
		string[] targetArray = targets.Split(';');
		foreach(string target in targetArray){
			GridObject targetObj = MapManager.GetGridObjectByUniqueId(target);
			// Ids that match no grid object are skipped.
			if(targetObj != null) {
				targetObj.PlayerData.isDestroyable = isDestroyable;
			}
		}
		OnOutput(data);
	}
}
}
