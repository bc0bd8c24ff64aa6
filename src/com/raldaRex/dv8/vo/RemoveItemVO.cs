using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Describes an item removed for a player: the object's type and id, and a resource type and
/// amount.
/// </summary>
public class RemoveItemVO : VOBase, IVOIn
{
	public int resourceAmount;
    public string resourceType;
	public string playerId;
	public string objectType;
	public string objectId;

	public RemoveItemVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
