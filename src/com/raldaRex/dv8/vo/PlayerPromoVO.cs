/*
 * Holds a player's promotion for a product: its type and value, expiry date and remaining
 * redemptions. It is filled through the inherited PopulateFromSFObject.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerPromoVO : VOBase, IVOIn
	{
		
		public string		id;
		public string		playerId;
		public string		productId;
		public string		promoType;
		public int			promoValue;
		public int			expiryDate;
		public int			redemptionsLeft; // -1 == UNLIMITED
		
		public PlayerPromoVO()
		{
		
		}
		
		void IVOIn.PopulateFromSFObject(ISFSObject data)
		{
		    this.PopulateFromSFObject( data );
		}
		
	}
}
