/*
 * Base for attack data: per-target results, which AttackVO's getters prefer when non-null, and a
 * float base damage.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
    using com.raldaRex.dv8.game;

    public class AttackVOBase : VOBase, IVOIn
    {
        public AttackTargetVO[] targets;
        public float baseDamage;

        public AttackVOBase()
        {
        }

    }
}
