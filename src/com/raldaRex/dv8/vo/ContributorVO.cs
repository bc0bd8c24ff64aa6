/*
 * Describes a buildable that attacks: line-of-sight and cover flags, stealth detection, firing and
 * impact effect ids, and attack stats. It also creates the matching scene object.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
    using UnityEngine;
    using com.raldaRex.dv8.game;

    public class ContributorVO : BuildableGridObjectVO, IVOIn
    {
        public bool isIgnoreLineOfSight;
        public bool isIgnoreCover;
        public bool isNoLineOfSightCheck;
        public bool isNoCoverCheck;
        public bool detectStealthUnits;
        public string firingEffectId;
        public string impactEffectId;

        public int attackAmmoCost;
        public int attackCooldown;
        public int attackRadius;
        public bool turnsToAttack;
        public int accuracy;
        public int attack;
        public int blastRadius;

        public ContributorVO()
        {
            _type = "contributor";
        }

        /// <summary>
        /// Loads the prefab by name and returns null if the load fails. The object is parented
        /// under the map container when there is one; its ContributorObject is then given the
        /// prefab and returned.
        /// </summary>
        public override GridObject CreatePrefab()
        {
            GameObject c = MapManager.GetMapContainer();
            GameObject ao = PrefabManager.LoadContributor(name);

            if (ao == null)
            {
                return null;
            }

            if (c != null)
            {
                ao.transform.parent = c.transform;
            }

            GridObject ss = ao.GetComponent<ContributorObject>();
            ss.SetPrefab(ao);

            return ss;
        }

        /// <summary>
        /// Returns the "DefencePortrait" atlas for every contributor.
        /// </summary>
        public override string GetPortraitAtlas()
        {
            return "DefencePortrait";
        }
    }
}
