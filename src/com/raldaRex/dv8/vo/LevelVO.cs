/*
 * Player level data keyed by id and level: xp thresholds, unlock increase, limits per resource,
 * cash reward and population limit.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class LevelVO : VOBase, IVOIn
    {
        public int id;
        public int level;
        public int numXp;
        public int levelUnlockIncrease;
        public int minXp;
        public int coinsLimit;
        public int insectLimit;
        public int vegLimit;
        public int meatLimit;
        public int woodLimit;
        public int cashReward;
        public int populationLimit;

        public LevelVO()
        {
        }
    }
}
