/*
 * One campaign map: its zone, the map it requires, its atlas, sprite and file names, score points,
 * rewards in cash, coins and xp, and amounts per resource.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class CampaignMapVO : VOBase, IVOIn
    {
        public CampaignZoneVO zone;
        public string lastMapId;
        public string required;
        public string id;
        public string atlasName;
        public string spriteName;
        public string fileName;
        public int scorePoints;
        public int rewardCash;
        public int rewardCoins;
        public int rewardXp;
        public int coins;
        public int insects;
        public int veg;
        public int meat;
        public int wood;
        public int xp;


        public CampaignMapVO()
        {
        }
    }
}
