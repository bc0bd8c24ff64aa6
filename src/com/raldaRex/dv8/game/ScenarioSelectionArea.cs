using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	/// <summary>
	/// Scenario selection area.
	/// 
	/// This is used to prevent a user from selection another unit;
	/// This creates a space to prevent selecting other units and recalling their information.
	/// </summary>
	public class ScenarioSelectionArea : ScenarioEventLogic
	{
		public float radius;
		public SelectionInterceptArea inputArea;
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			if (data.ContainsKey("Area"))
			{
				radius = Convert.ToSingle(data["Area"]);
			}

			// The area is built once at load from x, y and radius; later changes to them have no
			// effect.
			inputArea = new SelectionInterceptArea(x, y, radius);
    	}

		protected override void OnActivation()
		{
			BaseScenario scenario = ScenarioManager.GetActive();

			if (scenario != null)
			{
				scenario.AddSelectIntercept(inputArea);
			}
		}

		public override void OnRemove()
		{
			// Removes the intercept from whichever scenario is active at removal time.
			base.OnRemove();

			BaseScenario scenario = ScenarioManager.GetActive();

			if (scenario != null)
			{
				scenario.RemoveSelectIntercept(inputArea);
			}
		}
	}

	/*
	 Picking uses a circlular point, we can expand this later, but we'll most likely be sticking with this
	 solution for the forseable future.
	 */
	public struct SelectionInterceptArea
	{
		public Vector2 origin;
		public float radius;

		public SelectionInterceptArea(float x, float y, float area)
		{
			origin = new Vector2(x, y);
			radius = area;
		}

		public bool Contains(Vector2 point)
		{
			return Contains(point.x, point.y);
		}

		/// <summary>
		/// Compares squared distances, so radius 2 covers points within distance 2 including the
		/// edge.
		/// </summary>
		public bool Contains(float x, float y)
		{
			float dx = x - origin.x;          // X distance
			float dy = y - origin.y;          // Y distance
			float me = Mathf.Pow(radius, 2F); // sqr the max distance
			
			// Sqr distance to origin <= me (max distance sqr) means its inside the circle
			// The tests says if its not over the max its within a restricted area (which is how it works)
			return ((Mathf.Pow(dy, 2) + Mathf.Pow(dx, 2)) <= me);
		}
	}
}
