/*
 * Fires the output when an object whose name and team pass the filters stands exactly on a
 * ScenarioTrigger that has the configured TriggerName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	public class ScenarioOnMoveTo : ScenarioEventLogic
	{
		public string triggerName;
		public string objectTeam;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			// ScenarioOnMoveTo specific
			if (data.ContainsKey("TriggerName"))
			{
				triggerName = data["TriggerName"].ToString();
			}
			if (data.ContainsKey("ObjectTeam"))
			{
				objectTeam = data["ObjectTeam"].ToString();
			}
		}

		public override void OnInput(object data, bool passOutput)
		{
			if (CheckActivation(data) || !activated)
			{
				return;
			}

			List<ScenarioTrigger> logic = ScenarioManager.GetLogicByType<ScenarioTrigger>();
			// The input must be an ArrayList holding the name, a Vector2 position and the team at
			// indexes 0, 1 and 2; any other shape throws on the casts.
			ArrayList values = (ArrayList)data;
			Vector2 position = (Vector2)values[1];
			string name = (string)values[0];
			string team = (string)values[2];

			// Both filters are ';' lists checked through Contains, so an entry such as "<3"
			// matches numeric values below 3. An empty filter accepts anything.
			if (!string.IsNullOrEmpty(condition))
			{
				if (!Contains(condition, name))
				{
					return;
				}
			}

			if (!string.IsNullOrEmpty(objectTeam))
			{
				if (!Contains(objectTeam, team))
				{
					return;
				}
			}

			foreach (ScenarioTrigger obj in logic)
			{
				// Positions are compared as exact floats, and the output fires at most once per
				// input, on the first matching trigger.
				if (obj.name == triggerName && obj.x == position.x && obj.y == position.y)
				{
					OnOutput(null);
					return;
				}

			}
		}
	}
}
