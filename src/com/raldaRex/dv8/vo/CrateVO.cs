/*
 * A crate's resource and amount, its index, and the time until the next crate.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
   

    public class CrateVO : VOBase, IVOIn
    {
        public int timeTillNextCrate;
        public string resource;
        public int amount;
        public int index;


        public CrateVO()
        {
        }
    }
}
