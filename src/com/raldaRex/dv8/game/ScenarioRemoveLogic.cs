using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	/// <summary>
	/// Scenario remove logic.
	/// 
	/// Removes logic instances by logic id.
	/// This is used to remove logic from a ScenarioManagers list of active logic instances.
	/// </summary>
	public class ScenarioRemoveLogic : ScenarioLogic
	{
		public string logicId = string.Empty;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			if(data.ContainsKey("LogicId"))
			{
				logicId = data["LogicId"].ToString();
			}
		}

		public override void OnInput(object data, bool passOutput)
		{
			// Incoming data overrides the configured id, so one node can remove different logic
			// each time.
			string id = logicId;
			if (data != null)
			{
				id = data.ToString();
			}

			if (!string.IsNullOrEmpty(id))
			{
				ScenarioManager.RemoveLogic(id);
				OnOutput(null);
			}
		}

		public override void OnOutput(object data)
		{
			base.OnOutput(data);
		}
	}
}
