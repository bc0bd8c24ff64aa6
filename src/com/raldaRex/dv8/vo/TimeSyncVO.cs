/*
 * Server time sync reply: sent stamp, server time and time until the next crate.
 */
namespace com.raldaRex.dv8.vo {
public class TimeSyncVO : VOBase, IVOIn {

	public int			sent;
	public int			serverTime;
	public int			timeTillNextCrate;
	
	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
