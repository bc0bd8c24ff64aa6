using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// A player's amount of one resource type.
/// </summary>
public class ResourceVO : VOBase, IVOIn
{
	public string resourceType;
	public string playerId;
	public int amount;

	public ResourceVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
