/*
 * Purchasable grid object of type "alliance", limited to one, with no level requirement or info
 * display.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
    public class AllianceVO : PurchasableGridObjectVO, IVOIn
    {
        public AllianceVO() : base()
        {
            _type = "alliance";
        }

        /// <summary>
        /// The display name is looked up under "alliance" plus the id.
        /// </summary>
        public override string GetName()
        {
            return LangManager.GetString("alliance" + id);
        }

        public override bool HasInfoDisplay()
        {
            return false;
        }

        public override int GetLevelRequired()
        {
            return 0;
        }

        public override int GetMaxAllowed()
        {
            return 1;
        }
    }
}
