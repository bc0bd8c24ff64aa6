/*
 * Moves the camera when input arrives. It can tween to the node's x,y position, to a target grid
 * object, to a field of view and to an angle, all at Speed, which is 1 when unset. With Force,
 * which is true when the key is absent, the camera stays fixed until a shared timer releases it.
 * With Return, a later timer tweens the changed values back.
 */
namespace com.raldaRex.dv8.game {
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioTweenCamera : ScenarioLogic {
	public int fov = -1;
	public int angle = -1;
	public bool force = false;
	public bool position = false;
	public float speed = -1f;
	public float returnDelay = -1f;
	public string target = null;
	[Unserialized]
	public static Timer fixer = null;

	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);
		if(data.ContainsKey("Target")){
			target = data["Target"].ToString();
		}
		if(data.ContainsKey("FOV")){
			fov = Convert.ToInt32(data["FOV"]);
		}
		if(data.ContainsKey("Force")){
			force = Convert.ToBoolean(data["Force"]);
		}else{
			force = true;
		}
		if(data.ContainsKey("Angle")){
			angle = Convert.ToInt32(data["Angle"]);
		}
		if(data.ContainsKey("Position")){
			position = Convert.ToBoolean(data["Position"]);
		}
		if(data.ContainsKey("Speed")){
			speed = Convert.ToSingle(data["Speed"]);
		}
		if(data.ContainsKey("Return")){
			returnDelay = Convert.ToSingle(data["Return"]);
		}
	}

	public override void OnInput(object data, bool passOutput){
		CameraController camera = GameManager.Camera;
		// The current values are read before any tween starts, so the return timer can restore
		// them.
		float oldFOV = camera.GetFieldOfView();
		float oldAngle = camera.GetAngle();
		Vector2 oldPosition = camera.GetPos();
		float tempSpeed = speed != -1f ? speed : 1f;

		if(force){
			camera.SetFixed(true);
		}
		if(position){
			camera.SetTweenSpeed(tempSpeed);
			camera.TweenTo(new Vector2(x, y));
		}
		if(target != null){
			GridObject obj = MapManager.GetGridObjectByUniqueId(target);
			camera.SetTweenSpeed(tempSpeed);
			camera.TweenTo(obj.GetPos(false));
		}
		if(fov != -1f){
			camera.SetTweenSpeed(tempSpeed);
			camera.TweenView(fov);
		}
		if(angle != -1f){
			camera.SetTweenSpeed(tempSpeed);
			camera.TweenTo((float)angle);
		}
		if(force){
			// When a release timer is still running, it is pushed back by the tween time and no
			// second timer starts, so the camera stays fixed through overlapping moves.
			if(fixer == null || !fixer.IsValid()){
				fixer = new Timer(tempSpeed, 1, delegate {
				    camera.SetFixed(false);
				    fixer = null;
				}, TimerType.FIXED);
			}else{
				fixer.Delay(tempSpeed, true);
			}
		}

		if(returnDelay == -1f){
			OnOutput(null);
			return;
		}

		new Timer(returnDelay, 1, delegate {
			// Only a move to Position is undone; a move to Target is not restored.
			if(position){
				camera.TweenTo(oldPosition);
			}
			if(fov != -1f){
				camera.TweenView(oldFOV);
			}
			if(angle != -1f){
				camera.TweenTo(oldAngle);
			}
		}, TimerType.FIXED);

		OnOutput(null);
	}
}
}
