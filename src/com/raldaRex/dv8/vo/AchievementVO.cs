/*
 * Achievement described by action, target type and id, name and an incremental flag; its fields
 * are filled by the base populate method.
 */
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.vo
{
    public class AchievementVO : VOBase, IVOIn
    {
        public string action;
        public string targetType;
        public string targetId;
        public string name;
        public string achievementId;
        public bool incremental;

        public AchievementVO()
        {

        }

        void IVOIn.PopulateFromSFObject(Sfs2X.Entities.Data.ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
