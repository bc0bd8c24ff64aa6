using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	/// <summary>
	/// Shows a map pointer at the node's x/y when input arrives, optionally following a grid object
	/// and removing itself after a duration.
	/// </summary>
	public class ScenarioHighlight : ScenarioLogic
	{
		public float duration;
		public float scale;
		public GridObject followTarget;
		public GameObject pointer;
		public Timer removeTimer;

		Timer _followTimer;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			base.LoadData(data, mapData);

			// ScenarioHighlight specific
			if (data.ContainsKey("Duration"))
			{
				duration = Convert.ToSingle(data["Duration"]);
			}
			if (data.ContainsKey("Scale"))
			{
				scale = Convert.ToSingle(data["Scale"]);
			}
			else
			{
				// Scale defaults to 1 so a missing key never produces a zero-size pointer.
				scale = 1f;
			}
		}

		public override void OnInput(object data, bool passOutput)
		{
			// A repeated input replaces what the last one made: its pointer, its follow timer (so
			// only one timer ever moves the pointer) and its remove timer.
			OnRemove();

			Vector3 pos = new Vector3(x, 0.01f, y);
			pointer = UIManager.CreateMapPointer(pos);
			pointer.transform.localScale = new Vector3(scale, scale, scale);

			if (followTarget != null)
			{
				var go = followTarget.gameObject;	// Cache reference to object, the underlying game object may be destroyed and not null checks wont catch it
				// Repeats without limit every frame until the pointer or the followed object is
				// gone.
				_followTimer = new Timer(0D, -1, delegate
				{
					if (pointer == null || go == null)
					{
						_followTimer.Remove();
						_followTimer = null;
					}
					else
					{
						Vector3 p = go.transform.position;
						// Keeps the pointer just above the ground plane, matching the height used
						// on creation.
						p.y = 0.01f;
						pointer.transform.position = p;
					}

				}, TimerType.SMOOTH);
			}

			// Remove the pointer after the duration has elapsed
			if (duration > 0f)
			{
				// Remove goes through ScenarioManager, which is expected to call OnRemove and
				// destroy the pointer.
				removeTimer = new Timer(duration, 1, Remove, TimerType.FIXED);
			}

			OnOutput(data);
		}

		public override void OnRemove()
		{
			if (_followTimer != null)
			{
				_followTimer.Remove();
				_followTimer = null;
			}

			if (pointer != null)
			{
				GameObject.Destroy(pointer);
			}
			
			if (removeTimer != null)
			{
				removeTimer.Remove();
				removeTimer = null;
			}
		}
	}
}
