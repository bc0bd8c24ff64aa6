using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// A snapshot of one player's resources: coins, cash, wood, insects, veg, meat, xp, total score and
/// shield time.
/// </summary>
public class ResourcesVO : VOBase, IVOIn
{
	public int totalScorePoints;
	public string playerId;
	public int shieldTime;

	public int coins;
	public int cash;
	public int wood;
	public int insects;
	public int veg;
	public int meat;
	public int xp;


	public ResourcesVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
