using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Wraps one social id. The only constructor takes that id.
/// </summary>
public class SocialIdVO : VOBase, IVOIn
{
	public string socialId;

	public SocialIdVO(string socialId)
	{
		this.socialId = socialId;
	}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
