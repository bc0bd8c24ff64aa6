/*
 * Leaderboard content of a given data type: the entry list, a ranking entry and the daily winner.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class LeaderboardDataVO : VOBase, IVOIn
    {

        public DailyWinnerVO winner;
        public PlayerAttackInfoVO[] data;
        public PlayerAttackInfoVO rankingData;
        public string dataType;


        public LeaderboardDataVO()
        {
        }
    }
}
