/*
 * Attack log entry that can be converted into a PlayerAttackInfoVO.
 */
using System;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AttackLogUpdateVO : VOBase, IVOIn
    {
        public string targetId;
        public string targetMapId;
        public string name;
        public string avatarId;
        public string allianceId;
        public int totalScorePoints;
        public int lastUpdateTime;

        public AttackLogUpdateVO()
        {

        }

        /// <summary>
        /// Copies every field. allianceId arrives as a string and is converted, so "12" gives 12,
        /// null gives 0, and non-numeric text throws.
        /// </summary>
        public PlayerAttackInfoVO ToPlayerAttackInfo()
        {
            return new PlayerAttackInfoVO() { targetId = targetId, targetMapId = targetMapId, name = name, avatarId = avatarId,
                allianceId = System.Convert.ToInt32(allianceId), lastUpdateTime = lastUpdateTime, totalScorePoints = totalScorePoints};
        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
