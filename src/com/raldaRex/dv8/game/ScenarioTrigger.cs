/*
 * Stores the Name entry from scenario data in a public field. Its input and output handlers are
 * empty, so it never passes output downstream.
 */
namespace com.raldaRex.dv8.game {
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioTrigger : ScenarioLogic {
	public string name;

	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);
		if(data.ContainsKey("Name")){
			this.name = data["Name"].ToString();
		}
	}

	public override void OnInput(object data, bool passOutput){
	}

	public override void OnOutput(object data){
	}
}
}
