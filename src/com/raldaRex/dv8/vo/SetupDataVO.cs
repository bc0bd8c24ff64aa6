/*
 * Holds the static game setup: every core object catalogue, level and cost tables, and the feature
 * switches and tuning values. These cover slots, loot, territory, clans and ad rewards. It is
 * filled through the inherited PopulateFromSFObject. ShopDataVO.GetCount reads its contributors,
 * decorations, spawnpads, explosives, factories, teleporters, traps, silos, units and terrain
 * arrays to total the owned objects of each type.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;

namespace com.raldaRex.dv8.vo
{
[System.Serializable]
public class SetupDataVO : VOBase, IVOIn
{
	public AchievementVO[] achievements;

	/// <summary>
	/// Dependency objects by key, and per-object unlock control type and id strings.
	/// </summary>
	public Dictionary<string, GridObjectVO> dependencyObjects;
	public Dictionary<string, string> objectUnlockControlType;
	public Dictionary<string, string> objectUnlockControlId;
	public Dictionary<string, int> walkthroughLoot;

	/// <summary>
	/// The resupply and battle cost tables are keyed by an integer. Unlike unitResupplyData and
	/// enterBattleCost, they are not filled in this class.
	/// </summary>
	public Dictionary<int, LevelCostVO> resupplyLookup;
	public Dictionary<int,LevelCostVO> battleCostLookup;
	
	public string googleLeaderboardTotalScore;
	/// <summary>
	/// Boost-all settings: whether boosting restores action points, the cost modifiers, a time
	/// modifier, a duration and a cooldown. The cooldown defaults to 15 when not overwritten.
	/// </summary>
	public bool boostAllRestoresActionPoints;
	public float[] boostAllCostModifiers;
	public float boostAllTimeModifier;
	public int boostAllDuration;
	public int boostAllCooldown = 15;

	public AdjustEventVO[] adjustEvents;
	public AllianceVO[] alliances;
	public BoundedCostVO[] resourceConversionRates;
	public BoundedCostVO[] timeCostRates;
	/// <summary>
	/// Shop catalogue of resource kits and currency items.
	/// </summary>
	public ResourceKitVO[] resourceKits;
	public CurrencyItemVO[] currencyItems;

	/// <summary>
	/// Core catalogues, one per object kind, looked up by id elsewhere.
	/// </summary>
	public ContributorVO[] contributors;
	public BuildingLevelVO[] buildingLevels;
	public DecorationVO[] decorations;
	public SpawnPadVO[] spawnpads;
	public ExplosiveVO[] explosives;
	public FactoryVO[] factories;
	public CampaignZoneVO[] campaignZones;
	public CampaignMapVO[] campaignMaps;
	public UnitLevelVO[] unitLevels;
	public TeleporterVO[] teleporters;
    public AvatarVO[] avatars;
	public ShieldVO[] shields;
	public TerrainVO[] terrain;
	public AbilityVO[] abilities;
	public AvatarItemVO[] avatarItems;
	public TrapVO[] traps;
	public UnitVO[] units;
	public SiloVO[] silos;

	public LevelCostVO[] unitResupplyData;
	public LevelCostVO[] enterBattleCost;
    public BattleArenaTypeVO[] battleArenaTypes;
    public BattleArenaVO[] battleArenas;
	public TaskVO[] tasks;
	public EffectVO[] effects;
	public LevelCostVO[] repairAllCosts;
	public RepairAllVO repairAll;
        
	public LevelVO[] levels;
    public GiftVO[] gifts;

	/// <summary>
	/// Timing and price values for crates, mercenaries, encounters and extending single-player
	/// battles.
	/// </summary>
	public int crateExpiryTime;
	public int mercenaryCost;
	public int encounterInterval;
	public int encounterDisplayTime;
	public int singlePlayerExtendCost;
	public int singlePlayerExtendTime;

	public string androidStoreURL;
	public string iosStoreURL;
	public string mercenaryCoreId;
	public string contributorAmmoResource;
	/// <summary>
	/// Each type and id pair names the object that gates research, upgrades, population and, below,
	/// defense.
	/// </summary>
	public string researchDependencyType;
	public string researchDependencyId;
	public string upgradeDependencyType;
	public string upgradeDependencyId;
	public string populationControlType;
	public string populationControlId;

	/// <summary>
	/// Feature switches for secondary resources, population caps, action points, single-player unit
	/// death and global ammo.
	/// </summary>
	public bool useSecondaryResources;
	public bool usePopulationCaps;
	public bool useActionPointsToMove;
	public bool unitsDieInSinglePlayer;
	public bool useActionPoints;
	public bool useActionPointsToAttack;
	public bool unitsUseGlobalAmmoResource;
	public bool contributorsUseGlobalAmmoResource;

	/// <summary>
	/// Direct-buy multipliers per resource, and avatar respawn and loot settings.
	/// </summary>
	public float deadAvatarCollectMulti;
	public float movementSpeedModifier;
	public float coinsBuyDirectMultiplier;
	public float avatarRespawnHealthProportion;
	public float insectsBuyDirectMultiplier;
	public float vegBuyDirectMultiplier;
	public float meatBuyDirectMultiplier;
	public float woodBuyDirectMultiplier;
	public bool useUniversalTimeCost;
	public int walkthroughProgressLimit;
	public int avatarRespawnCost;

	public int attackCooldownWindow;
	public int attackCooldownPeriod;
	public int offlineBattleTime;

	public int identityChangeCost;
	public int allianceChangeCost;
	public int nameChangeCost;
	public int avatarChangeCost;
	public int colourChangeCost;

	/// <summary>
	/// The starting and maximum counts of unit and build slots, each paired with a per-level cost
	/// table.
	/// </summary>
	public int numUnitSlots;
	public LevelCostVO[] unitSlotCost;
	public int maxUnitSlots;
	public int numBuildSlots;
	public LevelCostVO[] buildSlotCost;
	public int maxBuildSlots;

	public int lastUpdate;

	public float avatarLootPercentage;
	public float siloLootPercentage;
	public float factoryLootPercentage;

	/// <summary>
	/// When useStaticHqLoot is set, staticHqLoot gives fixed loot amounts per key.
	/// </summary>
	public bool useStaticHqLoot;
	public Dictionary<string, int> staticHqLoot;

	public string defenseDependencyType;
	public string defenseDependencyId;
	/// <summary>
	/// Population caps for defenses. The defense dependency above decides which entry applies.
	/// </summary>
	public int[] defensePopulationCaps;

	public int avatarKillStarType;
	public int hqKillStarType;
	public int damageKillStarType;

	/// <summary>
	/// Area of effect stays false unless the setup data sets it.
	/// </summary>
	public bool useAreaOfEffect = false;

	/// <summary>
	/// Territory control settings: the enable flag, required level, shield and battle times, score
	/// update interval and point total.
	/// </summary>
	public bool territoryControlEnabled;
	public int territoryControlLevel;
	public int territoryShieldTime;
	public int territoryBattleTime;
	public float territoryScoreUpdateTime;
	public int territoryPointTotal;

    /// <summary>
    /// Clan rules: the enable flag, join and create levels, creation cost and cooldown, maximum
    /// size, and name and description length bounds.
    /// </summary>
    public bool clanFeatureEnabled;
    public int clanJoinLevel;
    public int clanCreateLevel;
    public string clanCreateCostResource;
    public int clanCreateCost;
    public int clanCreateCooldown;
    public int clanMaxSize;
    public int clanNameMinLength;
    public int clanNameMaxLength;
    public int clanDescriptionMinLength;
    public int clanDescriptionMaxLength;

    /// <summary>
    /// Ad reward timing, award type and amount, and a reward table.
    /// </summary>
    public int adRewardPeriod;
    public int adRewardPeriodCount;
    public string adAwardType;
    public int adAwardAmount;
    public int[] adRewards;

    public bool useSupersonicAds;
    public bool useSupersonicAdReward;



	public SetupDataVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
