/*
 * One clan's details: name, icon index, points, member count and limit, join settings, region and
 * language. It also carries the member list, join requests, rank and time received.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class ClanVO : VOBase, IVOIn
    {

        public string id;
        public string name;
        public int icon;
        public int pointsTotal;
        public int numMembers;
        public int maxMembers;
        public string playerId;
        public int allianceId;
        public string description;
        public string language;
        public string regionId;
        public bool canJoin;
        public bool requestJoin;
        public PlayerAttackInfoVO[] members;
        public ClanJoinRequestVO[] requests;
        public int rank;
        public int timeReceived;

        public ClanVO()
        {
        }
    }
}
