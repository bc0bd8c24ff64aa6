/*
 * Emits output on a timer once input arrives. Delay and Reps from the data replace their defaults
 * of 1 and are handed to a fixed-type Timer. The timer's callback forwards output until the logic
 * is no longer valid.
 */
namespace com.raldaRex.dv8.game {
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioTimer : ScenarioLogic {
	public float delay = 1f;
	public int reps = 1;
	[Unserialized]
	private Timer timer;

	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);
		if(data.ContainsKey("Delay")){
			this.delay = Convert.ToSingle(data["Delay"]);
		}

		if(data.ContainsKey("Reps")){
			this.reps = Convert.ToInt32(data["Reps"]);
		}
	}

	public override void OnInput(object data, bool passOutput){
		// Each new input cancels any running timer first, so repeated inputs restart the countdown
		// and never stack timers.
		if(this.timer != null){
			this.timer.Remove();
			this.timer = null;
		}

		this.timer = new Timer(this.delay, this.reps, this.OnTimer, TimerType.FIXED);
	}

	public override void OnOutput(object data){
		base.OnOutput(data);
	}

	private void OnTimer(){
		// When this logic is no longer valid the timer is stopped and the current tick
		// emits no output.
		if(!ScenarioManager.IsLogicValid(this.uniqueId)){
			this.timer.Remove();
			this.timer = null;
			return;
		}
		this.OnOutput(null);
	}
}
}
