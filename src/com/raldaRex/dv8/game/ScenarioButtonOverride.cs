/*
 * Event-logic node that, once activated, replaces a button's behaviour in the active scenario. On
 * input it builds a callback: either a click forwarded to the redirect button, or an action chosen
 * by GetCallbackMethod. It registers the callback under target via BaseScenario.AddButtonOverride,
 * and OnRemove takes the override off the same target.
 */
using UnityEngine;
using System.Collections.Generic;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.game
{
	public class ScenarioButtonOverride : ScenarioEventLogic
	{
		public string target;
		public string redirect;

		public string method;
        public ReturnVoid callback;
        
		public ScenarioButtonOverride ()
		{
		}
		
		public override void LoadData(Dictionary<string,object> data, PlayerMapDataVO mapData){
			base.LoadData(data, mapData);
			if(data.ContainsKey("Target")){
				target = data["Target"].ToString();	
			}
			if(data.ContainsKey("Redirect")){
				redirect = data["Redirect"].ToString();
			}
			if(data.ContainsKey("Method")){
				method = data["Method"].ToString();
			}
		}
		
		public override void OnInput(object data, bool passOutput){
			
			// Uses the activation gate from ScenarioEventLogic: the "activate" message is consumed
			// here, and all other input is ignored until activated is true.
			if(CheckActivation(data) || !this.activated) return;
            
			BaseScenario scenario = ScenarioManager.GetActive();
			if(scenario == null){
				return;
			}

            // redirect takes priority over method when both are set.
            if (redirect != null) {
                callback = () => UIManager.InvokeButtonClick(redirect);
            }
            else {
                callback = GetCallbackMethod();
            }

            if (callback != null) {
                scenario.AddButtonOverride(target, callback);

                if (passOutput) {
                    OnOutput(data);
                }
                else {
                    OnOutput(null);
                }
            }
			
		}

        public override void OnRemove() {
			BaseScenario scenario = ScenarioManager.GetActive();
			if(scenario != null){
                scenario.RemoveButtonOverride(target);
			}
            base.OnRemove();
        }

        /// <summary>
        /// Only "ProgressWalkthrough" maps to an action, which advances Walkthrough progress; any
        /// other or missing method yields a callback that does nothing.
        /// </summary>
        private ReturnVoid GetCallbackMethod() {
            if (method == "ProgressWalkthrough") {
                return () => Walkthrough.UpdateProgress();
            }

            return () => { };
        }
	}
}
