/*
 * Links an alliance territory to a player map and records the controlling player and alliance, the
 * previous controlling alliance, control points, and start times for control and battle.
 */
using com.raldaRex.dv8.vo;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AllianceTerritoryMapVO : VOBase, IVOIn
    {
        public string id;
        public string allianceTerritoryId;
        public string playerMapId;
        public string controlPlayerId;
        public int controlAllianceId;
        public int lastControlAllianceId;
        public int controlPoints;
        public int controlStartTime;
        public int battleStartTime;

        public AllianceTerritoryMapVO()
        {

        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
