/*
 * A cost that applies between a min and a max bound.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class BoundedCostVO : VOBase, IVOIn
    { 
        public int min;
        public int max;
        public int cost;

        public BoundedCostVO()
        {
        }
    }
}
