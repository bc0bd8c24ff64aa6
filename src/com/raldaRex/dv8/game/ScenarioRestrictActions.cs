/*
 * On input, resets the active scenario's action restrictions and allows only the listed actions.
 * It then fires the output, passing the input data on when passOutput is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	/*
	 Restricts a scenario to the specified action id's
	 */
	public class ScenarioRestrictActions : ScenarioLogic
	{
		public string allowedActions;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			if (data.ContainsKey("Allowed"))
			{
				allowedActions = data["Allowed"].ToString();
			}
		}

		public override void OnInput(object data, bool passOutput)
		{
			BaseScenario scenario = ScenarioManager.GetActive();

			if (scenario != null)
			{
				// Restrictions are cleared first, so each input replaces the earlier set, and with
				// no Allowed list only the clearing happens. Without an active scenario nothing
				// happens, not even output.
				scenario.RemoveRestrictions();

				if (!string.IsNullOrEmpty(allowedActions))
				{
					string[] list = allowedActions.Split(new char[] { ',' });

					foreach (string item in list)
					{
						// The item "Build;Farm;Mill" gives AllowAction("Build","Farm") and
						// AllowAction("Build","Mill"), while "Attack" gives AllowAction("Attack").
						// Items are not trimmed.
						string[] value = item.Split(new char[] { ';' });

						if(value.Length < 2)
						{
							scenario.AllowAction(item);
						}
						else
						{
							for (int i = 1; i < value.Length; i++)
							{
								scenario.AllowAction(value[0], value[i]);
							}
						}
					}
				}

				if(passOutput)
				{
					OnOutput(data);
				}
				else
				{
					OnOutput(null);
				}
			}
		}
	}
}
