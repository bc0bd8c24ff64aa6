/*
 * Sends either its configured output or, when the input is non-empty text, that text as an output
 * list, and removes itself afterward when RunOnce is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	/*
	 Relays events to outputs. Used to pass events to multiple outputs.
	 */
	public class ScenarioRelayLogic : ScenarioLogic
	{
		public bool runOnce;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			if (data.ContainsKey("RunOnce"))
			{
				runOnce = Convert.ToBoolean(data["RunOnce"]);
			}
		}

		public override void OnInput(object data, bool passOutput)
		{
			if (!DataValid(data))
			{
				OnOutput(null);
				return;
			}

			// The input text is parsed like an Output value, as a comma list with optional ';'
			// data. This path skips the walkthrough update done in OnOutput.
			CallOutput(data.ToString(), null);

			if(runOnce)
			{
				Remove();
			}
		}

		public override void OnOutput(object data)
		{
			base.OnOutput(data);

			if(runOnce)
			{
				Remove();
			}
		}
	}
}
