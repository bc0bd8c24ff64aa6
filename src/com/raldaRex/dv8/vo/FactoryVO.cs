/*
 * Describes a resource-producing building and creates its scene object. It holds what the building
 * makes, how much per production period, its timings, and its cycle and upgrade limits.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
    using UnityEngine;
    using com.raldaRex.dv8.game;

    public class FactoryVO : BuildableGridObjectVO, IVOIn
    {
        public string producedResource;
        public int producedResourceQuantity;
        public int productionTime;
        public int collectionTime;
        public int maxCycles;
        public int maxUpgrades;
        public int upgradeCost;

        /// <summary>
        /// producedResourceQuantity per productionTime seconds, scaled to one hour; for example, 10
        /// per 600 s gives 10 / (1/6) = 60. A zero productionTime returns 0 rather than an infinite
        /// float.
        /// </summary>
        public float ProductionPerHour
        {
            get
            {
                if (productionTime == 0)
                {
                    return 0;
                }
                float hours = productionTime / 3600f;
                return producedResourceQuantity / hours;
            }
        }

        public FactoryVO()
        {
            _type = "factory";
        }

        /// <summary>
        /// Returns null if the load fails. Otherwise the prefab is parented to the map container
        /// when present, and its FactoryObject gets the prefab.
        /// </summary>
        public override GridObject CreatePrefab()
        {
            GameObject c = MapManager.GetMapContainer();
            GameObject ao = PrefabManager.LoadFactory(name);

            if (ao == null)
            {
                return null;
            }

            if (c != null)
            {
                ao.transform.parent = c.transform;
            }

            GridObject ss = ao.GetComponent<FactoryObject>();
            ss.SetPrefab(ao);

            return ss;
        }

        public override string GetPortraitAtlas()
        {
            return "FactoryPortrait";
        }
    }
}
