/*
 * Filters kill events sent as semicolon-separated text against up to nine configured strings and
 * forwards the first field when no check rejects them. LoadData fills the filter fields from
 * scenario data, then OnInput splits the text and tests each filter against its slot through
 * DoesMatch, stopping at the first that returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
	public class ScenarioOnKilled : ScenarioEventLogic
	{
		/// <summary>
		/// Each filter stays null unless LoadData finds its key, and each is compared with one
		/// fixed slot of the input text.
		/// </summary>
		public string objectTeam;
		public string objectType;
		public string objectCoreId;
		public string attackerTeam;
		public string attackerType;
		public string attackerCoreId;
		public string attackerUniqueId;
		public string objectPlayerId;
		public string attackerPlayerId;

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData)
		{
			// ScenarioOnKilled specific
			if (data.ContainsKey("ObjectTeam"))
			{
				objectTeam = data["ObjectTeam"].ToString();
			}
			if (data.ContainsKey("ObjectType"))
			{
				objectType = data["ObjectType"].ToString();
			}
			if (data.ContainsKey("ObjectCoreId"))
			{
				objectCoreId = data["ObjectCoreId"].ToString();
			}
			if (data.ContainsKey("AttackerTeam"))
			{
				attackerTeam = data["AttackerTeam"].ToString();
			}
			if (data.ContainsKey("AttackerType"))
			{
				attackerType = data["AttackerType"].ToString();
			}
			if (data.ContainsKey("ObjectPlayerId"))
			{
				objectPlayerId = data["ObjectPlayerId"].ToString();
			}
			if (data.ContainsKey("AttackerPlayerId"))
			{
				attackerPlayerId = data["AttackerPlayerId"].ToString();
			}
			if (data.ContainsKey("AttackerCoreId"))
			{
				attackerCoreId = data["AttackerCoreId"].ToString();
			}
			if (data.ContainsKey("AttackerUniqueId"))
			{
				attackerUniqueId = data["AttackerUniqueId"].ToString();
			}

			// The base loader runs only after every filter field has been filled from the same
			// dictionary.
			base.LoadData(data, mapData);
		}

		/// <summary>
		/// Data is a semicolon list: payload, then object team, type, core id, attacker unique id,
		/// attacker team, type, core id, object player id and attacker player id in slots 1 to 9.
		/// </summary>
		public override void OnInput(object data, bool passOutput)
		{
			// Nothing is split or tested while CheckActivation returns true or the object is not
			// activated.
			if (CheckActivation(data) || !activated)
			{
				return;
			}

			// Text with fewer than ten fields throws IndexOutOfRangeException at the first missing
			// slot; extra fields are ignored.
			string[] value = data.ToString().Split(new char[] { ';' });

			// If all of the properties match then output
			if (DoesMatch(objectTeam, value[1]))
			{
				return;
			}
			if (DoesMatch(objectType, value[2]))
			{
				return;
			}
			if (DoesMatch(objectCoreId, value[3]))
			{
				return;
			}
			// Slot 4 holds the attacker unique id ahead of the attacker team, which differs from
			// the order of the fields and keys.
			if (DoesMatch(attackerUniqueId, value[4]))
			{
				return;
			}
			if (DoesMatch(attackerTeam, value[5]))
			{
				return;
			}
			if (DoesMatch(attackerType, value[6]))
			{
				return;
			}
			if (DoesMatch(attackerCoreId, value[7]))
			{
				return;
			}
			if (DoesMatch(objectPlayerId, value[8]))
			{
				return;
			}
			if (DoesMatch(attackerPlayerId, value[9]))
			{
				return;
			}			
			

			// Only the payload in slot 0 reaches the base handler, not the whole text.
			base.OnInput(value[0], passOutput);
		}
	}
}
