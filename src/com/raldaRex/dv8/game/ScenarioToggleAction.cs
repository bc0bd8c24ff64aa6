/*
 * Turns the configured action name on or off in the active scenario, using the input converted to
 * a bool.
 */
namespace com.raldaRex.dv8.game {
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using core;
using util;
using com.raldaRex.dv8.vo;

public class ScenarioToggleAction : ScenarioLogic {
	public string actionName;

	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);
		if(data.ContainsKey("ActionName")){
			actionName = data["ActionName"].ToString();
		}
	}

	public override void OnInput(object data, bool passOutput){
		BaseScenario scenario = ScenarioManager.GetActive();
		// When no scenario is active, nothing changes and no output is emitted, so downstream
		// nodes do not fire.
		if(scenario != null){
			bool val = Convert.ToBoolean(data);
			DBG.Log("ScenarioToggleAction::OnInput", "Setting action type " + actionName + " to " + val);

			scenario.SetActionEnabled(actionName, val);

			OnOutput(null);
		}
	}
}
}
