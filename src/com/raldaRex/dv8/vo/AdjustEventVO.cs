/*
 * Record of an event id, event name and code, filled by the base populate method.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AdjustEventVO : VOBase, IVOIn
    {
        public string id;
        public string eventName;
        public string code;
        
        public AdjustEventVO()
        {
            
        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
