/*
 * A purchasable build slot owned by a player; its type() is "buildSlot".
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

 
    public class BuildSlotVO : VOBase, IPurchasableItem, IVOIn
    {

        public string playerId;

        public override string type()
        {
            return "buildSlot";
        }

        public BuildSlotVO()
        {
        }
    }
}
