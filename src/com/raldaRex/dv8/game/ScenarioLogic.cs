using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.game
{
	/*
	 Scenario logic nodes are the smallest element in a Scenario.
	 Scenario instances will link together multiple ScenarioLogics
	 through the use of output and input statements.
	 
	 We link ScenarioLogics via unique id. Which is auto generated
	 by the map/scenario editor. These ids can then be used for
	 uploading to the backend and for clients to reference specific logics.
	 */
	public class ScenarioLogic : VOBase, IVOIn
	{
		public string output;
		public string uniqueId;
		public string type;
		public float delayMin;
		public float delayMax;
		public float x;
		public float y;
		public bool updateWalkthrough;


		/// <summary>
		/// Subclasses may call this before or after their own keys; it only reads Output, Delay and
		/// UpdateWalkthroughProgress.
		/// </summary>
		public virtual void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			if(data.ContainsKey("UpdateWalkthroughProgress"))
			{
				// Only the presence of the key matters; its value is ignored.
				updateWalkthrough = true;
			}

			if (data.ContainsKey("Output"))
			{
				output = data["Output"] as string;
			}

			if (data.ContainsKey("Delay"))
			{
				string delay = data["Delay"].ToString();
				// Delay is "min" or "min,max", for example "1.5,3" gives delayMin 1.5 and delayMax
				// 3.
				string[] delayValues = delay.Trim().Split(new char[] { ',' });

				delayMin = Convert.ToSingle(delayValues[0]);

				if (delayValues.Length > 1)
				{
					delayMax = Convert.ToSingle(delayValues[1]);
				}
			}
		}

		public virtual void OnInput(object data, bool passOutput)
		{
			// On Input event handler
		}

		public virtual void OnOutput(object data)
		{
			CallOutput(output, data);

			if(updateWalkthrough)
			{
				Walkthrough.UpdateProgress(output);
			}
		}

		public virtual void OnRemove()
		{
			// If a LogicNode needs specific logic that must be run just before being removed,
			// that should be added here.
		}

		/// <summary>
		/// Output is a comma list of target ids; an entry written as "id;value" sends that value
		/// instead of the incoming data.
		/// </summary>
		public void CallOutput(string output, object data)
		{
			if (string.IsNullOrEmpty(output))
			{
				return;
			}

			float delay = delayMin;

			// A positive delayMax picks a random delay between min and max; otherwise delayMin is
			// used as is.
			if (delayMax > 0)
			{
				delay = GameUtil.GetRandom(delayMin, delayMax);
			}

			// Callback to run after any initial delay
			Timer.OnFinish call = delegate
			{
				// Checked when the call runs, so a delayed output is dropped if logic has been
				// paused meanwhile.
				if (ScenarioManager.IsLogicPaused())
				{
					return;
				}

				string[] outputs = output.Split(new char[] { ',' });

				// Split multiple output statements up and call each one
				foreach (string output0 in outputs)
				{
					string[] value = output0.Trim().Split(new char[] { ';' });

					if (value.Length == 1)
					{
						// This passes the untrimmed entry, so spaces after commas stay in the id
						// here.
						ScenarioManager.CallOutput(output0, data);
					}
					else
					{
						// Input data is packaged in the text, so we need to extract it and output it separately
						ScenarioManager.CallOutput(value[0].Trim(), value[1].Trim());
					}
				}
			};

			// Zero delay fires synchronously, so downstream nodes run before this method returns.
			if (delay == 0f)
			{
				// No delay, output in the same frame
				call.Invoke();
			}
			else
			{
				// Scenario action delayed over time
				new Timer(delay, 1, call, TimerType.TIMESCALE_INDEPENDENT);
			}
		}

		/// <summary>
		/// Make sure that the specified data key is valid.
		/// Keys are considered void if they contain null or empty string.
		/// </summary>
		public bool ContainsKey(Dictionary<string, object> data, string key)
		{
			if (data.ContainsKey(key) && !string.IsNullOrEmpty(data[key].ToString()))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Make sure that the specified text is valid (not null, blank, etc).
		/// </summary>
		public bool DataValid(object data)
		{
			if(data != null && !string.IsNullOrEmpty(data.ToString()))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Return true if the specified condition list is set and does not match the text.
		/// </summary>
		public bool DoesMatch(string a, string b)
		{
			// Returns true when the filter is set and the value fails it, so callers read true as
			// reject; an empty filter always passes.
			if (!string.IsNullOrEmpty(a) && !Contains(a, b))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Match two strings in a binary fashion,
		/// This will support greater/lesser than key wilcards and regular equalities
		/// </summary>
		public bool EqualityMatch(string condition, string data)
		{
			// Only integer data can use ">" and "<" conditions; for example ">5" matches "7" but
			// not "5". Anything else falls back to exact string equality.
			int intValue = 0;
			bool isInt = int.TryParse(data, out intValue);

			if(isInt)
			{
				// Check for wildcard greater than value
				if (condition.StartsWith(">"))
				{
					int conditionValue = 0;
					bool conditionIsInt = int.TryParse(condition.Substring(1), out conditionValue);

					if (conditionIsInt)
					{
						return intValue > conditionValue;
					}
				}
				// Check for wildcard lesser than value
				else if (condition.StartsWith("<"))
				{
					int conditionValue = 0;
					bool conditionIsInt = int.TryParse(condition.Substring(1), out conditionValue);

					if (conditionIsInt)
					{
						return intValue < conditionValue;
					}
				}
			}

			return (condition == data);
		}

		/// <summary>
		/// Return true if the specified semicolon list contains specified text
		/// </summary>
		public bool Contains(string array, string text)
		{
			// Empty entries from doubled or trailing semicolons are skipped rather than matching
			// an empty value.
			string[] list = array.Split(new char[]{';'});

			foreach(string line in list)
			{
				if(!string.IsNullOrEmpty(line) && EqualityMatch(line, text))
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Shortcut for removing a logic node from the ScenarioManager
		/// </summary>
		public void Remove()
		{
			ScenarioManager.RemoveLogic(uniqueId);
		}


		void IVOIn.PopulateFromSFObject(ISFSObject data)
		{
			PopulateFromSFObject(data);
		}
	}
}
