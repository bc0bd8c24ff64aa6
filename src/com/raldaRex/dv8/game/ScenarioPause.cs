/*
 * When input arrives, sets Unity's global time scale to 0 or 1, then fires the output.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	public class ScenarioPause : ScenarioLogic
	{
		bool _pause;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			if (data.ContainsKey("State"))
			{
				// Only the exact text "True" pauses. A missing key, or any other value such as
				// "true", gives scale 1.
				_pause = data["State"].ToString() == "True";
			}
		}

		public override void OnInput(object data, bool passOutput)
		{
			// Pause the game by stopping the time scale
			Time.timeScale = _pause ? 0 : 1;
			
			OnOutput(null);
		}
	}
}
