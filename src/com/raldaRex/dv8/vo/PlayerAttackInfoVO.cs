/*
 * Carries one attack and defense record for a player's map, filled from a SmartFox object: loot
 * totals, points, score, details of the other side and three star flags.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
	/// <summary>
	/// Represents the details of attacks on and defense of a Player's map.
	/// </summary>
	public class PlayerAttackInfoVO : VOBase, IVOIn
	{
		public string playerId;
		public string targetId;
		public string targetMapId;
		/// <summary>
		/// PlayerAbilityVO.IsEnabledForUse compares an ability's last use time against this value
		/// to re-enable the ability on the same map.
		/// </summary>
		public int lastInvasionStartTime;
		public int lastInvasionTime;
		public int lastUpdateTime;
		public int timeBonusGained;
		public int defensePopulationDeployed;
		
		public int level;
		public string name;
		public string mapName;
		public string avatarId;
		public string paletteColor;
		public int allianceId;
		public bool isAlly;

		public int coinsLooted;
		public int woodLooted;
		public int insectsLooted;
		public int vegLooted;
		public int meatLooted;
		public int pointsGained;
		public int pointsLost;
		
		public int star1Achieved; //0 = not achieved, 1 = achieved
		public int star2Achieved;
		public int star3Achieved;

		public int rank;
		public int totalScorePoints;
		public int currentScore;

		public bool isUnlocked;
		public bool isCampaignMap;

		/// <summary>
		/// Maps star numbers 1 to 3 onto their flags and returns true only when the flag equals 1;
		/// any other star number returns false.
		/// </summary>
		public bool AchievedStar(int starType)
		{
			switch (starType)
			{
			case 1:
				return star1Achieved == 1;

			case 2:
				return star2Achieved == 1;

			case 3:
				return star3Achieved == 1;
			}
			return false;
		}

		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
