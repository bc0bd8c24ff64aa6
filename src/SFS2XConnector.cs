/*
 * Wraps one SmartFox client for the game: Initialize builds the client, registers the handlers
 * below and asks the broker to log in, and a successful connection leads to Login into the zone
 * set by SetGameZone. Incoming extension responses go from OnExtensionResponse to ProcessResponse,
 * which may be delayed by simulated latency; there the join, leave and time commands are handled
 * and other VOs are raised through PacketReceivedEvent. Outgoing requests pass through
 * SendRequest, which queues them while the client is reconnecting and sends them on resume; single
 * actions collect in masterBatcher until Update sends them together. Update also pumps
 * sfs.ProcessEvents, and with ThreadSafeMode on, that is where every SmartFox handler here runs. A
 * time-sync watchdog counts missed "timedata" replies and shows a disconnect popup after five
 * misses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.net.request;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

/// <summary>
/// Holds at most one SmartFox instance; sfs is null before Initialize and after Disconnect, which
/// is why most senders check it.
/// </summary>
public class SFS2XConnector : CachedMB
{
	/// <summary>
	/// VOType is the VO's short class name as computed in ProcessResponse, e.g. "SetupDataVO".
	/// </summary>
	public delegate void PacketInEventHandler(string VOType, IVOIn VO);
	public event PacketInEventHandler PacketReceivedEvent;

	// connection
	private SmartFox sfs;

	/// <summary>
	/// Set by the first zone join; together with isFirstRoomJoin it separates a first load from a
	/// rejoin after reconnecting. ResetConnection restores both.
	/// </summary>
	private bool connectedOnce = false;
	private bool isFirstRoomJoin = true;
	/// <summary>
	/// True from a connection retry until resume, loss or socket error; while it is true
	/// SendRequest queues requests instead of sending them.
	/// </summary>
	private bool isReconnecting = false;

	private string userName = string.Empty;
	private string zoneName = string.Empty;
	private string serverIP = string.Empty;
	/// <summary>
	/// -1 means no port stored yet; Connect keeps the stored value when given a negative port.
	/// </summary>
	private int serverPort = -1;

	// request buffer
	private Queue<ExtensionRequest> requestBuffer;

	// action batcher
	private List<ActionVO> masterBatcher;

	private SetupDataVO localSetupData;

	#region EVENT HANDLERS
	// config
	private void OnConfigLoad(BaseEvent e)
	{
		// Uses the host and port from the loaded config rather than the serverIP and serverPort
		// fields.
		sfs.Connect(sfs.Config.Host, sfs.Config.Port);
	}

	// config load failed
	private void OnConfigLoadFailed(BaseEvent e)
	{
		GameManager.UI.ConsoleLog(ConsoleLogType.ERROR, "Failed to load SmartFox configuration file!");
	}
	#endregion

	/// <summary>
	/// False unless a client exists, is connected, and host equals the IP last stored by Connect.
	/// </summary>
	public bool IsConnectedTo(string host)
	{
		return (serverIP == host && sfs != null && sfs.IsConnected);
	}

	/// <summary>
	/// Empty or negative arguments reuse the stored values, e.g. Connect(serverPort: 9933) keeps
	/// the last IP and changes only the port. sfs must already exist, so Initialize has to run
	/// first.
	/// </summary>
	public void Connect(string serverIP = "", int serverPort = -1)
	{
		if (ScenarioManager.OnReconnectClearMap())
			MapManager.ClearMapItems();

		GameManager.UI.ShowLoadingScreen(true);
		GameManager.UI.SetLoadingText("@gameLoading", 12.5f);

		if (!string.IsNullOrEmpty(serverIP))
			this.serverIP = serverIP;
		if (serverPort >= 0)
			this.serverPort = serverPort;
		sfs.Connect(this.serverIP, this.serverPort);
	}

	public void KillConnection()
	{
		sfs.KillConnection();
	}

	/// <summary>
	/// Stops local scenario logic, clears selection and UI helpers, and logs the reason through the
	/// broker before closing the client; a null reason is replaced with fallback text.
	/// </summary>
	public void Disconnect(string reason)
	{
		if (SingleplayerCampaign.IsLoaded())
		{
			ScenarioManager.SetLogicPaused(true);
			ScenarioManager.ClearLogic();
		}

		SelectionManager.LiterallyDropAllOfTheObjects();

		GameManager.UI.RemoveAdvisor();
		GameManager.UI.RemoveAllPointers();

		string logString = "DISCONNECT :: " + (reason != null ? reason : "Something didn't give a reason");
		broker.LogToServer(logString, "log");

		Disconnect();
	}

	/// <summary>
	/// Stops the watchdog first so it cannot raise a popup for a closed client. Removing the
	/// listeners keeps the discarded client's events away from these handlers, and after sfs is
	/// nulled SendRequest drops requests until Initialize runs again.
	/// </summary>
	private void Disconnect()
	{
		if (sfs == null)
			return;

		ClearTimeSyncWaiter();

		sfs.Disconnect();
		sfs.RemoveAllEventListeners();
		sfs = null;
	}

	/// <summary>
	/// Clears the stored room ids and both join flags, so the next zone join asks for the player id
	/// again instead of refresh data.
	/// </summary>
	public void ResetConnection()
	{
		Debug.LogError("RESET CONNECTION");

		ActionManager.roomMapId = string.Empty;
		ActionManager.roomPlayerId = string.Empty;

		isFirstRoomJoin = true;
		connectedOnce = false;
	}

	#region CONNECTION CALLBACKS, MESSAGES TO UI
	// connection success?
	private void OnConnection(BaseEvent e)
	{
		if ((bool)e.Params["success"])
		{
			Login();
		}
		else
		{
			GameManager.UI.PopupDisconnect("Sfs2x :: Failed to connect");
		}
	}

	// connection lost
	private void OnConnectionLost(BaseEvent e)
	{
		// Buffered requests are discarded, not resent, and the watchdog is stopped so the lost
		// connection does not also count as missed time syncs.
		object reason = e.Params["reason"];

		GameManager.UI.ShowReconnectDialog(false);
		GameManager.UI.PopupDisconnect("Sfs2x :: Connection lost :: " + reason);

		isReconnecting = false;
		ClearRequestBuffer();

		ClearTimeSyncWaiter();
	}

	// socket error
	private void OnSocketError(BaseEvent e)
	{
		object reason = e.Params["errorMessage"];

		GameManager.UI.ShowReconnectDialog(false);
		GameManager.UI.PopupDisconnect("Sfs2x :: Socket error :: " + reason);

		isReconnecting = false;
		ClearRequestBuffer();

		ClearTimeSyncWaiter();
	}

	// connection retry
	private void OnConnectionRetry(BaseEvent e)
	{
		// Requests made from here until resume are queued. The watchdog is cleared so the retry
		// period does not count as missed time syncs.
		GameManager.UI.ShowReconnectDialog(true);
		isReconnecting = true;

		ClearTimeSyncWaiter();
	}

	// connection resume
	private void OnConnectionResume(BaseEvent e)
	{
		// Sends the requests queued during the retry, in the order they were made.
		GameManager.UI.ShowReconnectDialog(false);

		isReconnecting = false;
		FlushRequestBuffer();
	}
	#endregion

	private void OnApplicationQuit()
	{
		Disconnect();
	}

	/// <summary>
	/// Uses the user id as the login name and the access token as the password, in the zone from
	/// SetGameZone. This goes through Send directly, so the reconnect queue does not apply.
	/// userName is kept for the player-id and setup-data requests.
	/// </summary>
	private void Login()
	{
		GameManager.UI.SetLoadingText("@gameLoading", 10f);

		userName = GameManager.UserId;
		Send(new LoginRequest(userName, GameManager.AccessToken, zoneName));
	}

	#region LOGIN CALLBACKS
	// login success?
	private void OnLoginSuccess(BaseEvent e) {}

	// login fail
	private void OnLoginError(BaseEvent e)
	{
		GameUtil.Error("Login Error " + e.Params["errorCode"] + ": " + e.Params["errorMessage"]);
	}
	#endregion

	/// <summary>
	/// Triggered by the "zone.join" extension response, not by the SmartFox LOGIN event. Enabling
	/// the lag monitor is what produces the PING_PONG events handled by OnPingPong. A rejoin after
	/// the first room join requests refresh data for the local player instead of the player id.
	/// </summary>
	private void OnZoneJoined()
	{
		GameManager.UI.SetLoadingText("@gameLoading", 15f);

		sfs.EnableLagMonitor(true);

		if (connectedOnce && !isFirstRoomJoin)
		{
			DoRequestGetRefreshData(PlayerManager.GetLocalPlayerId());
			return;
		}

		DoRequestGetPlayerId();
		connectedOnce = true;
	}

	public void SetGameZone(string zoneName)
	{
		this.zoneName = zoneName;
	}

	/// <summary>
	/// After the first connection, unless forceJoin is set, this asks the broker for server info
	/// instead of joining; ContinueJoinRoomRequest later forces the join with the stored room ids.
	/// _wantToJoinRoom lets OnRoomJoined ignore join responses this method did not request.
	/// </summary>
	public void DoRequestJoinRoom(string playerId, string playerMapId, bool forceJoin = false)
	{
		if (connectedOnce && !forceJoin)
		{
			broker.SendGetServerInfoRequest(serverIP, playerId);
			return;
		}

		SimpleProfile.Push("SF.DoRequestJoinRoom");
		SendRequest(new RequestJoinRoom(playerId, playerMapId).GetRequest());

		_wantToJoinRoom = true;
	}
	private bool _wantToJoinRoom = false;

	// CALLBACKS
	public void ContinueJoinRoomRequest()
	{
		DoRequestJoinRoom(ActionManager.roomPlayerId, ActionManager.roomMapId, true);
	}

	#region JOIN ROOM CALLBACKS
	private void OnJoinRoomError(BaseEvent e) { }
	#endregion

	#region JOIN ROOM CALLBACKS
	private void OnJoinRoomSuccess(BaseEvent e) { }
	#endregion

	#region ROOM JOINED CALLBACKS
	/// <summary>
	/// Acts only on joins requested by DoRequestJoinRoom, and closes the profile section pushed
	/// there. On later joins, the map is reloaded if the scenario manager asks for it, with reason
	/// 1 for a visit-only map and 0 otherwise.
	/// </summary>
	private void OnRoomJoined()
	{
		if (!_wantToJoinRoom)
		{
			return;
		}
		SimpleProfile.Pop();

		GameManager.UI.SetLoadingText("@gameLoading", 30f);

		if (!isFirstRoomJoin)
		{
			if (ScenarioManager.OnReconnectLoadMap())
			{
				int reason = MapManager.IsVisitOnly() ? 1 : 0;
				// need to reload current map
				DoRequestGetMapData(PlayerManager.GetLocalPlayerId(), EventManager.GetString(this, "RoomId", ActionManager.roomMapId), reason);
			}
		}
		else
		{
			// we want server to recall any units on our map
			ActionManager.DoRequestRecallAllUnits();

			// don't need to do this again
			isFirstRoomJoin = false;
		}

		_wantToJoinRoom = false;
	}
	#endregion

	#region LEAVE ROOM REQUEST/RESPONSE
	/// <summary>
	/// Only one leave can be pending at a time. A second call while leaving is ignored and its
	/// callback is dropped; the stored callback runs once when the "base.leave" response arrives.
	/// </summary>
	public void DoRequestLeaveRoom(ReturnVoid callback = null)
	{
		if (_isLeavingRoom)
		{
			DBG.Warning("SFS2XConnector::DoRequestLeaveRoom", "Already leaving a room, should wait until request is completed!");
			return;
		}

		_leaveRoomCallback = callback;
		_isLeavingRoom = true;

		SendRequest(new RequestLeaveRoom().GetRequest());
	}
	private ReturnVoid _leaveRoomCallback = null;
	private bool _isLeavingRoom = false;

	private void OnRoomLeft()
	{
		if (_leaveRoomCallback != null)
		{
			_leaveRoomCallback();
			_leaveRoomCallback = null;
		}
		_isLeavingRoom = false;
	}
	#endregion

	/// <summary>
	/// Compares against the user's integer "playerId" variable turned into a string, so a variable
	/// of 42 matches "42" but not "042". Users without the variable are skipped.
	/// </summary>
	public bool IsPlayerInRoom(string playerId)
	{
		if (sfs == null || sfs.LastJoinedRoom == null)
			return false;

		var users = sfs.LastJoinedRoom.UserList;
		UserVariable userVar;
		foreach (User user in users)
		{
			userVar = user.GetVariable("playerId");
			if (userVar == null)
				continue;

			if (playerId == userVar.GetIntValue().ToString())
				return true;
		}
		return false;
	}

	/// <summary>
	/// The local player is skipped, so only other players' online state changes.
	/// </summary>
	private void OnUserEnteredRoom(BaseEvent e)
	{
		User user = e.Params["user"] as User;
		UserVariable userVar = user.GetVariable("playerId");
		if (userVar != null)
		{
			string playerId = userVar.GetIntValue().ToString();
			if (playerId != GameManager.PlayerData.id)
				GameManager.UI.UpdatePlayerOnline(playerId, true);
		}
	}

	private void OnUserExitedRoom(BaseEvent e)
	{
		User user = e.Params["user"] as User;
		UserVariable userVar = user.GetVariable("playerId");
		if (userVar != null)
		{
			string playerId = userVar.GetIntValue().ToString();
			if (playerId != GameManager.PlayerData.id)
				GameManager.UI.UpdatePlayerOnline(playerId, false);
		}
	}

	/// <summary>
	/// When latency simulation is active, the send is deferred by GetLatency seconds on a one-shot
	/// timer; otherwise it is sent at once.
	/// </summary>
	private void Send(IRequest request)
	{
		float delay = GetLatency();
		if (delay > 0)
		{
			new Timer(delay, 1, delegate { sfs.Send(request); }, TimerType.TIMESCALE_INDEPENDENT);
		}
		else
			sfs.Send(request);
	}

	/// <summary>
	/// With a local server loaded: ignoreLocalServer false means the action is handled only
	/// locally; true with stillHandle means it is handled locally and also batched; true without
	/// stillHandle means it is only batched. Without a local server the action is always batched,
	/// and Update sends it later.
	/// </summary>
	public void SendActionRequest(ActionVO actionVO, bool ignoreLocalServer = false, bool stillHandle = false)
	{
		ActionManager.SetSendingAction(actionVO.action, actionVO.logData);
		EventManager.OnSendActionVO(actionVO);

		ActionRequestVO requestVO = new ActionRequestVO();
		requestVO.AddAction(actionVO);

		ResetNextKickTime();

		// with a local server, handle the action locally
		if (LocalServer.IsLoaded())
		{
			if (!ignoreLocalServer || stillHandle)
				LocalServer.HandleAction(requestVO);

			if (!ignoreLocalServer)
				return;
		}

		// add to 'batcher' to send requests
		masterBatcher.Add(actionVO);
	}

	/// <summary>
	/// Unlike the single-action overload, this sends at once instead of batching, and the kick
	/// timer is reset only when the request actually goes to the server.
	/// </summary>
	public void SendActionRequest(ActionRequestVO request, bool ignoreLocalServer = false, bool stillHandle = false)
	{
		foreach (ActionVO vo in request.actions)
		{
			ActionManager.SetSendingAction(vo.action, string.Empty);
			EventManager.OnSendActionVO(vo);
		}

		if (LocalServer.IsLoaded())
		{
			if (!ignoreLocalServer || stillHandle)
				LocalServer.HandleAction(request);

			if (!ignoreLocalServer)
				return;
		}

		SendRequest(request.GetRequest());
		ResetNextKickTime();
	}

	/// <summary>
	/// Requests are silently dropped when there is no client, and queued while reconnecting.
	/// </summary>
	private void SendRequest(ExtensionRequest request)
	{
		if (sfs == null)
			return;

		if (isReconnecting)
			BufferRequest(request);
		else if (sfs != null)
			Send(request);
		else
		{
			DBG.Error("SFS2XConnector::SendRequest", "SFS connection has suddenly become null...");
		}
	}

	private void BufferRequest(ExtensionRequest request)
	{
		if (requestBuffer == null)
			requestBuffer = new Queue<ExtensionRequest>();
		requestBuffer.Enqueue(request);
	}

	private void FlushRequestBuffer()
	{
		if (requestBuffer == null)
			return;

		// The queue is only read here, then cleared afterwards; each Send may itself be deferred
		// by simulated latency.
		foreach (ExtensionRequest request in requestBuffer)
			Send(request);

		requestBuffer.Clear();
	}

	private void ClearRequestBuffer()
	{
		if (requestBuffer == null)
			return;

		requestBuffer.Clear();
	}

	#region ADMIN MESSAGE HANDLING
	/// <summary>
	/// Expects "operation|data". Messages with fewer than two parts are ignored. "shutdown|0" shows
	/// an immediate disconnect popup, while "shutdown|60" calls PopupShutdown(60). Data that is not
	/// numeric makes Convert.ToInt32 throw.
	/// </summary>
	private void OnAdminMessage(BaseEvent e)
	{
		string message = e.Params["message"] as string;
		string[] split = message.Split('|');

		if (split.Length < 2)
			return;

		string operation = split[0];

		if (operation == "shutdown")
		{
			int data = Convert.ToInt32(split[1]);
			if (data == 0)
			{
				GameManager.UI.PopupDisconnect("Sfs2x :: Server shutdown");
			}
			else
			{
				GameManager.UI.PopupShutdown(data);
			}
		}
	}
	#endregion

	private void OnPingPong(BaseEvent e)
	{
		GameManager.CalculatePing(Convert.ToSingle(e.Params["lagValue"]));
	}

	#region RESPONSE HANDLING
	// INCOMING HANDLER
	private void OnExtensionResponse(BaseEvent e)
	{
		// Incoming responses get the same simulated delay as outgoing sends, so the latency is
		// applied both ways.
		string cmd = (string)e.Params["cmd"];
		ISFSObject responseParams = (ISFSObject)e.Params["params"];

		float delay = GetLatency();
		if (delay > 0)
		{
			new Timer(delay, 1, delegate { ProcessResponse(cmd, responseParams); }, TimerType.TIMESCALE_INDEPENDENT);
		}
		else
			ProcessResponse(cmd, responseParams);
	}

	// interpret the response
	private void ProcessResponse(string cmd, ISFSObject responseParams)
	{
		// SERVER TIME RESPONSE
		if (cmd == "timedata")
		{
			// Each "timedata" reply acts as the heartbeat: the time is cast to int and stored, and
			// the watchdog restarts with its miss count reset.
			long time = responseParams.GetLong("time");
			GameManager.SetServerTime((int)time);

			StartTimeSyncWaiter(true);
			return;
		}

		// NORMAL REQUESTS
		SfsResponse response = new SfsResponse(cmd, responseParams);

		// intercept some responses to link with latency response happening
		if (response.cmd == "base.join" || response.cmd == "player.join")
		{
			// The join, leave and disconnect commands are handled in this chain only, so their VOs
			// never reach PacketReceivedEvent.
			OnRoomJoined();
		}
		else if (response.cmd == "zone.join")
		{
			OnZoneJoined();
		}
		else if (response.cmd == "base.leave")
		{
			OnRoomLeft();
		}
		// client notified that another player's connection has dropped
		else if (response.cmd == "user.disconnect")
		{
			string playerId = responseParams.GetInt("playerId").ToString();

			GameManager.UI.UpdatePlayerOnline(playerId, false);
		}
		// pass data VOs to GameManager
		else if (response.success && response.voList.Count > 0)
		{
			foreach (IVOIn vo in response.voList)
			{
				string voType = vo.GetType().Name;
				// Type.Name is already unqualified, so LastIndexOf returns -1 and Substring(0)
				// keeps the whole name, e.g. "SetupDataVO" stays "SetupDataVO".
				string voName = voType.Substring(voType.LastIndexOf(".") + 1);

				if (voName == "SetupDataVO")
				{
					// The raw response parameters are written to disk before the event fires, so
					// LoadSetupDataVO can rebuild the VO later.
					SaveSetupDataVO(responseParams);
				}

				if (PacketReceivedEvent != null)
					PacketReceivedEvent(voName, vo);
			}
		}
	}

	public void ProcessClientSide(ActionVO actionVO)
	{
		ActionManager.ProcessActionVO(actionVO);
		// Marks the VO as processed after the action manager has run it locally.
		actionVO.AddValue("processed", true);
	}
	#endregion

	public void DoRequestGetTimeData(string playerId, string mapId = null)
	{
		TimeSyncVO vo = new TimeSyncVO();
		// Stamps the request with the client's send time.
		vo.sent = GameManager.GetTime();

		RequestGetTimeData req = new RequestGetTimeData(vo, playerId, GameManager.UserId, GameManager.AccessToken, mapId);
		SendRequest(req.GetRequest());
	}

	// So we can tell if server has stopped responding! :O!!!!
	public void StartTimeSyncWaiter(bool resetMisses = false)
	{
		// Only one watchdog runs, because any existing timer is removed before a new one is made.
		// Each expiry counts a miss and rearms the timer; at the fifth miss the popup is shown,
		// the count resets, and no new timer is armed. With a 10 s maximum response time, 50 s
		// without "timedata" leads to the popup.
		if (resetMisses)
		{
			_timeSyncMisses = 0;
		}

		if (timeSyncWaiter != null)
		{
			timeSyncWaiter.Remove();
			timeSyncWaiter = null;
		}

		if (timeSyncWaiter == null)
		{
			timeSyncWaiter = new Timer(GameSettings.Read.maximumResponseTime, 1, delegate
			{
				_timeSyncMisses++;
				Debug.LogWarning("TIME SYNC EXPECTED FROM SERVER, NONE RECEIVED!");

				if (_timeSyncMisses >= 5)
				{
					GameManager.UI.PopupDisconnect(string.Format("Sfs2x :: Time Sync Failure :: no time received ({0})", _timeSyncMisses));
					_timeSyncMisses = 0;
				}
				else
				{
					StartTimeSyncWaiter(false);
				}
			}, TimerType.FIXED);
		}
	}
	public void ClearTimeSyncWaiter()
	{
		// Stops the watchdog without resetting the miss count; the next "timedata" reply resets
		// it.
		if (timeSyncWaiter != null)
		{
			timeSyncWaiter.Remove();
			timeSyncWaiter = null;
		}
	}
	private Timer timeSyncWaiter;
	private int _timeSyncMisses = 0;

	public void DoRequestGetPlayerId()
	{
		SimpleProfile.Push("SF.DoRequestGetPlayerId");

		RequestGetPlayerId req = new RequestGetPlayerId(userName);
		SendRequest(req.GetRequest());
	}

	public void DoRequestGetServerSettings()
	{
		// Once server settings are cached, the request is skipped and refresh data is requested
		// instead.
		if (SettingsManager.Server != null)
		{
			DoRequestGetRefreshData();
			return;
		}

		SimpleProfile.Push("SF.DoRequestGetServerSettings");

		RequestGetServerSettings req = new RequestGetServerSettings();
		SendRequest(req.GetRequest());
	}

	public void DoRequestGetSetupData()
	{
		RequestGetSetupData req = new RequestGetSetupData(userName);
		SendRequest(req.GetRequest());
	}

	public bool requestedRefreshData = false;
	public void DoRequestGetRefreshData(string playerId = null)
	{
		// Set to true here; no code in this class ever clears it.
		requestedRefreshData = true;

		// A null or empty id falls back to the local player's id.
		if (string.IsNullOrEmpty(playerId))
		{
			playerId = PlayerManager.GetLocalPlayerId();
		}
		SimpleProfile.Push("SF.DoRequestGetRefreshData");

		RequestGetRefreshData req = new RequestGetRefreshData(playerId, GameManager.UserId, GameManager.AccessToken);
		SendRequest(req.GetRequest());
	}

	public void DoRequestGetNewsStories()
	{
		RequestGetNewsStories req = new RequestGetNewsStories();
		SendRequest(req.GetRequest());
	}

	public void DoRequestGetBestMatch(int allianceId = 0)
	{
		// Repeat calls are ignored while a best-match request is pending. Without enough coins,
		// the resource prompt is shown with a callback that retries this same call. defendAlly is
		// set when the target alliance is the local player's own. The flag clears only after the
		// request is sent inside the transition callback, so the guard covers the whole
		// transition.
		if (_gettingBestMatchRequest)
			return;

		int battleCoinsCost = GameManager.GetBattleCost().amount;
		if (!ResourceManager.HasCoins(battleCoinsCost))
		{
			GameManager.UI.ShowMoreResource("coins", battleCoinsCost, delegate{ DoRequestGetBestMatch(allianceId); }, false);
			return;
		}

		bool defendAlly = false;
		if (allianceId == PlayerManager.GetLocalAllianceId())
			defendAlly = true;

		_gettingBestMatchRequest = true;
		GameManager.TrackAdjustName("best_match_attack");

		GameManager.TransitionOut(delegate
		{
			RequestGetBestMatch req = new RequestGetBestMatch(PlayerManager.GetLocalPlayerId(), allianceId, defendAlly);
			SendRequest(req.GetRequest());

			_gettingBestMatchRequest = false;
		});
	}
	private bool _gettingBestMatchRequest = false;

	public void DoRequestGetMatchId(string mapId, int reason = 0)
	{
		RequestGetMatchId req = new RequestGetMatchId(PlayerManager.GetLocalPlayerId(), mapId, reason);
		SendRequest(req.GetRequest());
	}

	public void DoRequestGetTerritoryId(string allianceTerritoryId)
	{
		GameManager.TransitionOut(delegate
		{
			RequestGetTerritoryId req = new RequestGetTerritoryId(PlayerManager.GetLocalPlayerId(), allianceTerritoryId);
			SendRequest(req.GetRequest());
		});
	}

	public void DoRequestGetTerritoryMatch(bool defend)
	{
		GameManager.TransitionOut(delegate
		{
			RequestGetTerritoryMatch req = new RequestGetTerritoryMatch(PlayerManager.GetLocalPlayerId(), defend);
			SendRequest(req.GetRequest());
		});
	}

	public void DoRequestGetMapData(string playerId, string mapId, int reason = 0)
	{
		// The scenario manager can take over map loading, in which case nothing is sent. An empty
		// map id is sent as "0".
		if (ScenarioManager.OnLoadMap(playerId, mapId))
			return;

		SimpleProfile.Push("SF.DoRequestGetMapData");

		if (string.IsNullOrEmpty(mapId))
			mapId = "0";

		RequestGetMapData req = new RequestGetMapData(playerId, mapId, reason);
		SendRequest(req.GetRequest());
	}

	public void DoRequestGetShopData(string playerId, string mapId)
	{
		RequestGetShopData req = new RequestGetShopData(playerId, mapId, GameManager.UserId, GameManager.AccessToken);
		SendRequest(req.GetRequest());
	}

	private float GetLatency()
	{
		// No delay in release mode or when simulation is off. Otherwise the delay is half the gap
		// between the target (milliseconds converted to seconds) and the measured latency, because
		// it is applied to both sends and responses. For example, a target of 300 with a measured
		// latency of 0.1 gives (0.3 - 0.1) / 2 = 0.1 s each way. A negative gap gives 0.
		if (GameSettings.Read.releaseMode || !GameSettings.Read.simulateLatency)
			return 0f;

		float targetLatencyTime = GameSettings.Read.targetLatency/1000f;
		float myLatencyTime = GameManager.Latency;
		float delayInSeconds = (targetLatencyTime - myLatencyTime) / 2;

		if (delayInSeconds < 0f)
			return 0f;
		return delayInSeconds;
	}

	private void SaveSetupDataVO(ISFSObject data)
	{
		GameUtil.SaveSFS(data, "crash_dump.log");
	}

	public SetupDataVO LoadSetupDataVO()
	{
		// Rebuilds the setup data from the file written by SaveSetupDataVO, wrapping it as a
		// "transmit" response. It returns null when the file is missing, when there are no VOs, or
		// when the first VO is not a SetupDataVO.
		SFSObject sfso = GameUtil.LoadSFS("crash_dump.log");
		if (sfso == null)
		{
			GameUtil.Warning("Not attempting to load local SetupData, none exists.");
			return null;
		}

		SfsResponse response = new SfsResponse("transmit", sfso);
		if (response.voList.Count > 0)
		{
			return response.voList[0] as SetupDataVO;
		}

		return null;
	}

	/// <summary>
	/// 0 disables the kick check. Each sent action moves the deadline 300 s of game time ahead;
	/// because Time.time is used, the deadline follows scaled game time.
	/// </summary>
	private float nextKickFromGameTime = 0f;
	public void ResetNextKickTime()
	{
		nextKickFromGameTime = Time.time + 300f;
	}

	#region UPDATES
	private float nextUpdateTimestep = 0f;

	/// <summary>
	/// Same batching and kick logic as Update, but throttled to run at most every 0.02 s and
	/// without the keepalive.
	/// </summary>
	public void OLD_Update()
	{
		if (Time.realtimeSinceStartup < nextUpdateTimestep)
		{
			return;
		}

		if (masterBatcher == null)
			return;

		// batch up actions to go off to server at specified intervals
		if (nextKickFromGameTime != 0 && Time.time >= nextKickFromGameTime)
		{
			if (!ScenarioManager.IsActive())
			{
				GameManager.UI.PopupPassiveAlert();
				nextKickFromGameTime = 0;
			}
		}

		if (masterBatcher.Count > 0 && Time.realtimeSinceStartup >= nextSendBatchList)
		{
			ActionRequestVO requestVO = new ActionRequestVO();
			foreach (ActionVO vo in masterBatcher)
			{
				requestVO.AddAction(vo);
			}

			SendRequest(requestVO.GetRequest());
			if (GameManager.IsAlertMode())
				nextSendBatchList = Time.realtimeSinceStartup + 0.02f;
			else
				nextSendBatchList = Time.realtimeSinceStartup + 0.1f;

			masterBatcher.Clear();
		}

		nextUpdateTimestep = Time.realtimeSinceStartup + 0.02f;
		if (sfs != null)
			sfs.ProcessEvents();
	}
	private float nextSendBatchList = 0f;
	private float nextSendKeepalive = 0f;

	/// <summary>
	/// Must run regularly. It does nothing until Initialize has created masterBatcher, so events
	/// are not pumped before then. Batched actions go out as one request at most every 0.1 s, or
	/// every 0.02 s in alert mode. The passive alert is shown once when the kick time passes
	/// outside an active scenario.
	/// </summary>
	public void Update()
	{
		if (masterBatcher == null)
			return;

		// batch up actions to go off to server at specified intervals
		if (nextKickFromGameTime != 0 && Time.time >= nextKickFromGameTime)
		{
			if (!ScenarioManager.IsActive())
			{
				GameManager.UI.PopupPassiveAlert();
				nextKickFromGameTime = 0;
			}
		}

		if (masterBatcher.Count > 0 && Time.realtimeSinceStartup >= nextSendBatchList)
		{
			ActionRequestVO requestVO = new ActionRequestVO();
			foreach (ActionVO vo in masterBatcher)
			{
				requestVO.AddAction(vo);
			}

			SendRequest(requestVO.GetRequest());
			if (GameManager.IsAlertMode())
				nextSendBatchList = Time.realtimeSinceStartup + 0.02f;
			else
				nextSendBatchList = Time.realtimeSinceStartup + 0.1f;

			masterBatcher.Clear();
		}

		if (sfs != null)
		{
			sfs.ProcessEvents();
			// sfs is checked again because ProcessEvents runs handlers that can null it. Once
			// nextSendKeepalive is non-zero, an empty extension request is sent at most once per
			// second.
			if (sfs != null && sfs.IsConnected && nextSendKeepalive != 0 && Time.realtimeSinceStartup >= nextSendKeepalive)
			{
				// keepalive message
				sfs.Send(new ExtensionRequest(string.Empty, new SFSObject()));

				nextSendKeepalive = Time.realtimeSinceStartup + 1f;
			}
		}
	}
	#endregion

	/// <summary>
	/// Creates the batcher only once and closes any existing client through the logging Disconnect.
	/// It then builds a new client with BlueBox HTTP tunnelling and ThreadSafeMode, registers every
	/// handler, and asks the broker to log in. The socket itself is opened later by Connect or by a
	/// config load.
	/// </summary>
	public void Initialize(bool skipFacebook = false)
	{
		DBG.Error("SFS2XConnector::Initialize", "SERVER INITIALIZE, SKIPFACEBOOK: " + skipFacebook);

		if (masterBatcher == null)
			masterBatcher = new List<ActionVO>();

		if (sfs != null)
			Disconnect("Sfs2x :: Initialising server connection");

		sfs = new SmartFox();

		// BlueBox
		sfs.UseBlueBox = true;

		sfs.ThreadSafeMode = true;

		// sfs listeners
		sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		sfs.AddEventListener(SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
		sfs.AddEventListener(SFSEvent.CONNECTION_RESUME, OnConnectionResume);
		sfs.AddEventListener(SFSEvent.SOCKET_ERROR, OnSocketError);
		sfs.AddEventListener(SFSEvent.CONFIG_LOAD_SUCCESS, OnConfigLoad);
		sfs.AddEventListener(SFSEvent.CONFIG_LOAD_FAILURE, OnConfigLoadFailed);
		sfs.AddEventListener(SFSEvent.LOGIN, OnLoginSuccess);
		sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoomSuccess);
		sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnJoinRoomError);
		sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnteredRoom);
		sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitedRoom);
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
		sfs.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
		sfs.AddEventListener(SFSEvent.PING_PONG, OnPingPong);

		broker.SendLoginRequest(false, skipFacebook);
	}
	#region PUBLIC VARIABLES
	// REACTOR
	public BrokerConnector broker;
	#endregion
}
