/*
 * A scenario logic node whose input and output handlers do nothing, so it never passes anything
 * on.
 */
namespace com.raldaRex.dv8.game {
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioStaticObject : ScenarioLogic {
	public override void OnInput(object data, bool passOutput){
	}

	public override void OnOutput(object data){
	}
}
}
