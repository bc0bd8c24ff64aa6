using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Server flags for effect precaching, skipping the walkthrough and secondary resources, plus the
/// time-sync interval and the server time.
/// </summary>
public class ServerSettingsVO : VOBase, IVOIn
{
	public bool precacheEffects;
	public bool skipWalkthrough;
	public bool useSecondaryResources;
	public int timeSyncInterval;

	public int serverTime;

	public ServerSettingsVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
