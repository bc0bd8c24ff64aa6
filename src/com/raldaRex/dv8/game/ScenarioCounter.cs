/*
 * Scenario logic node that counts inputs and fires once the total reaches countTo, then either
 * removes itself or starts again from zero.
 */
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.manager;
using System.Collections.Generic;
using System;

namespace com.raldaRex.dv8.game
{
    public class ScenarioCounter : ScenarioLogic
    {
        public bool doesReset;
        public int countTo;
        public int counter;

        public ScenarioCounter ()
		{
		}
        public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
            base.LoadData(data, mapData);
            if (data.ContainsKey("CountTo")) {
                countTo = Convert.ToInt32(data["CountTo"]);
            }
            if (data.ContainsKey("DoesReset")) {
                doesReset = Convert.ToBoolean(data["DoesReset"]);
            }

        }

        /// <summary>
        /// Each input adds 1, or its integer value when the data parses as one. Example: with
        /// countTo 3, input null gives 1, then "2" gives 3, which outputs null. With doesReset the
        /// counter returns to 0 and any excess is discarded; otherwise Remove() ends the node. If
        /// countTo is left at 0, the first input fires.
        /// </summary>
        public override void OnInput(object data, bool passOutput) {
            int input = 1;
            if (DataValid(data)) {
                int compare = 0;
                bool valid = int.TryParse(data.ToString(), out compare);
                if (valid) {
                    input = compare;
                }

            }
            counter+=input;
            if (counter >= countTo) {
                OnOutput(null);
                if (!doesReset) {
                    Remove();
                }
                else {
                    counter = 0;
                }
            }
        }
    }
}
