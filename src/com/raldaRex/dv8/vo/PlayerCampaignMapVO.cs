/*
 * Per-player campaign map record from a SmartFox object: the remaining coin, insect, veg, meat,
 * wood, XP and point amounts, plus a completion flag.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	public class PlayerCampaignMapVO : VOBase, IVOIn 
	{
		public int coinsLeft;
		public int insectsLeft;
		public int vegLeft;
		public int meatLeft;
		public int woodLeft;
		public int xpLeft;
		public int pointsLeft;
		public bool isComplete;
		public string playerId;
		public string campaignId;
		public string id;

		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
