/*
 * Tournament results: end time, player entries rebuilt through VOFactory, and an int reward array.
 */
namespace com.raldaRex.dv8.vo {
public class TournamentSummaryVO : VOBase, IVOIn {

	public int					endTime;
	public TournamentPlayerVO[]	players;
	public int[]				rewards;
	

	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
