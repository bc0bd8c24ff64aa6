/*
 * Bundles refresh, tournament arena and map data, each nested VO rebuilt through VOFactory during
 * population.
 */
namespace com.raldaRex.dv8.vo {
public class TournamentMapVO : VOBase, IVOIn {

	public RefreshDataVO 		refreshData;
	public BattleArenaVO		tournamentData;
	public PlayerMapDataVO		mapData;
	
	
	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
