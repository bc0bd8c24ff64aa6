/*
 * Describes one attack from an attacker, optionally through a blocker, on a target. It has
 * top-level result fields plus an inherited targets array. Each result getter reads the top-level
 * field when targets is null and targets[0] otherwise, so per-target results replace the top-level
 * ones whenever the array is present.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
    using com.raldaRex.dv8.game;
    using System.Collections.Generic;

    public class AttackVO : AttackVOBase, IVOIn
    {

        public string attackerType;
        public string attackerId;
        public string blockerType;
        public string blockerId;
        public string targetType;
        public string targetId;
        public bool isCritical;
        public Dictionary<string, int> additionalLoot;
        public string lootType;
        public int loot;
        public int health;
        public int damage;
        public int starTypeAchieved;
        public int timeBonus;

        public AttackVO()
        {
        }

        /// <summary>
        /// Unlike the result getters, the target identity is read from the top-level fields even
        /// when targets is set.
        /// </summary>
        public string GetTargetType()
        {
            return this.targetType;
        }

        public string GetTargetId()
        {
            return this.targetId;
        }

        /// <summary>
        /// This pattern is shared by the result getters below. A non-null targets array must hold
        /// at least one entry, because only index 0 is read; any further targets are ignored by
        /// these getters.
        /// </summary>
        public int GetTargetHealth()
        {
            if (this.targets == null)
            {
                return this.health;
            }
            return this.targets[0].health;

        }

        public int GetDamage()
        {
            if (this.targets == null)
            {
                return this.damage;
            }
            return this.targets[0].damage;
        }

        public string GetLootType()
        {
            if (this.targets == null)
            {
                return this.lootType;
            }
            return this.targets[0].lootType;
        }

        public int GetLootAmount()
        {
            if (this.targets == null)
            {
                return this.loot;
            }
            return this.targets[0].loot;
        }

        public Dictionary<string, int> GetAdditionalLoot()
        {
            if (this.targets == null)
            {
                return this.additionalLoot;
            }
            return this.targets[0].additionalLoot;
        }

        public int GetStarType()
        {
            if (this.targets == null)
            {
                return this.starTypeAchieved;
            }
            return this.targets[0].starTypeAchieved;
        }

        public int GetTimeBonus()
        {
            if (this.targets == null)
            {
                return this.timeBonus;
            }
            return this.targets[0].timeBonus;
        }

        /// <summary>
        /// Builds a single-target attack from two live grid objects, taking each one's server id
        /// and core type. The blocker fields and targets stay null, so the getters fall back to the
        /// damage passed here.
        /// </summary>
        public static AttackVO New(GridObject attacker, GridObject target, int damage)
        {
            return new AttackVO
            {
                attackerId = attacker.GetServerId(),
                attackerType = attacker.GetCoreType(),
                targetId = target.GetServerId(),
                targetType = target.GetCoreType(),
                damage = damage
            };
        }
    }
}
