/*
 * Holds one player's research record for a unit level and derives the remaining research time and
 * the skip cost from its start time and duration fields.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo
{
public class PlayerUnitLevelVO : VOBase, IVOIn
{
	public string id;
	public string playerId;
	public string unitId;
	public string unitLevelId;
	public bool active;
	public int level;
	public int startTime;
	public int researchTime;
	public int skipCost;

	public PlayerUnitLevelVO()
	{}

	/// <summary>
	/// Returns 0 when startTime is 0 or below. Otherwise start 1000, duration 300 and game time
	/// 1200 give 100, and the result goes negative once research runs past its end.
	/// </summary>
	public int GetTimeLeft()
	{
		if (startTime > 0)
		{
			return startTime + researchTime - GameManager.GetTime();
		}

		return 0;
	}

	public int GetFinishCost()
	{
		// GameUtil.ScaleCost receives the full skip cost with the research start and duration.
		return GameUtil.ScaleCost(skipCost, startTime, researchTime);
	}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
