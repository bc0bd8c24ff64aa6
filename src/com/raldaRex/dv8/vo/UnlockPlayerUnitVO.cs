/*
 * Records that a player unlocked a unit, with the unlock level.
 */
namespace com.raldaRex.dv8.vo {
public class UnlockPlayerUnitVO : VOBase, IVOIn {

	public string 		id;
	public string 		playerId;
	public string 		unitId;
	public int 			unlockLevel;


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
