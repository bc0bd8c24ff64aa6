/*
 * Runs a building's upgrade timer on its player record and swaps its visible parts per level.
 * StartUpgrade stamps cost, duration and start time from buildLevelVO. UpgradableThink then polls
 * GameManager time on each update, driving the progress bar until time runs out, when it requests
 * completion and calls FinishUpgrade. A paused upgrade is held as elapsed seconds in
 * lastUpgradeDuration, which RestoreUpgrade turns back into a start time. Level data updates
 * health, enables the matching upgrades entry and fetches next-level data, which CanUpgrade,
 * UpgradeCost and StartUpgrade read; subclasses hook in through the three virtual methods.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8;
using com.raldaRex.dv8.net;

public class UpgradableObject : RepairableObject
{
	bool noUpgradeDialog;

	[Header ("Upgradable Settings")]
	public AudioClip startUpgradeSound;
	public BuildingLevelVO buildLevelVO;

	public UpgradeStruct[] upgrades;

	/// <summary>
	/// Set by SetInstantUpgrade to skip the progress bar and polling; StartUpgrade and
	/// FinishUpgrade clear it again.
	/// </summary>
	private bool isInstantUpgrade;
	protected bool wasResearchTimer;

	/// <summary>
	/// Set on the first damage taken during an upgrade; while set, UpgradableThink does nothing
	/// until alert mode ends.
	/// </summary>
	protected bool wasAttackedRecently;

	public bool NoUpgradeDialog
	{
		get{ return noUpgradeDialog; }
		set{ noUpgradeDialog = value; }
	}

	public PlayerUpgradableBuildingVO PlayerUpgrade
	{
		get{ return PlayerData as PlayerUpgradableBuildingVO; }
	}

	public UpgradableGridObjectVO CoreUpgrade
	{
		get{ return CoreData as UpgradableGridObjectVO; }
	}

	public void SetNextBuildLevel()
	{
		this.buildLevelVO = GameManager.GetBuildingLevel(this, GetUpgradeLevel() + 1);
	}

	public void StartUpgrade()
	{
		// Starts only when nothing is running or paused and next-level data is loaded; otherwise
		// the call just clears the instant flag. The building count added here is taken back in
		// FinishUpgrade.
		if (PlayerUpgrade.upgradeStartTime == 0 && PlayerUpgrade.lastUpgradeDuration == 0 && buildLevelVO != null)
		{
			PlayerUpgrade.upgradeCost = buildLevelVO.skipCost;
			PlayerUpgrade.upgradeDuration = buildLevelVO.upgradeTime;
			PlayerUpgrade.upgradeStartTime = GameManager.GetTime();

			if (!GameManager.UI.IsTimeProgressValid(this) && !isInstantUpgrade)
			{
				CreateTimeProgress(TimeProgressType.UPGRADE);
				ShowHealthBar(false);
			}

			EventManager.OnScenarioEvent(EventManager.START_UPGRADE, this);
			GameManager.AddBuildingCount(1);

			if (startUpgradeSound != null)
				AudioManager.Play(startUpgradeSound, transform.position, SoundType.Effects);
		}

		isInstantUpgrade = false;
	}

	public bool IsPausedUpgrade()
	{
		return PlayerUpgrade.lastUpgradeDuration > 0;
	}

	public bool RestoreUpgrade()
	{
		if (PlayerUpgrade.lastUpgradeDuration > 0)
		{
			// Moves the start back by the elapsed time, so the remaining time is duration minus
			// elapsed: duration 600, 200 elapsed, now 1000 gives start 800, finish 1400 and 400
			// left.
			PlayerUpgrade.upgradeStartTime = GameManager.GetTime() - PlayerUpgrade.lastUpgradeDuration;
			PlayerUpgrade.lastUpgradeDuration = 0;
			CreateTimeProgress(TimeProgressType.UPGRADE);
			ShowTimeProgress();
			ShowHealthBar(false);
			return true;
		}
		return false;
	}

	public bool HasUpgrades()
	{
		return CoreUpgrade.maxLevel > 1;
	}

	public void SetInstantUpgrade()
	{
		this.isInstantUpgrade = true;
	}

	public void FinishUpgrade()
	{
		// An instant upgrade starts here first so the player record has a start time and cost
		// before it is finished at once.
		if (isInstantUpgrade)
			StartUpgrade();

		// Accepts paused upgrades too; returning otherwise keeps the building count from being
		// decremented twice.
		if (!IsUpgrading(true))
			return;

		SessionData["Upgraded"] = true;
		PlayerUpgrade.lastUpgradeDuration = 0;
		PlayerUpgrade.upgradeStartTime = 0;

		if (MapManager.IsLocalPlayersMap())
		{
			AddFloatText(L.S ("upgradeComplete"), Color.green);
		}

		RemoveTimeProgress ();
		ShowHealthBar(true);
		isInstantUpgrade = false;

		GameManager.AddBuildingCount(-1);
		// Reapplies the current state so its models show again now that the timer is gone.
		SetState(buildingState);
		ScenarioEvent("FinishUpgrade");

		OnUpgradeFinished();
	}

	public bool IsMinLevel()
	{
		int headquarterLevel = GameManager.GetUpgradeDependencyLevel();
		if (headquarterLevel < buildLevelVO.minLevel)
		{
			return false;
		}

		return true;
	}

	public bool CanUpgrade()
	{
		if (GetUpgradeLevel() == GetMaxLevel())
			return false;

		// The null check must come first because IsMinLevel reads buildLevelVO.minLevel.
		if (buildLevelVO == null || !IsMinLevel())
			return false;

		return OnCanUpgrade();
	}

	public bool IsUpgrading(bool evenPaused = false)
	{
		// False for buildings without a player record or before initialisation, so callers need
		// not check either.
		if (PlayerUpgrade == null || !initialised)
			return false;

		if (evenPaused && PlayerUpgrade.lastUpgradeDuration > 0)
			return true;

		return PlayerUpgrade.upgradeStartTime > 0;
	}

	public void UpdateUpgrades(int previousLevel = -1)
	{
		if (upgrades.Length == 0)
			return;

		if (previousLevel != -1)
		{
			// Levels are 1-based and upgrades is indexed from 0, so level 3 uses upgrades[2]; the
			// previous level's parts are hidden before the current level's are shown.
			int prev = previousLevel - 1;
			if (upgrades.Length >= previousLevel)
			{
				var upgradeStruct = upgrades[prev];
				foreach (var part in upgradeStruct.part)
				{
					part.SetActive(false);
				}
			}
		}

		int current = GetUpgradeLevel();
		int index = current - 1;
		if (upgrades.Length >= current)
		{
			var upgradeStruct = upgrades[index];
			foreach (var part in upgradeStruct.part)
			{
				part.SetActive(true);
			}
		}
	}

	public bool IsMaxLevel()
	{
		return GetUpgradeLevel() == GetMaxLevel();
	}

	public int UpgradeCost()
	{
		// With no upgrade running or paused, the cost is the full skipCost of the next level.
		if (PlayerUpgrade.lastUpgradeDuration == 0 && PlayerUpgrade.upgradeStartTime == 0)
		{
			if (buildLevelVO != null)
				return buildLevelVO.skipCost;
			else return 0;
		}

		int serverTime = GameManager.GetTime();
		int upgradeDuration = PlayerUpgrade.upgradeDuration;
		int upgradeStartTime = PlayerUpgrade.upgradeStartTime;

		// For a paused upgrade the start time is rebuilt from the elapsed seconds, so the scaled
		// cost reflects the progress already made.
		if (upgradeStartTime == 0)
			upgradeStartTime = serverTime - PlayerUpgrade.lastUpgradeDuration;
		
		return GameUtil.ScaleCost(PlayerUpgrade.upgradeCost, upgradeStartTime, upgradeDuration);
	}

	public void ShowUpgradeInfo()
	{
		if (buildLevelVO == null)
			ActionManager.DoRequestGetBuildingLevelData(this);
		else
			GameManager.UI.ShowUpgradeInfo(buildLevelVO, this);
	}

	public int TimeToUpgrade()
	{
		if (buildLevelVO != null)
			return buildLevelVO.upgradeTime;

		return 0;
	}

	public int UpgradeTime()
	{
		int upgradeDuration = PlayerUpgrade.upgradeDuration;
		int upgradeStartTime = PlayerUpgrade.upgradeStartTime;
		int serverTime = GameManager.GetTime();

		// Seconds left until the upgrade finishes; this goes negative once the finish time has
		// passed.
		return upgradeStartTime + upgradeDuration - serverTime;
	}

	public int GetMaxLevel()
	{
		return CoreUpgrade.maxLevel;
	}

	public int GetUpgradeLevel()
	{
		// Defaults to level 1 when there is no player record, as during placement.
		if (PlayerUpgrade == null)
			return 1;

		return PlayerUpgrade.upgradeLevel;
	}

	public void UpdateLevelData()
	{
		int upgradeLevel = GetUpgradeLevel();

		BuildingLevelVO levelVO = GameManager.GetBuildingLevel(this, upgradeLevel);
		if (levelVO != null)
		{
			PlayerUpgrade.healthMax = levelVO.health;
			PlayerUpgrade.canUpgrade = true;
			
			FromBuildingLevelVO(levelVO);
			// Health is rescaled to the new maximum, rounding up: healthMax 333 at scale 0.5 gives
			// 167.
			SetHealth(Mathf.CeilToInt(PlayerUpgrade.healthMax * PlayerUpgrade.healthScale));
		}
		
		UpdateUpgrades();
		SetNextBuildLevel();
	}

	public void FromUpgradeVO(UpgradeVO vo)
	{
		PlayerUpgrade.upgradeStartTime = 0;
		PlayerUpgrade.upgradeLevel = vo.levelData.level;
		PlayerUpgrade.healthMax = vo.levelData.health;
		PlayerUpgrade.canUpgrade = vo.canUpgrade;

		FromBuildingLevelVO(vo.levelData);
		// Passes the level below as the previous level so its parts are hidden; clearing
		// upgradeStartTime ends any running timer.
		UpdateUpgrades(PlayerUpgrade.upgradeLevel - 1);
		SetNextBuildLevel();
	}

	protected virtual void FromBuildingLevelVO(BuildingLevelVO vo)
	{
	}

	protected virtual void OnUpgradeFinished()
	{
	}

	protected virtual bool OnCanUpgrade()
	{
		if (IsUpgrading() || IsRepairing())
			return false;
		
		return PlayerUpgrade.canUpgrade;
	}

	protected override void OnInitialise()
	{
		// Balances the decrement in FinishUpgrade for upgrades that were running or paused when
		// loaded.
		if (IsUpgrading(true))
		{
			GameManager.AddBuildingCount(1);
		}

		// A single-player campaign rebuilds level data from GameManager; otherwise only the parts
		// and next-level data are refreshed.
		if (SingleplayerCampaign.IsLoaded())
		{
			UpdateLevelData();
		}
		else
		{
			UpdateUpgrades();
			SetNextBuildLevel();
		}

		if (IsLocalPlayers(false))
		{
			GameManager.AddDependencyObject(this);
			GameManager.UpdateDependencyLevel(this);

			if (GameManager.IsUpgradeDependency(this))
			{
				MapManager.SetUpgradeDependency(this);
			}
		}

		base.OnInitialise();
	}

	public override void OnStartPlaceMode()
	{
		if (PlayerUpgrade == null)
			UpdateUpgrades();

		base.OnStartPlaceMode();
	}

	public override void OnUpdate()
	{
		ResearchThink();
		UpgradableThink ();
		
		base.OnUpdate();
	}

	protected override void OnDamaged(int damage)
	{
		// Only the first damage during an active upgrade swaps the progress bar for the health
		// bar.
		if (!wasAttackedRecently && damage > 0 && IsUpgrading())
		{
			RemoveTimeProgress();
			ShowHealthBar(true);
			wasAttackedRecently = true;
		}

		base.OnDamaged(damage);
	}

	protected void ResearchThink()
	{
		if (GameManager.IsResearchDependency(this))
		{
			var researchVO = GameManager.GetResearchData();
			if (researchVO == null)
			{
				// wasResearchTimer records whether the research bar was created, so it is created
				// once when research data appears and hidden once when it is gone.
				if (wasResearchTimer)
				{
					HideTimeProgress();
					wasResearchTimer = false;
				}
			}
			else
			{
				if (!wasResearchTimer)
				{
					CreateTimeProgress(TimeProgressType.RESEARCH);
					ShowTimeProgress();
					wasResearchTimer = true;
				}

				int timeToResearch = researchVO.researchTime;
				// Remaining research time: start 1000, length 300 and now 1100 give 200.
				int researchLeft = (researchVO.startTime + timeToResearch) - GameManager.GetTime();
				SetTimeProgress(timeToResearch, researchLeft);
			}
		}
	}

	protected void UpgradableThink()
	{
		if (CoreData == null || !IsUpgrading() || isInstantUpgrade)
			return;

		if (wasAttackedRecently)
		{
			if (!GameManager.IsAlertMode())
				wasAttackedRecently = false;
			return;
		}

		int upgradeDuration = PlayerUpgrade.upgradeDuration;
		
		int upgradeStartTime = PlayerUpgrade.upgradeStartTime;

		int serverTime = GameManager.GetTime();
		int upgradeFinishedIn = (upgradeStartTime + upgradeDuration) - serverTime;

		// Recreates the bar if it is missing, for example after damage removed it.
		if (!GameManager.UI.IsTimeProgressValid(this))
		{
			CreateTimeProgress(TimeProgressType.UPGRADE);
			ShowHealthBar(false);
		}

		if (upgradeFinishedIn > 0)
		{
			SetTimeProgress(upgradeDuration, upgradeFinishedIn);
			ShowHealthBar(false);
		}
		else
		{
			// Once time is up, completion is requested from the server, then the upgrade is
			// finished locally.
			ActionManager.DoRequestUpgradeComplete(this);
			FinishUpgrade();
		}
	}
}
