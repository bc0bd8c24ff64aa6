/*
 * Ability target whose type and id fall back to its own type and id fields when the inherited
 * target values are null; an empty string does not trigger the fallback.
 */
using com.raldaRex.dv8.vo;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AbilityTargetVO : AttackTargetVO, IVOIn
    {
        public string type;
        public string id;

        public AbilityTargetVO()
        {
            
        }

        public override string GetTargetType()
        {
            if(targetType == null)
                return type;
            return targetType;
        }

        public override string GetTargetId()
        {
            if(targetId == null)
                return id;
            return targetId;
        }
    }
}
