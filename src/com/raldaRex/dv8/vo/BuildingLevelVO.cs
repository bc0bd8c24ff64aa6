/*
 * Per-level stats of one building: upgrade costs and times, plus the capacities, attack values and
 * production that apply at that level.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class BuildingLevelVO : VOBase, IVOIn
    {
        public string requesteeId;
        public string id;
        public string buildingType;
        public string buildingId;
        public float avatarMultiplier;
        public int level;
        public int productionTime;
        public int upgradeCostWood;
        public int upgradeCostCoins;
        public int upgradeCostCash;
        public int upgradeTime;
        public int skipCost;
        public int minLevel;

        public int health;
        public int factoryQuantity;
        public int siloCapacity;
        public int contributorAttack;
        public int contributorRadius;
        public int contributorAccuracy;
        public int teleporterCapacity;
        public int contributorAttackCooldown;
        public int contributorBlastRadius;
        public int actionPointMax;
        public int spawnPadCapacity;

        /// <summary>
        /// Output per hour is factoryQuantity made every productionTime seconds; for example, 50
        /// per 1800 s gives 50 / 0.5 = 100. A zero productionTime returns 0 instead of the infinite
        /// or NaN float from dividing by zero hours.
        /// </summary>
        public float FactoryProductionPerHour
        {
            get
            {
                if (productionTime == 0)
                {
                    return 0;
                }
                float hours = productionTime / 3600f;
                return factoryQuantity / hours;
            }
        }

        public BuildingLevelVO() { }
    }
}
