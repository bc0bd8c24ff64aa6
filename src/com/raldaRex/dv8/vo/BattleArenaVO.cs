/*
 * Configuration of one battle arena: player and team limits, entry fee and reward as resource and
 * amount pairs, timings, population and score targets, and its map list. typeId holds an arena
 * type id.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

 
    public class BattleArenaVO : VOBase, IVOIn
    {

        public string id;
        public string name;
        public string typeId;
        public bool active;
        public int minPlayers;
        public int maxPlayers;
        public int numTeams;
        public string entryFeeResource;
        public int entryFeeCost;
        public string rewardResource;
        public int rewardAmount;
        public bool canDeployUnits;
        public int startCooldown;
        public int timeLimit;
        public int populationLimit;
        public int targetScore;
        public string[] maplist;

        public BattleArenaVO()
        {
        }
    }
}
