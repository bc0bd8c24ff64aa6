/*
 * Upgrade offer for one object: its type and id, whether it can upgrade, the cost and building
 * level data.
 */
namespace com.raldaRex.dv8.vo {
public class UpgradeVO : VOBase, IVOIn {

	public string 		objectType;
	public string 		objectId;
	public bool 		canUpgrade;
	public int 			cost;
	public BuildingLevelVO 		levelData;
	

	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
