/*
 * Reward result naming a resource, an amount and whether it succeeded, filled by the base populate
 * method.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
    public class AdvertRewardVO : VOBase, IVOIn
    {
        public string resource;
        public int amount;
        public bool success;
        
        public AdvertRewardVO()
        {
            
        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
