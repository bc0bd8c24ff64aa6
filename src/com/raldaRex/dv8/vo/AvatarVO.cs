/*
 * Describes an avatar unit and creates its scene object from the fixed prefab name returned by
 * GetPrefabName.
 */
namespace com.raldaRex.dv8.vo
{
    using System;
    using Sfs2X.Entities.Data;
    using UnityEngine;
    using com.raldaRex.dv8.game;

    public class AvatarVO : UnitVO, IVOIn
    {

        public string gender;
        public int supplyQuantity;
        public string bonusTarget;
        public string bonusAttribute;
        public int respawnTime;


        public AvatarVO()
        {
            _type = "avatar";
        }

        /// <summary>
        /// Returns null when the prefab fails to load. Otherwise it parents the prefab under the
        /// map container if one exists, hands the prefab to its AvatarObject, and passes id
        /// converted to int, so id must convert to an integer.
        /// </summary>
        public override GridObject CreatePrefab()
        {
            GameObject c = MapManager.GetMapContainer();
            GameObject ao = PrefabManager.LoadAvatar(GetPrefabName());


            if (ao == null)
            {
                return null;
            }

            if (c != null)
            {
                ao.transform.parent = c.transform;
            }

            AvatarObject avm = ao.GetComponent<AvatarObject>();
            avm.SetPrefab(ao);
            avm.SetAvatarId(System.Convert.ToInt32(this.id));

            return avm;
        }

        public override string GetName()
        {
            return this.name;
        }

        public string GetPrefabName()
        {
            return "Avatar";
        }
    }
}
