/*
 * Purchase verification result: success flag, product id, price in cents, granted resource type
 * and amount, plus promo data and units.
 */
namespace com.raldaRex.dv8.vo {
public class VerifyPurchaseVO : VOBase, IVOIn {

	public PlayerPromoVO				playerPromo;
	public int							centPrice;
	public string						productId;
	public bool							success;
	public string						resourceType;
	public int							amount;
	public PlayerUnitVO[]				promoUnits;



	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
