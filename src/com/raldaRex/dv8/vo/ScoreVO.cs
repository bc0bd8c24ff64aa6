using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// One score entry: player name, id, social id and score.
/// </summary>
public class ScoreVO : VOBase, IVOIn
{
	public string playerName;
	public int score;
	public string playerId;
	public string playerSocialId;

	public ScoreVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
