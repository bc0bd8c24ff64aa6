/*
 * On input, clears the active scenario's position restrictions and then re-allows cells, either
 * around a target grid object or from an Allowed list, as single cells or as areas. It then fires
 * the output. A target id takes priority over the list, and with neither, only the clear happens.
 * Without an active scenario nothing happens, including output.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	/*
	 Restricts positioning onto a scenario
	 */
	public class ScenarioRestrictPosition : ScenarioLogic
	{
		public string allowedPositions;
		public string targetUniqueId;
		public int radius;
		public int size;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			if (data.ContainsKey("Allowed"))
			{
				allowedPositions = data["Allowed"].ToString();
			}
			if (data.ContainsKey("Radius"))
			{
				radius = Convert.ToInt32(data["Radius"]);
			}
			if (data.ContainsKey("Size"))
			{
				size = Convert.ToInt32(data["Size"]);
			}
			if (data.ContainsKey("TargetUniqueId"))
			{
				targetUniqueId = data["TargetUniqueId"].ToString();
			}		
		}

		public override void OnInput(object data, bool passOutput)
		{
			BaseScenario scenario = ScenarioManager.GetActive();

			// Both flags are set before size is copied into radius. Radius 0 and size 0 give
			// single cells. Radius 2 gives an area with radiusOrSquare true. Size 3 with radius 0
			// gives radius 3 with radiusOrSquare false.
			bool isAreaRestriction = (radius == 0 && size == 0);
			bool radiusOrSquare = (radius > 0);

			// Both settings are considered to be radius
			if (size > 0)
			{
				radius = size;
			}

			if (scenario != null)
			{
				// Clear existing position restriction data
				scenario.AllowAllPositions();

				// If were restricting around a grid object
				if (!string.IsNullOrEmpty(targetUniqueId))
				{
					GridObject gridObject = MapManager.GetGridObjectByUniqueId(targetUniqueId);

					// A target id that finds no object adds no cells, but output still fires.
					if (gridObject != null)
					{
						// pos.x is passed as the first coordinate argument and pos.y as the
						// second.
						Vector2 pos = gridObject.GetPos();
						int posY = (int)pos.x;
						int posX = (int)pos.y;

						// Single position restriction
						if (isAreaRestriction)
						{
							scenario.AllowPosition(posY, posX);
						}
						// Area restriction
						else
						{
							scenario.AllowPositionArea(posY, posX, radius, radiusOrSquare);
						}
					}
				}
				// Legacy method of restricting positions from a list
				else if (!string.IsNullOrEmpty(allowedPositions))
				{
					string[] list = allowedPositions.Split(new char[] { ',' });

					foreach (string item in list)
					{
						// Entries are "a|b" pairs, so "3|5" passes 5 as the first argument and 3
						// as the second. An entry without '|', or with a non-integer part, throws.
						string[] value = item.Split(new char[] { '|' });
						int posY = Convert.ToInt32(value[1]);
						int posX = Convert.ToInt32(value[0]);

						// Single position restriction
						if (isAreaRestriction)
						{
							scenario.AllowPosition(posY, posX);
						}
						// Area restriction
						else
						{
							scenario.AllowPositionArea(posY, posX, radius, radiusOrSquare);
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
