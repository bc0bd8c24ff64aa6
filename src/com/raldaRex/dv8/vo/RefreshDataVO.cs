/*
 * Bundles one refresh of player state: notifications, unlocks, attack and alliance lists, avatar
 * items, unit levels, promotions, player, map and stats data, tasks, login bonus, news, gifts,
 * messages and server timing and version numbers. All of it is filled through the inherited
 * PopulateFromSFObject.
 */
using System.Collections.Generic;

using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
public class RefreshDataVO : VOBase, IVOIn
{
	public PlayerVisitNotificationVO[] visitNotifications;
	
	/// <summary>
	/// Unit unlocks come as typed records. The other unlock kinds come as plain string arrays.
	/// </summary>
	public List<UnlockPlayerUnitVO> unlockPlayerUnits; 
    /// <summary>
    /// These unlock arrays start empty rather than null, so reading one before population does not
    /// hit a null array.
    /// </summary>
    public string[] unlockPlayerContributors = new string[]{};
    public string[] unlockPlayerDecorations = new string[]{};
    public string[] unlockPlayerFactories = new string[]{};
    public string[] unlockPlayerCollectables = new string[]{};
    public PlayerAttackInfoVO[] moderatorPlayers;
    public PlayerAttackInfoVO[] allianceMembers;
    public PlayerAttackInfoVO[] attackTargets;
    public PlayerAttackInfoVO[] randomTargets;
    public PlayerAttackInfoVO[] battlegrounds;

	public PlayerAvatarItemVO[] avatarItems;
	public PlayerAttackInfoVO[] mostWanted;
	public PlayerAttackInfoVO[] enemies;
	public string[] googleAchievementIds;
	public List<PlayerUnitLevelVO> unitLevels;
	public SocialIdVO[] giftedFriends;
	public PlayerPromoVO[] promotions;

	public PlayerDataVO playerData;
	public PlayerMapDataVO mapData;
	public PlayerStatsVO playerStats;
	public PlayerAbilityVO[] abilities;
	public TaskDataVO[] tasks;
	public DailyLoginBonusVO loginBonus;
	public NewsStoryVO[] newsStories;
	public PlayerGiftVO[] gifts;
	public MessagesVO messages;

	public string[] campaignIds;

	public int encountersRemaining;
	public int encounterPeriodStart;

	/// <summary>
	/// Server time, the current version and the minimum version arrive together with the player
	/// data.
	/// </summary>
	public int serverTime;
	public int currentVersion;
	public int minVersion;

	public string defaultAvatarId;
	public string avatarCoreId;
	public string avatarName;
	public string guid;

	public RefreshDataVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
