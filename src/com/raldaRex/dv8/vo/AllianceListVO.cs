/*
 * List of alliance summaries with a data type label, filled by the base populate method.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AllianceListVO : VOBase, IVOIn
    {
        public AllianceDataVO[] alliances;
        public string dataType;

        public AllianceListVO()
        {

        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
