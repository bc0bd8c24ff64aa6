/*
 * Serializable snapshot of the player's account and kingdom state, populated from a SmartFox
 * object: resources, XP and level, population limits, build and unit slots, identity-change flags,
 * clan data, walkthrough progress and ad credit counters.
 */
using System;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
	/// <summary>
	/// The attribute lets .NET serializers and Unity store the public fields.
	/// </summary>
	[Serializable]
	public class PlayerDataVO : VOBase, IVOIn
	{
		public int numberSessions;
		public int numberSequentialDays;
		public int attackStrength;
		public int defenceStrength;
		public int lastSessionTime;
		public int lastUpdateTime;
		public int levelUpXP; //the XP for the next level
		public int lastSessionDate;
		public string kingdomName;
		public int lastInvasionTime;
		public int upgradeDependencyLevel;
		public int researchDependencyLevel;
		public int totalScorePoints;
		/// <summary>
		/// Population and defense population each have their own maximum alongside them.
		/// </summary>
		public int population;
		public int maxPopulation;
		public int defensePopulation;
		public int defenseMaxPopulation;
		public bool hasChangedIdentity;
		public bool hasChangedName;
		public bool hasChangedAvatar;
		public bool hasChangedAlliance;
		public bool hasChangedColour;
		public int numPurchases;
		public int unitSlots;
		public int buildSlots;
		public string mapId;

		public int coins; // SPECIAL RESOURCES!!! :3
		public string id;
		public string guid;
		public int cash;
		public int XP;
		public int level;
		
		public int wood;
		public int meat;
		public int insects;
		public int veg;
		public int rank;

		public int allianceId;
		public string clanId;
		public int clanCreateTime;
		public string clanRequestId;
		/// <summary>
		/// PlayerAvatarVO.OnLoadTile copies this name onto the local player's avatar.
		/// </summary>
		public string avatarName;
		public string paletteColor;
		public int walkthroughProgress;
		public int walkthroughProgressLimit;
		public bool walkthroughComplete;
		public int walkthroughCompletionTime;
		public int adCreditPeriodStart;
		public int adCreditPeriodCount;

		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
