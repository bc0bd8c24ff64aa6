/*
 * Holds a player's ability state from a SmartFox object and derives the cooldown time left, a
 * proportional skip cost, and map-based usability from the shared ability definition.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	public class PlayerAbilityVO : VOBase, IVOIn
	{
		public string id;
		public string playerId;
		public string lastUsedMapId;
		public int lastUseTime;
		public string abilityId;

		public AbilityVO GetCoreData()
		{
			return GameManager.GetAbilityCoreData(abilityId);
		}

		public int GetSkipCost()
		{
			AbilityVO coreData = GetCoreData();
			float skipCost = coreData.cooldownSkipCost;
			float cooldown = coreData.cooldownDuration;
			float timeLeft = GetTimeLeft();
			// The skip cost scales with time left and rounds up: a skip cost of 10, a cooldown of
			// 100 and 35 seconds left give ceil(3.5) = 4.
			return Mathf.CeilToInt(skipCost / cooldown * timeLeft);
		}

		public bool IsEnabledForUse()
		{
			if(!MapManager.HasMapData()) return false;

			// An ability that was never used, or was last used on another map, is usable.
			if(string.IsNullOrEmpty(lastUsedMapId)) return true;
			if(MapManager.GetThisUniqueId() != lastUsedMapId) return true;

			// On the same map, the ability becomes usable again only once an invasion has started
			// after its last use.
			PlayerAttackInfoVO inv = MapManager.ThisMap.GetLocalInvader();
			if(inv == null) return false;
			return lastUseTime < inv.lastInvasionStartTime;
		}

		public int GetTimeLeft()
		{
			int curTime = GameManager.GetTime();
			int availableAt = this.lastUseTime + this.GetCoreData().cooldownDuration;
			return Mathf.Max(availableAt - curTime, 0);
		}

		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
