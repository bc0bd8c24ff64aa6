/*
 * Holds one map's state as loaded from the server or a local file: a list of placed objects for
 * each object type, the players, and a table of active invasions keyed by player id. The object
 * lists must be non-null before Add, AddToMapData or AddPlayer is called. InitializeLists ensures
 * this by replacing null lists with empty ones, and both Load and New call it. Invasion records
 * enter through the two AddInvader overloads, get more time through AddInvaderTime, and leave
 * through RemoveInvader or the throttled Update poll, which ends expired battles and asks the
 * server to close them. localInvader mirrors the local player's battle timing, and HasLocalInvader
 * reads it together with the game's alert mode.
 */
namespace com.raldaRex.dv8.vo{
	
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using com.raldaRex.dv8.game;
	using com.raldaRex.dv8.util;
	using com.raldaRex.dv8.net;
	using Sfs2X.Entities.Data;
	using UnityEngine;
	
public class PlayerMapDataVO : VOBase, IVOIn {
	
	public bool	  		roadFlash		= true;
	
	/// <summary>
	/// Counter for ids of locally created objects, shared by NewObject and GetNewId. NewObject uses
	/// the current value and then increments it, while GetNewId increments first. Starting from 0,
	/// two NewObject calls give "0" and "1", whereas a GetNewId call from 0 gives "1".
	/// </summary>
	private int				listId;

	public List<MapPlayerVO>			players;
	public List<PlayerContributorVO>		contributors;
	public List<PlayerDecorationVO>		decorations;
	public List<PlayerSpawnPadVO>		spawnpads;
	public List<PlayerExplosiveVO>		explosives;
	public List<PlayerFactoryVO>		factories;
	public List<PlayerTeleporterVO>		teleporters;
	public List<PlayerAttackInfoVO>		invasionData;
	public List<PlayerTerrainVO>		terrain; 
	public List<PlayerTrapVO>    		traps;
	public List<PlayerUnitVO>			units;
	public List<PlayerAvatarVO>			avatars;
	public List<PlayerSiloVO>    		silos;
	public PlayerAvatarVO				avatar;

	/// <summary>
	/// The id "0" is skipped by Update's expiry check and never produces a server request in
	/// RemoveInvader. Both AddInvader overloads insert with Dictionary.Add, which throws if the
	/// player already has a record.
	/// </summary>
	public Dictionary<string,PlayerAttackInfoVO>						invasionLookup; // playerid keys
	public Dictionary<string,int>										lootableResources;
	public Dictionary<string,ScenarioLogic>								logicList;
	public Dictionary<string,object>									localData;
	public PlayerEncounterVO											playerEncounter;
	
	/// <summary>
	/// Scratch list used by Update. Expired ids are gathered here first because removing entries
	/// from invasionLookup while enumerating it would invalidate the enumerator. The list is
	/// cleared at the end of every Update pass that gets past the throttle and territory checks.
	/// </summary>
	public List<string>													invasionRemoveQueue;
	
	/// <summary>
	/// The local player's battle timing, kept separate from that player's record in invasionLookup.
	/// The constructor creates an empty one, and RemoveInvader sets it to null when the matching
	/// player's record is removed.
	/// </summary>
	public PlayerAttackInfoVO											localInvader;
	/// <summary>
	/// Result of the most recent GetLastInvader call, reset at the start of each call.
	/// </summary>
	public PlayerAttackInfoVO											latestInvader;
	
	public float					cameraAngle		= 45.0f;
	public float					cameraFOV		= 10.0f;
	public AllianceDataVO[]			allianceStats;
	
	public List<RectVO>				spawnOverlays;

	public float					medalWinDelay;
	public string					territoryMapId;
	public int						controlPointX;
	public int						controlPointY;
	
	public AllianceTerritoryMapVO	territoryData;

	public int						globalResupplyCount;
	public int						timeTillCrateExpires;
	public int						timeTillNextCrate;
	
	public int						defensePopulation;
	
	public bool						blockTimeUp;
	public bool						timeUpWin;
	public bool						hasAttacked;
	
	public string					fileHashString;
	
	public bool						allianceFriendlyFire;
	
	public int						totalScorePoints;
	
	public bool						localMedalSystem;
	public int						localMedalVictory; // player score to win
	
	public bool						localBaseDamageMedal;
	
	public string					bgLibraryName;
	public string 					bgClassName;
	public string 					allianceName;
	public string				localPlayerId;
	
	public int						attackBorder;
	public string			 		surround;
	public string					biome;
	public string					playerId;
	public bool						trainingMap;			// If true then this map was a designated training map.
	public bool						sharedMap;				// If true then we own this map but it has been shared with the rest of the game
	public bool						isComplete;				// If true then we have finished the training map
	public bool						isOwnerOnMap;
	public int						maxPlayers;
	public string					mapId;
	public int 						timeLimit;
	public string					name;			
	public int						shieldTime;
	public int						localVersion;
	public int						population;
	public int						worldX;
	public int						worldY;
	public int						numRows;
	public int						numCols;
	public float					zoom;
	public int						posX;
	public int						posY;
	public string					id;
	public int						allianceId;
	
	/// <summary>
	/// Time.time value before which Update returns at once. Update sets it to the current time plus
	/// 0.5, so the invasion checks run at most about twice a second.
	/// </summary>
	private float					nextUpdateTime = 0f;
	
	/// <summary>
	/// Builds only the invasion and local-data containers; the object lists stay null until
	/// InitializeLists runs.
	/// </summary>
	public PlayerMapDataVO () {
		invasionRemoveQueue	= new List<string>();
		localInvader		= new PlayerAttackInfoVO();
		invasionLookup 		= new Dictionary<string,PlayerAttackInfoVO>();
		hasAttacked 		= false;
		logicList			= new Dictionary<string,ScenarioLogic>();
		localData			= new Dictionary<string,object>();
	}
	
	// Called once after one of the Populate methods is called
	// Keep this in here to handle any post-processing of classes not list-able by the tileserver
	public void LoadMap() {
		// Open dialogs and current map items are cleared before the room ids are set and the map
		// is rebuilt from this object.
		GameManager.UI.CloseAllDialogs();
		MapManager.ClearMapItems();

		// When a local server is loaded, the room uses the local unique map id instead of this
		// map's id.
		ActionManager.roomMapId = LocalServer.IsLoaded() ? MapManager.GetLocalUniqueId() : id;
		ActionManager.roomPlayerId = playerId;

		MapManager.LoadMapFromVO( this );
	}
	
	public bool IsTerritoryControl()
	{  return territoryData != null; }
	
	/// <summary>
	/// Returns the given list unchanged, or a new empty list when it is null, so deserialized
	/// contents are kept and missing lists become usable.
	/// </summary>
	public List<T> CreateArray<T>(List<T> array)
	{ 
		if(array == null)
			return new List<T>();
		return array; 
	}
	
	/// <summary>
	/// Removes and returns the first object in the type's list whose id matches. Returns null when
	/// the type string is unknown or nothing matches. Returning right after Remove keeps the
	/// foreach from continuing over a changed list.
	/// </summary>
	public PlayerGridObjectVO RemovePlayerData(string type, string id) {
		IList list = GetListByType(type);
		if(list!=null) {
			foreach( object o in list ) {
				PlayerGridObjectVO vo = o as PlayerGridObjectVO;
				if(vo!=null && vo.id==id) {
					list.Remove(o);
					return vo;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Same lookup as RemovePlayerData, but leaves the list unchanged.
	/// </summary>
	public PlayerGridObjectVO FindPlayerData(string type, string id) {
		IList list = GetListByType(type);
		if(list!=null) {
			foreach( object o in list ) {
				PlayerGridObjectVO vo = o as PlayerGridObjectVO;
				if(vo!=null && vo.id==id) {
					return vo;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Maps a type string to its list. "avatar" returns the avatars list, not the single avatar
	/// field, and any string not checked here returns null.
	/// </summary>
	public IList GetListByType(string type)
	{
		if(type=="silo")	return silos;
		if(type=="decoration")	return decorations;
		if(type=="spawnpad")	return spawnpads;
		if(type=="factory")		return factories;
		if(type=="teleporter")		return teleporters;
		if(type=="contributor")		return contributors;
		if(type=="explosive")		return explosives;
		if(type=="terrain")		return terrain;
		if(type=="trap")		return traps;
		if(type=="avatar")		return avatars;
		if(type=="unit")		return units;
		
		return null;
	}
	
	/// <summary>
	/// Chooses a list by exact type match. Any other T falls through to units, and the as cast then
	/// yields null unless T is exactly PlayerUnitVO.
	/// </summary>
	public List<T> GetArrayOfType<T>() where T : PlayerGridObjectVO
	{
		Type type = typeof(T);
		if(type==typeof(PlayerSiloVO) )			return silos as List<T>;
		if(type==typeof(PlayerDecorationVO))	return decorations as List<T>;
		if(type==typeof(PlayerSpawnPadVO))		return spawnpads as List<T>;
		if(type==typeof(PlayerFactoryVO))		return factories as List<T>;
		if(type==typeof(PlayerTeleporterVO))	return teleporters as List<T>;
		if(type==typeof(PlayerContributorVO))	return contributors as List<T>;
		if(type==typeof(PlayerExplosiveVO))		return explosives as List<T>;
		if(type==typeof(PlayerTerrainVO))		return terrain as List<T>;
		if(type==typeof(MapPlayerVO))			return players as List<T>;
		if(type==typeof(PlayerTrapVO))			return traps as List<T>;
		
		return units as List<T>;
	}

	/// <summary>
	/// Files an object by its runtime type, using the first check it matches. An avatar replaces
	/// the single avatar field instead of going into avatars. An object that matches none of the
	/// checks is dropped silently.
	/// </summary>
	public void AddToMapData( PlayerGridObjectVO vo ) {
		if(vo is PlayerAvatarVO) 		avatar = vo as PlayerAvatarVO;
		else if(vo is PlayerUnitVO) 			units.Add(vo as PlayerUnitVO);
		else if(vo is PlayerFactoryVO) 			factories.Add(vo as PlayerFactoryVO);
		else if(vo is PlayerContributorVO) 		contributors.Add(vo as PlayerContributorVO);
		else if(vo is PlayerDecorationVO) 		decorations.Add(vo as PlayerDecorationVO);
		else if(vo is PlayerSpawnPadVO) 		spawnpads.Add(vo as PlayerSpawnPadVO);
		else if(vo is PlayerTeleporterVO) 		teleporters.Add(vo as PlayerTeleporterVO);
		else if(vo is PlayerTerrainVO) 			terrain.Add(vo as PlayerTerrainVO);
		else if(vo is PlayerSiloVO) 			silos.Add(vo as PlayerSiloVO);
		else if(vo is PlayerTrapVO) 			traps.Add(vo as PlayerTrapVO);
	}
	
	/// <summary>
	/// A positive timeLimit is used as is; zero or a negative value falls back to the setup's
	/// offline battle time.
	/// </summary>
	public int GetTimeLimit()
	{
		return timeLimit > 0 ? timeLimit : GameManager.SetupData.offlineBattleTime;
	}
	
	/// <summary>
	/// Must run before any Add call. Lists already filled by deserialization are kept, and null
	/// ones become empty. invasionData and spawnOverlays are not touched.
	/// </summary>
	public void InitializeLists()
	{
		avatars	= CreateArray<PlayerAvatarVO>(this.avatars);
		contributors = CreateArray<PlayerContributorVO>(this.contributors);
		decorations	= CreateArray<PlayerDecorationVO>(this.decorations);
		spawnpads	= CreateArray<PlayerSpawnPadVO>(this.spawnpads);
		explosives	= CreateArray<PlayerExplosiveVO>(this.explosives);
		factories	= CreateArray<PlayerFactoryVO>(this.factories);
		teleporters	= CreateArray<PlayerTeleporterVO>(this.teleporters);
		terrain		= CreateArray<PlayerTerrainVO>(this.terrain);
		traps		= CreateArray<PlayerTrapVO>(this.traps);
		units		= CreateArray<PlayerUnitVO>(this.units);
		silos		= CreateArray<PlayerSiloVO>(this.silos);
		players		= CreateArray<MapPlayerVO>(this.players);
	}
	
	/// <summary>
	/// Builds the creation record for a locally placed object. x and y are converted to a column
	/// and row by GameUtil.ToColRow, the core data supplies its id and type, and the object's own
	/// id comes from listId.
	/// </summary>
	private NewObjectVO NewObject(GridObjectVO coreData, string playerId, int x, int y, int rotation = 0)
	{	
		ColumnRow cr			= GameUtil.ToColRow(x,y);
		NewObjectVO vo 			= new NewObjectVO();
		vo.readyToUse			= true;
		vo.coreId				= coreData.id;
		vo.playerId				= playerId;
		vo.rotation				= rotation;
		vo.col					= cr.column;
		vo.row					= cr.row;
		vo.type					= coreData.type();
		vo.id					= listId.ToString();
		listId++;
		return vo;
	}
	
	/// <summary>
	/// Works like AddToMapData, except that an avatar goes into the avatars list, and both avatars
	/// and units are flagged localUnit before they are stored.
	/// </summary>
	private void AddToList( PlayerGridObjectVO vo )
	{
		if( vo is PlayerAvatarVO )
		{
			PlayerAvatarVO avatarVO = vo as PlayerAvatarVO;
			avatarVO.localUnit = true;
			avatars.Add (avatarVO);
		} else {
			if( vo is PlayerUnitVO )
			{
				PlayerUnitVO unitVO = vo as PlayerUnitVO;
				unitVO.localUnit = true;
				units.Add(unitVO);
			} else if( vo is PlayerFactoryVO)
				factories.Add(vo as PlayerFactoryVO);
			else if( vo is PlayerContributorVO )
				contributors.Add(vo as PlayerContributorVO);
			else if( vo is PlayerDecorationVO )
				decorations.Add(vo as PlayerDecorationVO);
			else if( vo is PlayerSpawnPadVO )
				spawnpads.Add(vo as PlayerSpawnPadVO);
			else if( vo is PlayerTeleporterVO )
				teleporters.Add(vo as PlayerTeleporterVO);
			else if( vo is PlayerTerrainVO )
				terrain.Add(vo as PlayerTerrainVO);
			else if( vo is PlayerSiloVO )
				silos.Add( vo as PlayerSiloVO );
			else if( vo is PlayerTrapVO )
				traps.Add( vo as PlayerTrapVO );
		}
	}
	
	/// <summary>
	/// Creates an object from core data at x and y, files it through AddToList and returns it as T.
	/// If the created object is not a T, the result is null, but the object has still been added.
	/// </summary>
	public T Add<T>(GridObjectVO coreData, string playerId, int x, int y, int rotation=0 ) where T : PlayerGridObjectVO
	{
		PlayerGridObjectVO vo = PlayerGridObjectVO.FromNewObject(NewObject(coreData, playerId, x,y,rotation), coreData);
		AddToList(vo);
		return vo as T;
	}
	
	/// <summary>
	/// Registers an invasion record received from the server. For the local player, localInvader's
	/// end time is start plus bonus plus limit: start 1000, bonus 30 and limit 300 give 1330. If
	/// the current time is already 1330 or later, the record is not registered at all.
	/// </summary>
	public void AddInvader( PlayerAttackInfoVO vo )
	{
		int battleTimeLimit = GetTimeLimit();
		int currTime = GameManager.GetTime();
		bool isLocal = PlayerManager.IsLocalPlayer( vo.playerId );
		if( isLocal )
		{
			if( localInvader == null )
				localInvader = new PlayerAttackInfoVO();
			localInvader.lastInvasionStartTime = vo.lastInvasionStartTime;
			localInvader.lastInvasionTime = vo.lastInvasionStartTime + vo.timeBonusGained + battleTimeLimit;
			localInvader.playerId = vo.playerId;
		}
		
		// if this is a late join then `lastInvasionTime` is myServerTime + battleLimit +/- timebonus
		// else it is constant `battleLimit` to run the battle full throttle for track and field
		
		if(isLocal && currTime >= localInvader.lastInvasionTime)	return;
		
		// Only a local player whose battle has not yet expired is marked as having attacked.
		if(isLocal)	hasAttacked = true;
		
		// NOTE the vo.lastInvasionStartTime in the vo from server is the invader's GetTime()
		// so the calculation of a LT will be bunk.
		
		// NOTE vo.lastInvasionStartTime is ServerTime in 'AddInvader(DeployVo)' but not 'PlayerAttackInfoVO'
		if(vo.lastInvasionStartTime!=0)
		vo.lastInvasionTime = vo.lastInvasionStartTime + vo.timeBonusGained + battleTimeLimit;
		
		// The record's own end time is recomputed only when its start time is nonzero; otherwise
		// the server's lastInvasionTime is kept.
		invasionLookup.Add( vo.playerId, vo );
		EventManager.OnScenarioEvent( EventManager.BATTLE_CONTINUE, vo );
		
		// Each star type from the setup data that this record has already earned is applied to the
		// map, one check per type.
		if( vo.AchievedStar(GameManager.SetupData.avatarKillStarType) )
			MapManager.AddStarType( GameManager.SetupData.avatarKillStarType );
		if( vo.AchievedStar(GameManager.SetupData.hqKillStarType) )
			MapManager.AddStarType( GameManager.SetupData.hqKillStarType );
		if( vo.AchievedStar(GameManager.SetupData.damageKillStarType) )
			MapManager.AddStarType( GameManager.SetupData.damageKillStarType );
		
	}
	
	/// <summary>
	/// Keeps the record with the greatest lastInvasionTime. On a tie the one enumerated first
	/// stays, and an empty table returns null.
	/// </summary>
	public PlayerAttackInfoVO GetLastInvader()
	{
		latestInvader = null;
		foreach( KeyValuePair<string,PlayerAttackInfoVO> vo in invasionLookup )
		{
			PlayerAttackInfoVO ainfo = vo.Value as PlayerAttackInfoVO;
			if( latestInvader == null || ainfo.lastInvasionTime > latestInvader.lastInvasionTime )
				latestInvader = ainfo;				
		}
		return latestInvader;	
	}
	
	/// <summary>
	/// Extends a battle by time. If the end has already passed, the battle restarts now: end 900,
	/// now 1000 and time 60 give start 1000 and end 1060. Otherwise the end just grows, so 1200
	/// becomes 1260. The same rule is applied separately to localInvader for the local player.
	/// Returns null if the player has no record.
	/// </summary>
	public PlayerAttackInfoVO AddInvaderTime( string playerId, int time )
	{
		PlayerAttackInfoVO invader = GetInvader( playerId );
		int currTime = GameManager.GetTime();
		if( invader != null )
		{
			if(invader.lastInvasionTime < currTime)
			{
				invader.lastInvasionStartTime = currTime;
				invader.lastInvasionTime = currTime + time;
			} else invader.lastInvasionTime += time;
		}
		if( PlayerManager.IsLocalPlayer( playerId ) )
		{
			PlayerAttackInfoVO localInvader = GetLocalInvader();
			if( localInvader != null ){
				if(localInvader.lastInvasionTime < currTime)
				{
					localInvader.lastInvasionStartTime = currTime;
					localInvader.lastInvasionTime = currTime + time;
				} else localInvader.lastInvasionTime += time;
			}	
		}
		return invader;
	}
	
	// If an invader ID is passed to the function then the invadee is automatically taken out of invasion mode
	public PlayerAttackInfoVO RemoveInvader( string playerId, InvasionEndType endType, bool transitionOut = false, bool noAction = false, float transitionDelay = 0.0f ) 
	{
		// An unknown id returns null without contacting the server.
		if( !invasionLookup.ContainsKey( playerId ) ) return null;
		
		if( !noAction && playerId != "0" ) // if noAction = true then don't generate an action back to server
		{
			// The end request waits for the transition only for the local player, and only when
			// the post-attack transition setting is on; otherwise it is sent at once.
			if( transitionOut && GameSettings.Read.postAttackTransition && PlayerManager.IsLocalPlayer( playerId ) )
				GameManager.TransitionOut( transitionDelay, delegate() {
					ActionManager.DoRequestEndInvasion( playerId, endType );			
				});
			else
				ActionManager.DoRequestEndInvasion( playerId, endType );
		}
		
		// The record is removed locally right away, even when the server request is deferred until
		// the transition finishes.
		PlayerAttackInfoVO vo = invasionLookup[ playerId];
		invasionLookup.Remove( playerId );
		
		// If local this removes where we are attacking from
		if( localInvader != null && localInvader.playerId == playerId )
			localInvader = null;
		
		// If you are the being attacked redo the map with Active=false
		GameManager.UpdateAlertMode();
		
		return vo;
	}
	
	/// <summary>
	/// Starts a new battle record at the current time. The length is the map limit, overridden by
	/// duration, and then by endTime, which is turned into a remaining length: endTime 1500 at time
	/// 1200 gives 300. A player whose id is this map's playerId, or who already has a record, is
	/// ignored.
	/// </summary>
	public void AddInvader( string playerId, int duration = -1, int endTime = -1 ) {	
		// If player is home or already being attacked, do nothing
		if( this.playerId == playerId || invasionLookup.ContainsKey( playerId ) ) 
			return;
	
		int currTime = GameManager.GetTime();

		int maxTime = GetTimeLimit();
		
		if(duration!=-1) {
			maxTime = duration;
		}
		if(endTime!=-1) {
			// The endTime timestamp from the WSO does not evaluate on a SFS2X ISFSObject so the time must be calculated
			// on the client.
			maxTime = endTime-currTime;
			DBG.Log( "PlayerMapDataVO::AddInvader", "Added invader from DeployVO with battle time: "+maxTime+" second(s)" );
		}

		// create a battle record
		PlayerAttackInfoVO vo 	= new PlayerAttackInfoVO();
		vo.lastInvasionStartTime= currTime;
		vo.lastInvasionTime 	= currTime + maxTime;
		vo.playerId 			= playerId;
		
		// add to map tracking
		invasionLookup.Add(playerId,vo);

		// switch player into invasion 
		if( PlayerManager.IsLocalPlayer( playerId ) )
		{
			if( localInvader == null )
				localInvader = new PlayerAttackInfoVO();
			localInvader.lastInvasionStartTime = vo.lastInvasionStartTime;
			localInvader.lastInvasionTime = vo.lastInvasionTime;
			localInvader.playerId = playerId;
			hasAttacked = true;
		}
		GameManager.UpdateAlertMode();
		
		EventManager.OnScenarioEvent( EventManager.BATTLE_START, vo ); 
	}
	
	public int GetInvaderCount()
	{ return invasionLookup.Count; }
	
	public PlayerAttackInfoVO GetInvader( string playerId )
	{
		if( invasionLookup.ContainsKey( playerId ) ) 
			return invasionLookup[playerId];
		return null;
	}
	
	public PlayerAttackInfoVO GetLocalInvader()
	{
		return localInvader;
	}
	
	/// <summary>
	/// True only while the game is in alert mode and the current time is before localInvader's end
	/// time. A null localInvader gives false.
	/// </summary>
	public bool HasLocalInvader()
	{
		if( !GameManager.IsAlertMode() ) return false;
		if( localInvader != null && GameManager.GetTime() < localInvader.lastInvasionTime )
			return true;
		return false;
	}

	/// <summary>
	/// Ends one expired battle. For the local player with the post-attack transition on, it first
	/// plays the transition and then calls itself with noTransition set, so the second pass skips
	/// this branch. With timeUpWin set, a loaded singleplayer campaign completes locally and shows
	/// the summary; without a loaded campaign, the server is sent MissionComplete. Without
	/// timeUpWin, BATTLE_TIMEOUT fires and Timeout is requested.
	/// </summary>
	void DoInvasionEnd(string playerId, PlayerAttackInfoVO data = null, bool noTransition = false )
	{
		if( !noTransition && GameSettings.Read.postAttackTransition && PlayerManager.IsLocalPlayer( playerId ) ){
			GameManager.TransitionOut( delegate() {
				DoInvasionEnd(playerId, data, true);		
			});
			return;
		}
		
		// Single Player Campaign maps have their own completion route
		if(timeUpWin) {
			if(SingleplayerCampaign.IsLoaded()) {
				SingleplayerCampaign.Complete();	
				GameManager.UI.ShowAttackSummary(true,true,false);
			} else
				ActionManager.DoRequestEndInvasion(playerId, InvasionEndType.MissionComplete );
		} 
		// FreePlay route
		else {
			EventManager.OnScenarioEvent( EventManager.BATTLE_TIMEOUT, data );
			ActionManager.DoRequestEndInvasion(playerId, InvasionEndType.Timeout );
		}
	}

	/// <summary>
	/// Polled often, but it does work at most every half second and never on territory-control
	/// maps. It queues every record whose end time has passed, skipping id "0" and skipping all
	/// records while blockTimeUp is set. Each queued battle is then ended, unless the
	/// "InvaderTimeUp" event flag for that player reads false. A record blocked this way stays in
	/// invasionLookup and is checked again on the next pass.
	/// </summary>
	public void Update () {
		float rtime = Time.time;
		if(rtime<nextUpdateTime) return;
		if(IsTerritoryControl()) return;
		
		int currTime = GameManager.GetTime();
		bool change = false;
		
		foreach( KeyValuePair<string,PlayerAttackInfoVO> ainV in invasionLookup )
		{
			if(ainV.Key=="0")	continue;
			if(blockTimeUp) continue;
			
			if(currTime >= ainV.Value.lastInvasionTime)
	    	invasionRemoveQueue.Add(ainV.Key);
		}
		foreach( string playerId in invasionRemoveQueue )
		{
			PlayerAttackInfoVO data = invasionLookup[playerId];
			if( !EventManager.GetBool(playerId,"InvaderTimeUp",true) )	continue;
			// timeUpWin is passed as noTransition, so a time-up win skips the transition and goes
			// straight to completion.
			DoInvasionEnd(playerId, data, timeUpWin);
			// Removal happens here, after the enumeration of invasionLookup has finished.
			invasionLookup.Remove(playerId);
			change = true;
		}
		
		// If the local player's battle is still running but they have no units on the map and none
		// in transport, the battle is ended as Disconnected with a transition delay of 2.
		if( localInvader != null && currTime < localInvader.lastInvasionTime ) 
		{
			int localCount = MapManager.GetLocalUnitCount();
			if(localCount==0 && GameManager.GetTransporterUnits().Length==0 ) 
			{
				RemoveInvader(PlayerManager.GetLocalPlayerId(), InvasionEndType.Disconnected, true, false, 2f);
			}
		}
		
		if( change )
		{
			// Alert mode is recomputed here only for battles ended by timeout; RemoveInvader above
			// refreshes it on its own.
			GameManager.UpdateAlertMode();
		}
		invasionRemoveQueue.Clear();
		
		nextUpdateTime = rtime + 0.5f;
	}
	
	/// <summary>
	/// A missing key gives an empty string. A stored value that is not a string makes the cast
	/// throw.
	/// </summary>
	public string GetString(string key)
	{
		if(!localData.ContainsKey(key)) return string.Empty;
		return (string)localData[key];
	}
	
	public void SetName(string mapName) {
		name=mapName;
	}
	
	/// <summary>
	/// Increments before formatting, so from 0 it returns "1". The counter is shared with
	/// NewObject.
	/// </summary>
	public string GetNewId() {
		listId++;
		return listId.ToString();
	}

	public void SetData(string key,object data) {
		localData[key]=data;
	}
	
	/// <summary>
	/// Requires players to be non-null, as it is after InitializeLists.
	/// </summary>
	public void AddPlayer(string playerId,string name, string color, int allianceId) {
		MapPlayerVO mapVo = new MapPlayerVO();
		mapVo.playerId = playerId;
		mapVo.name = name;
		mapVo.paletteColor = color;
		mapVo.allianceId = allianceId;
		players.Add(mapVo);
	}
				
	/// <summary>
	/// Serializes through GetSFSFromVO, inherited from VOBase, and writes the result to fileName.
	/// </summary>
	public void Save(string fileName) {
		GameUtil.SaveSFS(GetSFSFromVO(),fileName);
	}
	
	public void Clear(string fileName) {
		GameUtil.ClearFile(fileName);
	}

    /// <summary>
    /// Returns null when the file yields no SFS object. Otherwise it builds the object through
    /// VOFactory and turns any null lists into empty ones.
    /// </summary>
    public static PlayerMapDataVO Load(string fileName)
    {
		ISFSObject sfso = GameUtil.LoadSFS(fileName);
		if(sfso==null)
			return null;
		PlayerMapDataVO mvo = VOFactory.FromSFSObject(sfso) as PlayerMapDataVO;
		mvo.InitializeLists();
		return mvo;
	}
	
	/// <summary>
	/// Creates an empty square map of mapSize by mapSize cells, with all lists ready for use.
	/// </summary>
	public static PlayerMapDataVO New(string id, int mapSize, int borderSize, string mapName, string playerId) {
		PlayerMapDataVO mvo = new PlayerMapDataVO();
		mvo.InitializeLists();
		mvo.attackBorder = borderSize;
		mvo.playerId = playerId;
		mvo.numCols = mapSize;
		mvo.numRows = mapSize;
		mvo.name = mapName;
		mvo.id = id;
		return mvo;
	}
	
    /// <summary>
    /// Explicit interface member that forwards to the PopulateFromSFObject inherited from VOBase.
    /// </summary>
    void IVOIn.PopulateFromSFObject(ISFSObject data)
    {
        this.PopulateFromSFObject(data);
    }
}
}
