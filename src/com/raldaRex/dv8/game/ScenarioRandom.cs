/*
 * Fires the output when a random draw between 0 and 1 is at or below Threshold; otherwise it sends
 * the OnFailed output list, if one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	public class ScenarioRandom : ScenarioLogic
	{
		public float threshold;
		public string onFailed;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			if (data.ContainsKey("Threshold"))
			{
				threshold = Convert.ToSingle(data["Threshold"]);
			}
			if (data.ContainsKey("OnFailed"))
			{
				onFailed = data["OnFailed"].ToString();
			}
		}

		public override void OnInput(object data, bool passOutput)
		{
			float value = GameUtil.GetRandom(0f, 1f);

			// For example, threshold 0.25 passes a draw of 0.2 and fails a draw of 0.3. The failed
			// path calls CallOutput directly, so it gets the same delay but no walkthrough update.
			if (value <= threshold)
			{
				OnOutput(null);
			}
			else if (!string.IsNullOrEmpty(onFailed))
			{
				CallOutput(onFailed, null);
			}
		}

		public override void OnOutput(object data)
		{
			base.OnOutput(data);
		}
	}
}
