using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Lists the units recalled for a player, filled through the inherited PopulateFromSFObject.
/// </summary>
public class RecallVO : VOBase, IVOIn
{
	public PlayerUnitVO[] units;
	public string playerId;

	public RecallVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
