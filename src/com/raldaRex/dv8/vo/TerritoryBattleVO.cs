/*
 * Outcome of a territory battle as sent by the server: the territory, the new and old alliance
 * ids, the player involved and the rewards granted.
 */
namespace com.raldaRex.dv8.vo {
public class TerritoryBattleVO : VOBase, IVOIn {

	public string			territoryId;
	public int				allianceId;
	public int				oldAllianceId;
	public string			playerId;
	public string			playerName;
	public string			playerAvatarId;
	public ResourceVO[]		rewards;


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
