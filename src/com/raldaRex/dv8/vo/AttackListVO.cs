/*
 * Wraps the array of attack list entries, filled by the base populate method.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AttackListVO : VOBase, IVOIn
    {
        public AttackListPlayerInfoVO[] targets;

        public AttackListVO()
        {

        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
