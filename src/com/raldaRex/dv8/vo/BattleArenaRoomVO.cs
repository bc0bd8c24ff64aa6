/*
 * State of one battle arena room: its arena id, player and ready counts, and creation, start and
 * end times as integers.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;


    public class BattleArenaRoomVO : VOBase, IVOIn
    {

        public string id;
        public string battleArenaId;
        public int numPlayers;
        public int numPlayersReady;
        public int timeCreated;
        public int timeStarted;
        public int timeEnded;

        public BattleArenaRoomVO()
        {
        }
    }
}
