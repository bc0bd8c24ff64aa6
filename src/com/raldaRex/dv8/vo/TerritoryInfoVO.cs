/*
 * Server snapshot of one territory: its alliance, the controlling alliance, battle start and next
 * battle times, and the player count.
 */
namespace com.raldaRex.dv8.vo {
public class TerritoryInfoVO : VOBase, IVOIn {

	public string				territoryId;
	public int					allianceId;
	public int					controlAllianceId;
	public int					battleStartTime;
	public int					nextBattleTime;
	public int 					playerCount;



	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
