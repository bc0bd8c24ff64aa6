/*
 * Forwards an input to the ScenarioEventLogic base handling only when the second ';' field of its
 * text passes the ObjectUnitId filter. It hands on the first field when a condition is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	public class ScenarioOnDeploy : ScenarioEventLogic
	{
		public string objectUnitId;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			// ScenarioOnDeploy specific
			if (data.ContainsKey("ObjectUnitId"))
			{
				objectUnitId = data["ObjectUnitId"].ToString();
			}
		
			base.LoadData(data, mapData);
		}

		public override void OnInput(object data, bool passOutput)
		{
			if (CheckActivation(data) || !activated)
			{
				return;
			}

			// The input text must have at least two ';'-separated fields: value[1] is tested and
			// value[0] is forwarded.
			string[] value = data.ToString().Split(new char[] { ';' });

			if (!string.IsNullOrEmpty(objectUnitId))
			{
				// A comma list passes when any entry matches. DoesMatch is false for a matching
				// entry, which sets requiredCheckFailed, and the method returns only when no entry
				// matched. For example, "12,>40" with id 41 passes through the second entry.
				if(objectUnitId.Contains(","))
				{
					bool requiredCheckFailed = false;
					string[] entries = objectUnitId.Split(new char[] { ',' });
					foreach(string entry in entries)
					{
						if(!DoesMatch(entry, value[1]))
						{
							requiredCheckFailed = true;
						}
					}

					if(!requiredCheckFailed)
					{
						return;
					}
				}
				else if (DoesMatch(objectUnitId, value[1]))
				{
					return;
				}
			}

			if (!string.IsNullOrEmpty(condition))
			{
				base.OnInput(value[0], passOutput);
			}
			else
			{
				base.OnInput(null, passOutput);
			}
		}
	}
}
