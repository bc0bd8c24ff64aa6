/*
 * Scenario logic node that shows a pointer graphic when triggered and removes it when the node is
 * removed. LoadData reads the target, offsets, image, rotation and scale. OnInput picks one of
 * three UIManager pointer kinds based on the target, scales the result and registers this node's
 * uniqueId in the HUD TokenList; OnRemove undoes both. Output always fires after the pointer
 * attempt, carrying the input data only when passOutput is set.
 */
using System;
using System.Collections.Generic;

using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

using UnityEngine;

namespace com.raldaRex.dv8.game
{
	public class ScenarioArrow : ScenarioLogic
	{
		public string target;
		public float offsetX;
		public float offsetY;
        public string image;
        public float rotation;
        public float scale;

		public GameObject arrow;
		
		public ScenarioArrow ()
		{
		}
		
		public override void LoadData(Dictionary<string,object> data, PlayerMapDataVO mapData){
			base.LoadData(data, mapData);
			if(data.ContainsKey("Target")){
				target = data["Target"].ToString();
			}
			if(data.ContainsKey("OffsetX")){
				offsetX = Convert.ToSingle(data["OffsetX"]);
			}
			if(data.ContainsKey("OffsetY")){
				offsetY = Convert.ToSingle(data["OffsetY"]);
			}
            if(data.ContainsKey("Image")){
                image = data["Image"].ToString();
            }
            if (data.ContainsKey("Rotation")) {
                rotation = Convert.ToSingle(data["Rotation"]);
            }
            if (data.ContainsKey("Scale")) {
                scale = Convert.ToSingle(data["Scale"]);
            }
            else {
                // Scale falls back to 1 when the key is absent, so the pointer keeps its natural
                // size.
                scale = 1;
            }
			
		}
		
		public override void OnInput(object data, bool passOutput){
            // With no target, a world pointer is placed at the node's inherited x and y, with
            // offsetY as the Vector3's height. A target matching a grid object's unique id gets an
            // object pointer at offsetY. Any other target string is passed to AddUIPointer along
            // with offsetX and offsetY as a 2D offset.
            if (target == null) {
                arrow = GameManager.UI.AddWorldPointer(new Vector3(x, offsetY, y), image, rotation);
            }
            else {
                GridObject targetObject = MapManager.GetGridObjectByUniqueId(target);

                if (targetObject == null) {
                    var position = new Vector2(offsetX, offsetY);
                    arrow = GameManager.UI.AddUIPointer(target, position, image, rotation);
                }
                else {
                    arrow = GameManager.UI.AddObjectPointer(targetObject, offsetY, image, rotation);
                }
            }

            // The TokenList entry is only added when a pointer came back; OnRemove only removes it
            // when arrow is set.
            if (arrow != null) {
                arrow.transform.localScale = new Vector3(scale, scale, scale);
                InterfaceController.HUD.TokenList.Add(uniqueId);
            }
			
			if(passOutput){
				OnOutput(data);
			}
			else{
				OnOutput(null);
			}
		}
		
		public override void OnRemove (){
			if(arrow != null){
                InterfaceController.HUD.TokenList.Remove(uniqueId);
				UnityEngine.Object.Destroy(arrow);
			}
			base.OnRemove ();
		}
	}
}
