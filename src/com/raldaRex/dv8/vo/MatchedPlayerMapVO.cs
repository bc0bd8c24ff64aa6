/*
 * Result of matching to a player map: the map id, the target player id and an integer reason code.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class MatchedPlayerMapVO : VOBase, IVOIn
    {

        public string playerMapId;
        public string targetPlayerId;
        public int reason;


        public MatchedPlayerMapVO()
        {
        }
    }
}
