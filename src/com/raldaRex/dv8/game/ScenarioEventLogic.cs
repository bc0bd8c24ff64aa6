/*
 * Base for scenario nodes that react to events, with an optional activation gate. When
 * RequiresActivation is true the node starts inactive. An "activate" input then runs OnActivation
 * and schedules activated = true on a timer, and all other input is dropped until then. Once
 * active, a node without a condition forwards every input, while a node with a condition outputs
 * only when Contains accepts the input text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	public class ScenarioEventLogic : ScenarioLogic
	{
		public string eventName;
		public string condition;
        public bool activated;
		
		public ScenarioEventLogic(){}
		
		public override void LoadData(Dictionary<string , object> data , PlayerMapDataVO mapData){
			base.LoadData(data,mapData);
			if(data.ContainsKey("Condition")){
				condition = data["Condition"].ToString();
			}
            if (data.ContainsKey("RequiresActivation")) {
                // Without the key, the node is active from the start.
                activated = !Convert.ToBoolean(data["RequiresActivation"]);
            }
            else {
                activated = true;
            }
		}
        
		public override void OnInput (object data, bool passOutput){

            if (CheckActivation(data) || !activated) return;

            if (string.IsNullOrEmpty(condition)) {
                if (passOutput) {
                    OnOutput(data == null ? null : data.ToString());
                }
                else {
                    OnOutput(null);
                }
                return;
            }

			// This path always outputs null, unlike the no-condition path, which can pass the data
			// text on.
			if(data != null && this.Contains(condition, data.ToString())){
				OnOutput(null);
			}
		}

        /// <summary>
        /// Returns true only for the "activate" message while inactive, which tells callers to
        /// stop. The flag is set from the timer callback, so it is still false for the rest of the
        /// current call. Subclasses hook OnActivation.
        /// </summary>
        protected bool CheckActivation(object data) {
            if (!activated) {
                switch (data as string) {
                    case "activate":
                        OnActivation();
                        new Timer(0, 1, () => {
                            activated = true;
                        }, TimerType.TIMESCALE_INDEPENDENT);
                        return true;
                }
            }
            return false;
        }

        protected virtual void OnActivation() { }
	}
}
