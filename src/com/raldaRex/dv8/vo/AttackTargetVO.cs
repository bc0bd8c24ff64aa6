/*
 * Holds the result of an attack on one target: type and id, damage, remaining health, loot, time
 * bonus, star result and a critical flag. It can be built from an AttackVO.
 */
namespace com.raldaRex.dv8.vo
{
    using System.Collections.Generic;
    using Sfs2X.Entities.Data;
    using com.raldaRex.dv8.game;

    public class AttackTargetVO : VOBase, IVOIn
    {

        public string targetType;
        public string targetId;
        public int damage;
        public int health;
        public Dictionary<string, int> additionalLoot;
        public string lootType;
        public int loot;
        public int timeBonus;
        public int starTypeAchieved;
        public bool isCritical;

        public AttackTargetVO() { }

        public virtual string GetTargetType()
        {
            return this.targetType;
        }

        public virtual string GetTargetId()
        {
            return this.targetId;
        }
            
        /// <summary>
        /// Copies the target type and id from vo. When targetObject is given, only health is set,
        /// read live from that object; damage, loot, bonus and star result stay at their defaults
        /// of 0 or null. isCritical is not copied in either case.
        /// </summary>
        public static AttackTargetVO FromAttackVO(AttackVO vo, GridObject targetObject = null)
        {
            AttackTargetVO at = new AttackTargetVO();
            at.targetType = vo.targetType;
            at.targetId = vo.targetId;
            if (targetObject == null)
            {
                at.damage = vo.damage;
                at.health = vo.health;
                at.lootType = vo.lootType;
                at.loot = vo.loot;
                at.additionalLoot = vo.additionalLoot;
                at.timeBonus = vo.timeBonus;
                at.starTypeAchieved = vo.starTypeAchieved;
            }
            else
            {
                at.health = targetObject.GetHealth();
            }
            return at;
        }
    }
}
