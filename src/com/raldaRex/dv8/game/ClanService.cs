using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game {

/// <summary>
/// Keeps track of the player's clan, its members and join requests, and holds a short-lived cache
/// of clan data received from the server.
/// </summary>
public class ClanService : BaseService {

  /// <summary>
  /// The events are raised without a null check, so raising one that has no subscriber throws
  /// NullReferenceException. A listener must be attached before the server data arrives.
  /// </summary>
  public event ClanListDelegate OnJoinableListRecieved;
  public event ClanLeaderboardDelegate OnLeaderboardDataRecieved;
  public event ClanMemberDelegate OnMembersUpdated;
  public event ClanDataDelegate OnInfoReceived;
  public event ClanDataDelegate OnDetailsUpdated;
  public event ClanDataDelegate OnJoined;
  public event ReturnVoid OnLeft;
  public event ReturnVoid OnLeaderChanged;
  public delegate void ClanDataDelegate(ClanVO data);
  public delegate void ClanListDelegate(ClanVO[] list);
  public delegate void ClanLeaderboardDelegate(ClanVO[] list, int rank);
  public delegate void ClanMemberDelegate(ICollection<PlayerAttackInfoVO> members);

  // minimum clan dependency level before users can create or join clans.
  private int _minLevel;
  /// <summary>
  /// The join level and the create level are checked on their own; _minLevel, the lower of the two,
  /// only controls whether the feature is unlocked at all.
  /// </summary>
  private int _minJoinLevel;
  private int _minCreateLevel;

  // last leaderboard query, so can auto update continually
  private string _lastLeaderboardType;
  /// <summary>
  /// Kept so UpdateLeaderboardData can repeat the last query. Before GetLeaderboardData has been
  /// called, these are null and 0.
  /// </summary>
  private int    _lastLeaderboardCount;

  // current clan instance
  private ClanVO _current;
  /// <summary>
  /// Keyed by playerId. A player already in the dictionary is never counted twice in numMembers.
  /// </summary>
  private Dictionary<string, PlayerAttackInfoVO> _members;
  /// <summary>
  /// Keyed by join request id.
  /// </summary>
  private Dictionary<string, ClanJoinRequestVO> _requests;

  // get clan information cache
  private const int CACHE_TIME = 30;
  /// <summary>
  /// Times are in the same units as GameManager.GetTime. An entry is stale once 30 units have
  /// passed since it was received.
  /// </summary>
  private const int CACHE_CLEAR_INTERVAL = 30;
  private Dictionary<string, ClanVO> _clanCache;
  /// <summary>
  /// A value of 0 means no data has been cached yet. The first cache write records the time and
  /// does no sweep.
  /// </summary>
  private int _lastCacheClearTime;

  /// Default constructor
  public ClanService() {}

  /// Returns true if enabled
  public override bool IsActive() {
    // Both the local service setting and the server setup flag must be on.
    if (!GameSettings.Services.clanService) { return false; }
    if (!GameManager.SetupData.clanFeatureEnabled) { return false; }
    return true;
  }

  /// Is true if the service is active and the player has reached the minimum clan level
  public bool IsAvailable() {
    if (IsActive()) {
      // The lower of the join and create levels decides availability, so a player may see the
      // feature but still fail CanCreate.
      return GameManager.GetUpgradeDependencyLevel() >= _minLevel;
    }
    return false;
  }

  /// Initialise service
  public void Initialise() {
    _minJoinLevel = GameManager.SetupData.clanJoinLevel;
    _minCreateLevel = GameManager.SetupData.clanCreateLevel;
    // For example, join level 3 and create level 5 unlock the feature at level 3.
    _minLevel = Mathf.Min(_minJoinLevel, _minCreateLevel);
    _members = new Dictionary<string, PlayerAttackInfoVO>();
    _requests = new Dictionary<string, ClanJoinRequestVO>();
    _clanCache = new Dictionary<string, ClanVO>();
  }

  /// Is true if the user is currently waiting fora  clan join response
  public bool HasPendingRequest() { return GameManager.PlayerData.clanRequestId != null; }

  /// Returns whether the pending request is for the given request id
  public bool IsPendingRequest(string requestId) { return GameManager.PlayerData.clanRequestId == requestId; }

  /// Is true if the user has already joined a clan
  public bool HasClan() {
    // An id of "0" is treated the same as no clan.
    if (!string.IsNullOrEmpty(GameManager.PlayerData.clanId) && GameManager.PlayerData.clanId != "0") {
      return true;
    }
    // Falls back to the loaded clan in case PlayerData has not yet been given the id.
    if (_current != null) { return true; }
    return false;
  }

  /// Returns whether the given clanId is the current clan the user is in
  public bool IsCurrentClan(string clanId) {
    if (!HasClan()) { return false; }
    // When no clan data is loaded yet, the id stored in PlayerData is used.
    if (_current == null) { return GameManager.PlayerData.clanId == clanId; }
    return _current.id == clanId;
  }

  /// Returns the current clan this user has joined
  public ClanVO Current {
    get { return _current; }
  }

  /// Retrieve leader instance
  public PlayerAttackInfoVO GetLeaderInfo() {
    // Returns null until the leader appears in the member list.
    if (_current != null && _members.ContainsKey(_current.playerId)) {
      return _members[_current.playerId];
    }
    return null;
  }

  /// Retrieves a clan instance from it's id
  public ClanVO GetClanInfo(string clanId) {
    if (HaveCachedVO(clanId)) {
      return _clanCache[clanId];
    }
    // On a cache miss this returns null and sends a request instead. The result arrives later
    // through ProcessClanData and OnInfoReceived.
    ActionManager.DoRequestGetClanInfo(clanId);
    return null;
  }

  /// Is true if can re-use a clan instance without re-fetching from the server
  private bool HaveCachedVO(string clanId) {
    if (_clanCache.ContainsKey(clanId)) {
      var vo = _clanCache[clanId];
      // An entry that has expired but is still stored counts as a miss.
      return !IsCacheExpired(vo, GameManager.GetTime());
    }
    return false;
  }

  /// Is true if enough time has passed that the clan instance needs to be updated
  private bool IsCacheExpired(ClanVO vo, int time) {
    // For example, data received at 100 expires at time 130, and 130 itself already counts as
    // expired.
    return vo.timeReceived + CACHE_TIME <= time;
  }

  /// Stores a given clan vo in the cache
  private void CacheClanData(ClanVO vo) {
    int time = GameManager.GetTime();
    // Only the first write takes this branch, so it records the time without sweeping.
    if (_lastCacheClearTime == 0) {
      _lastCacheClearTime = time;
    }
    else if (time - _lastCacheClearTime > CACHE_CLEAR_INTERVAL) {
      // The sweep runs at most once per interval and only when something is written, so stale
      // entries can stay until the next write.
      ValidateCache(time);
    }

    // A fresh timestamp is set on every write, so writing the same clan again extends its life.
    vo.timeReceived = time;
    _clanCache[vo.id] = vo;
  }

  /// Removes expired clan instances to keep the dictionary compressed
  private void ValidateCache(int now) {
    // Keys are collected first because removing entries while enumerating the dictionary would
    // throw.
    var removeList = new List<string>();
    foreach (var vo in _clanCache.Values) {
      if (IsCacheExpired(vo, now)) {
        removeList.Add(vo.id);
      }
    }

    for (int i = 0; i < removeList.Count; i++) {
      _clanCache.Remove(removeList[i]);
    }

    // Reset after each sweep, so the next one waits another full interval.
    _lastCacheClearTime = now;
  }

  /// Is true if the user can create a new clan
  public bool CanCreate() {
    if (!IsAvailable()) { return false; }
    if (HasPendingRequest()) { return false; }
    // Needed in addition to IsAvailable, because availability only uses the lower of the two
    // levels.
    if (GameManager.GetUpgradeDependencyLevel() < _minCreateLevel) { return false; }
    if (IsWithinCreationCooldown()) { return false; }
    if (HasClan()) { return false; }
    return true;
  }

  /// Is true if the cooldown since the last creation has not yet passed
  public bool IsWithinCreationCooldown() { return GameManager.PlayerData.clanCreateTime + GameManager.SetupData.clanCreateCooldown > GameManager.GetTime(); }

  /// Is true if the user has enough of the creation resource to create in the clan
  public bool HasCreationResource() { return ResourceManager.GetResource(GameManager.SetupData.clanCreateCostResource) >= GameManager.SetupData.clanCreateCost; }

  /// User requesting to create a new clan with given details
  public void Create(ClanVO details) {
    ActionManager.DoRequestCreateClan(details);
  }

  /// Called when a new Clan is retrieved from the server after joining
  public void Join(string clanId) {
    // Clears the pending request before setting the clan, so HasPendingRequest is false once the
    // join completes.
    GameManager.PlayerData.clanRequestId = null;
    GameManager.PlayerData.clanId = clanId;

    // The local player is only added, and OnJoined only raised, when the clan data is cached.
    // Otherwise _current stays null until ProcessClanData arrives.
    if (HaveCachedVO(clanId)) {
      _current = _clanCache[clanId];
      var details = new PlayerAttackInfoVO();
      details.playerId = PlayerManager.GetLocalPlayerId();
      details.level = GameManager.PlayerData.level;
      details.totalScorePoints = ResourceManager.GetInfamy();
      details.name = GameManager.PlayerData.avatarName;
      // AddMember increments numMembers. The cached vo is the same object as _current, so the
      // cached count changes too.
      AddMember(details);
      OnJoined(_current);
    }

    // if dialog is open, requery to destroy and rebuild with new state
    if (GameManager.UI.IsClanDialogShowing()) {
      // The dialog is closed before it is reopened so that it is rebuilt with the joined state.
      // The vo may be null on a cache miss.
      GameManager.UI.CloseClanDialog();
      var vo = GetClanInfo(clanId);
      GameManager.UI.OpenClanInfoDialog(vo);
    }
  }

  /// User leaving the clan
  public void Leave() {
    // Members and requests are cleared here, so none of them carry over to the next clan.
    _members.Clear();
    _requests.Clear();
    _current = null;
    GameManager.PlayerData.clanId = null;
    OnLeft();
  }

  /// Called when some query is happening and theres an update to a player's new status within the clan
  public void SetClanLeader(string clanId, string playerId) {
    // Only changes the current clan when the id matches; the cache is updated regardless.
    if (_current != null && _current.id == clanId) {
      ChangeLeader(playerId);
    }

    // update cache
    if (_clanCache != null) {
      foreach (var vo in _clanCache.Values) {
        // Clan ids are cache keys and so unique, which is why the loop can stop at the first
        // match.
        if (vo.id == clanId) {
          vo.playerId = playerId;
          break;
        }
      }
    }
  }

  /// Called when the new leader of the clan is known
  public void ChangeLeader(string playerId) {
    if (_current == null) { return; }
    _current.playerId = playerId;
    OnLeaderChanged();
  }

  /// Called when a member gets removed from the clan
  public void RemoveMember(string playerId) {
    if (_current == null) { return; }
    if (_members.ContainsKey(playerId)) {
      // The count and the dictionary change together, so numMembers matches the additions and
      // removals made here.
      _current.numMembers--;
      _members.Remove(playerId);
      OnMembersUpdated(_members.Values);
    }
  }

  /// Updates the details for the clan, dispatches event if listening for changes
  public void UpdateDetails(ActionVO data) {
    if (_current == null) { return; }

    // Only fields that are present in the action data are overwritten; missing keys leave the
    // values as they were.
    if (data.HasValue("name")) { _current.name = data.GetString("name"); }
    if (data.HasValue("description")) { _current.description = data.GetString("description"); }
    if (data.HasValue("regionId")) { _current.regionId = data.GetString("regionId"); }
    if (data.HasValue("icon")) { _current.icon = data.GetInt("icon"); }
    if (data.HasValue("maxMembers")) { _current.maxMembers = data.GetInt("maxMembers"); }
    if (data.HasValue("canJoin")) { _current.canJoin = data.GetBool("canJoin"); }
    if (data.HasValue("requestJoin")) { _current.requestJoin = data.GetBool("requestJoin"); }
      
    OnDetailsUpdated(_current);
  }  
  
  /// Removes the given join request, either the user's own or one made to the current clan
  public void CancelRequest(string requestId) {
    // If the player has their own pending request, only that one can be cleared here. Requests
    // made to the player's clan are only removed when the player has no pending request.
    if (HasPendingRequest()) {
      if (GameManager.PlayerData.clanRequestId == requestId) {
        GameManager.PlayerData.clanRequestId = null;
      }
    } else {
      if (_current != null && _requests.ContainsKey(requestId)) {
        _requests.Remove(requestId);
      }
    }
  }

  /// Adds a new member to the user's clan
  public void AddMember(PlayerAttackInfoVO memberDetails) {
    // Ignored when no clan is loaded or the player is already a member, so numMembers is not
    // double-counted.
    if (_current != null && !_members.ContainsKey(memberDetails.playerId)) {
      _members[memberDetails.playerId] = memberDetails;
      _current.numMembers++;
      OnMembersUpdated(_members.Values);
    }
  }

  /// Recieves clan data from the server
  public void ProcessClanData(ClanVO vo) {
    // Owning the clan, as its leader, means the player is in it, so the id is recorded and any
    // pending request is cleared.
    if (_current == null && PlayerManager.IsLocalPlayer(vo.playerId)) {
      GameManager.PlayerData.clanId = vo.id;
      GameManager.PlayerData.clanRequestId = null;
    }
    // Runs after the owner check above, so a clan the player has just created is treated as
    // current.
    if (IsCurrentClan(vo.id)) {
      _current = vo;
      if (vo.members != null) {
        foreach (var details in vo.members) {
          // Entries are merged rather than replaced, so members missing from this data are kept.
          _members[details.playerId] = details;
        }
      }
      if (vo.requests != null) {
        foreach (var details in vo.requests) {
          _requests[details.id] = details;
        }
      }
    }

    // only cache real clans, not create responses
    if (vo.members != null) {
      // Responses without members are not cached and raise no OnInfoReceived.
      CacheClanData(vo);
      OnInfoReceived(vo);
    }
  }

  /// Receives a list of clans from the server
  public void ProcessClanList(ClanListVO vo) {
    // Other dataType values are ignored.
    if (vo.dataType == "join") {
      OnJoinableListRecieved(vo.list);
    } else if (vo.dataType == "leaderboard") {
      OnLeaderboardDataRecieved(vo.list, vo.currentRank);
    }
  }

  /// Recieves an update from the server that a join request has been created
  public void ProcessClanJoinRequest(ClanJoinRequestVO vo) {
    GameManager.PlayerData.clanRequestId = vo.id;
    GameManager.UI.OpenClanRequestDialog();
  }

  /// User has clicked the clan button on the main screen
  public void OpenClanDialog() {
    if (!IsActive()) { return; }

    if (!IsAvailable()) {
      string text = L.S("uiClanFeatureLocked");
      // The %b placeholder is replaced with the dependency building's name and %l with the unlock
      // level.
      text = text.Replace("%b", GameManager.GetDependencyObject("clans").GetName());
      text = text.Replace("%l", _minLevel.ToString());
      GameManager.UI.ShowGenericPopup("@uiClanFeatureLockedTitle", text, "CLAN_LEVEL_WARNING");
      return;
    }
    
    if (HasClan()) {
      if (_current == null) {
        // This may stay null on a cache miss, and the dialog is opened with null.
        _current = GetClanInfo(GameManager.PlayerData.clanId);
      }
      GameManager.UI.OpenClanInfoDialog(_current);
    } else {
      GameManager.UI.OpenClanDialog();
    }
  }

  /// Sets the type of leaderboard information to query for
  public void GetLeaderboardData(string type, int count) {
    _lastLeaderboardType = type;
    _lastLeaderboardCount = count;

    // also refresh my clan info
    if (HasClan() && _current == null) {
      // The result is not used; this only sends the request or does nothing if the data is cached.
      GetClanInfo(GameManager.PlayerData.clanId);
    }

    ActionManager.DoRequestGetClanLeaderboard(type, count);
  }

  /// Updates the current list of leaderboard data
  public void UpdateLeaderboardData() {
    ActionManager.DoRequestGetClanLeaderboard(_lastLeaderboardType, _lastLeaderboardCount);
  }
}

} // namespace
