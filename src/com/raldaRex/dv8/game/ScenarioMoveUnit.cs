/*
 * Orders one travelling unit, found by its unique id, to move to this node's x,y cell, then fires
 * the node's output.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	public class ScenarioMoveUnit : ScenarioLogic
	{
		public string unitUniqueId;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			// ScenarioMoveUnit specific
			if (data.ContainsKey("UnitUniqueId"))
			{
				unitUniqueId = data["UnitUniqueId"].ToString();
			}

			base.LoadData(data, mapData);
		}

		public override void OnInput(object data, bool passOutput)
		{
			GridObject unit = MapManager.GetGridObjectByUniqueId(unitUniqueId);

			// An unknown id, or an object that is not a TravellingObject, ends the call with no
			// output.
			if (unit == null)
			{
				return;
			}

			TravellingObject travellingObject = unit as TravellingObject;

			if (travellingObject == null)
			{
				return;
			}

			// Check the move is valid (pathfinding)
			ActionManager.DoRequestStartMove(travellingObject, new Vector2(x, y), true, null, false);

			// Output fires right after the move request is made; the request's outcome is not
			// checked.
			OnOutput(null);
		}
	}
}
