/*
 * Adds upgrade state (level, timing, cost and max health) to a player building. OnLoadTile lets
 * tile data set the starting level.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;

namespace com.raldaRex.dv8.vo
{
public class PlayerUpgradableBuildingVO : PlayerBuildableGridObjectVO, IVOIn
{
	public int upgradeLevel;
	public bool canUpgrade;
	public int healthMax;

	public int upgradeStartTime;
	public int upgradeDuration;
	public int upgradeCost;
	public int lastUpgradeDuration;

	/// <summary>
	/// A new building starts at upgrade level 1 with no upgrade running, and takes its max health
	/// from the core data.
	/// </summary>
	public PlayerUpgradableBuildingVO(NewObjectVO vo, GridObjectVO coreData)
		: base(vo, coreData)
	{
		upgradeStartTime = 0;
		upgradeDuration = 0;
		upgradeCost = 0;
		upgradeLevel = 1;
		canUpgrade = true;
		healthMax = coreData.maxHealth;
	}

	public PlayerUpgradableBuildingVO()
	{}

	public override void OnLoadTile(Dictionary<string, object> data, string name = null)
	{
		// Level is read before the base load. Without the key, the current upgradeLevel stays.
		if(data.ContainsKey("Level"))
			upgradeLevel = System.Convert.ToInt32(data["Level"]);

		base.OnLoadTile(data, name);
	}
}
}
