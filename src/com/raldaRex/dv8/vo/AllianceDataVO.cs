/*
 * Alliance summary with daily and weekly scores, member count, friendly fire flag, points, emblem,
 * rank and kills, filled by the base populate method.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AllianceDataVO : VOBase, IVOIn
    {        
        public int lastDailyScore;
        public int lastWeeklyScore;
        public int allianceId;      
        public int numMembers;
        public bool friendlyFire;
        public int pointsTotal;
        public string playerId;
        public int emblem;
        public string rank;
        public int kills;

        public AllianceDataVO()
        {

        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
