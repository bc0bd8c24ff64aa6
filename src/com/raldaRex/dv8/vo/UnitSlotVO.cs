/*
 * Purchasable unit slot owned by a player; type() returns "unitSlot" directly instead of reading
 * _type.
 */
namespace com.raldaRex.dv8.vo {
public class UnitSlotVO : VOBase, IPurchasableItem, IVOIn {

	public string 		playerId;

	public override string type() {
		return "unitSlot";
	}


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
