/*
 * A player's request to join a clan, with request, clan and player ids, a name and a time.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class ClanJoinRequestVO : VOBase, IVOIn
    {

        public string id;
        public string clanId;
        public string playerId;
        public string name;
        public int time;


        public ClanJoinRequestVO()
        {
        }
    }
}
