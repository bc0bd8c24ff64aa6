/*
 * Scenario logic node that shows an advisor on screen. LoadData copies the message, image,
 * optional kill time, side and alternate flag from the node's data. OnInput passes the node and
 * the incoming data to ScenarioManager.ShowAdvisor, and adds a UI delay when a kill time is set.
 * GetMessage builds the displayed text, and OnRemove removes the advisor by this node's uniqueId.
 */
using System;
using UnityEngine;
using com.raldaRex.dv8.manager;
using System.Collections.Generic;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	public class ScenarioAdvisor : ScenarioLogic
	{
		public string message;
		public string sprite;
        public bool isAlternate;
        public UIManager.AdvisorSide side;
        /// <summary>
        /// -1 means no kill time, and OnInput only calls UIManager.SetAdvisorDelay for other
        /// values.
        /// </summary>
        public float killTime = -1;

		public ScenarioAdvisor ()
		{
		}
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
			base.LoadData(data,mapData);
			if(data.ContainsKey("Message")){
				message = data["Message"].ToString();
			}
            if (data.ContainsKey("KillTime")) {
                killTime = Convert.ToSingle(data["KillTime"]);
            }
			if(data.ContainsKey("Image")){
				sprite = data["Image"].ToString();
			}
            // Only the presence of the key is checked, so "RightSide": false still selects the
            // right side; without the key, side keeps its default enum value.
            if(data.ContainsKey("RightSide")) {
                side = UIManager.AdvisorSide.Right;
            }
            if (data.ContainsKey("UseAlternate")) {
                isAlternate = Convert.ToBoolean(data["UseAlternate"]);
            }
		}
		
		public override void OnInput (object data, bool passOutput)
		{
            ScenarioManager.ShowAdvisor(this, data);
            if (killTime != -1) {
                UIManager.SetAdvisorDelay(killTime);
            }
		}

        public override void OnRemove() {
            UIManager.RemoveAdvisor(uniqueId);
        }

        /// <summary>
        /// Valid incoming data replaces the stored message. A leading '$' marks a key: all leading
        /// '$' characters are stripped and the rest goes to L.S, so "$intro_hi" is passed as
        /// "intro_hi". Every "#playerName" is then replaced by the local player's name.
        /// </summary>
        public string GetMessage(object data) {

            string msg = message;
            if (DataValid(data)) {
                msg = data.ToString();
            }

            if (msg.StartsWith("$")) {
                msg = L.S(msg.TrimStart('$'));
            }
            

            msg = msg.Replace("#playerName", PlayerManager.GetLocalName());

            return msg;
        }
	}
}
