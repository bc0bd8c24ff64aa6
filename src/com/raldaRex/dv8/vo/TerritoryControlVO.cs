/*
 * Wraps the server's list of territory states, each element rebuilt through VOFactory by VOBase.
 */
namespace com.raldaRex.dv8.vo {
public class TerritoryControlVO : VOBase, IVOIn {

	public TerritoryDataVO[]	data;


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
