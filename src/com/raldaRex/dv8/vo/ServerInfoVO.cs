using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Carries the server time, filled through the inherited PopulateFromSFObject.
/// </summary>
public class ServerInfoVO : VOBase, IVOIn
{
	public int serverTime;

	public ServerInfoVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
