/*
 * Names a player map and the player it targets, filled by VOBase from server keys.
 */
namespace com.raldaRex.dv8.vo {
public class TerritoryMapVO : VOBase, IVOIn {

	public string 			playerMapId;
	public string 			targetPlayerId;


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
