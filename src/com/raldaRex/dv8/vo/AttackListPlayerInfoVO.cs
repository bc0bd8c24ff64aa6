/*
 * Attack list entry for one player: ids, avatar name, alliance, total score and online status,
 * filled by the base populate method.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AttackListPlayerInfoVO : VOBase, IVOIn
    {
        public string playerId;
        public string playerMapId;
        public string avatarName;
        public int allianceId;
        public int totalScorePoints;
        public bool isOnline;

        public AttackListPlayerInfoVO()
        {

        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
