/*
 * One player's entry in a battle arena room, linking player and room ids with population used,
 * score, and player and team indices.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class BattleArenaPlayerVO : VOBase, IVOIn
    {

        public string id;
        public string battleArenaRoomId;
        public string playerId;
        public int populationUsed;
        public int score;
        public int playerIndex;
        public int teamIndex;


        public BattleArenaPlayerVO()
        {
        }
    }
}
