/*
 * When input arrives, asks to use the configured ability at this logic's x,y coordinates, then
 * emits null output as soon as the request has been made.
 */
namespace com.raldaRex.dv8.game {
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using core;
using util;
using com.raldaRex.dv8.vo;

public class ScenarioUseAbility : ScenarioEventLogic {
	public string abilityId;

	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);
		if(data.ContainsKey("AbilityId")){
			abilityId = data["AbilityId"].ToString();
		}
	}

	public override void OnInput(object data, bool passOutput){
		AbilityVO ability = GameManager.GetAbilityCoreData(abilityId);
		ActionManager.DoRequestUsePlayerAbility(ability, new Vector2(this.x, this.y), false);
		OnOutput(null);
	}
}
}
