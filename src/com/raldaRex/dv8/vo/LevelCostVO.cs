/*
 * Pairs a level with a resource name and an amount.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class LevelCostVO : VOBase, IVOIn
    {
        public int level;
        public string resource;
        public int amount;

        public LevelCostVO()
        {
        }
    }
}
