/*
 * Unlocks or removes an ability on the ability bar when input arrives. The configured Unlock flag
 * is the default. Input that DataValid accepts is converted to a bool and used instead, so one
 * node can both add and remove the ability.
 */
namespace com.raldaRex.dv8.game {
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioToggleAbility : ScenarioLogic {
	public string abilityId;
	public bool unlock;

	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		if(data.ContainsKey("CoreId")){
			this.abilityId = data["CoreId"].ToString();
		}

		if(data.ContainsKey("Unlock")){
			this.unlock = Convert.ToBoolean(data["Unlock"]);
		}

		base.LoadData(data, mapData);
	}

	public override void OnInput(object data, bool passOutput){
		bool isUnlock = this.unlock;
		if(DataValid(data)){
			isUnlock = Convert.ToBoolean(data);
		}

		if(isUnlock){
			AbilityVO ability = GameManager.GetAbilityCoreData(this.abilityId);
			PlayerAbilityVO player = new PlayerAbilityVO();
			player.abilityId = this.abilityId;
			player.playerId = PlayerManager.GetLocalPlayerId();
			GameManager.UI.AbilityBarUnlock(ability, player);
		}else{
			GameManager.UI.AbilityBarRemove(this.abilityId);
		}
		// With passOutput the input is forwarded downstream; without it, the output carries null.
		if(passOutput){
			OnOutput(data);
		}else{
			OnOutput(null);
		}
	}
}
}
