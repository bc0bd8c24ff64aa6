/*
 * One tournament entry holding a player id, display name and score.
 */
namespace com.raldaRex.dv8.vo {
public class TournamentPlayerVO : VOBase, IVOIn {

	public string				playerId;
	public string				playerName;
	public int					score;
	

	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
