/*
 * Runs territory control on a map: a lookup of territory data by id, the control point with its
 * flag, a battle timer and a contested score. Initialise must run first because it creates the
 * lookup and reads the score cap and interval, and Enter must create the flag before any score or
 * control change touches it. While a unit holds the control point, Update turns elapsed time into
 * points that raise the holding alliance's score up to the cap or drain a rival's score until
 * ownership flips, and it ends the battle once the end time passes. Territory changes go through
 * UpdateTerritoryMap, which replaces the lookup entry and notifies the UI and listeners.
 */
using System.Collections.Generic;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine;

namespace com.raldaRex.dv8.game
{
	public class TerritoryControlService : BaseService
	{
		private bool							_enabled;
		private Dictionary<string, TerritoryDataVO> _territoryLookup;
		private TerritoryDataVO					_current;
		private string							_mapId;
		private int								_controlPointX;
		private int								_controlPointY;

		private int								_lastControllingAllianceId;
		private int								_controllingAllianceId;

		private string							_controllingPlayerId;
		private int								_battleStartTime;
		private int								_battleEndTime;

		private int								_score;
		private int								_maxScore;
		private int								_scoreStartTime;
		private float							_scoreInterval;
		private TerritoryControlFlag			_flag;

		public TerritoryControlService()
		{

		}

		public delegate void						InfoHandler(TerritoryInfoVO vo);
		public delegate void						MapDataHandler(TerritoryControlVO vo);

		public event InfoHandler					event_InfoReceived;
		public event MapDataHandler					event_MapDataReceived;

		public bool									CanBuyUnits
		{
			get
			{
				// Buying is allowed only when no transporter units exist and the local player has
				// no units on the map.
				if (GameManager.GetTransporterUnitCount() > 0)
				{
					return false;
				}
				if (MapManager.GetUnitCount(PlayerManager.GetLocalPlayerId()) > 0)
				{
					return false;
				}

				return true;
			}
		}

		public bool									IsAvaialble
		{
			get
			{
				// Requires the service setting, the setup flag, and an upgrade dependency level at
				// or above the configured territory level.
				if (GameSettings.Services.territoryControlService == false) return false;
				if (GameManager.SetupData.territoryControlEnabled == false) return false;
				int valueCurrent = GameManager.GetUpgradeDependencyLevel();
				int valueNeeded = GameManager.SetupData.territoryControlLevel;
				return valueCurrent >= valueNeeded;
			}
		}

		public override bool IsActive()
		{
			return _enabled;
		}

		public void Initialise()
		{
			_territoryLookup = new Dictionary<string, TerritoryDataVO>();
			_maxScore = GameManager.SetupData.territoryPointTotal;
			_scoreInterval = GameManager.SetupData.territoryScoreUpdateTime;
		}

		public void UpdateTerritoryList(TerritoryControlVO vo)
		{
			var len = vo.data.Length;
			for (int i=0; i<len; i++)
			{
				AddTerritory(vo.data[i]);
			}
			SignalUpdate(vo);
		}

		public void AddTerritory(TerritoryDataVO vo)
		{
			// The first entry for an id wins here; later data for the same id only lands through
			// UpdateTerritoryMap, which overwrites.
			if (_territoryLookup.ContainsKey(vo.id) == false)
			{
				_territoryLookup[vo.id] = vo;
			}
		}

		public TerritoryDataVO GetTerritory()
		{
			return _current;
		}

		public TerritoryDataVO GetTerritory(string id)
		{
			if (_territoryLookup.ContainsKey(id) == true) return _territoryLookup[id];
			return null;
		}

		public void UpdateBattleTime(int battleStartTime)
		{
			int battleEndTime = battleStartTime + GameManager.SetupData.territoryBattleTime;
			// The service is enabled and the UI timer set only when the derived end time differs
			// from the one held, so repeated calls with the same start do nothing.
			if (_battleEndTime != battleEndTime)
			{
				_enabled = true;
				_battleEndTime = battleEndTime;
				GameManager.UI.SetTerritoryBattleTime(battleEndTime);
			}
		}

		public int GetStartTime()
		{
			return _battleStartTime;
		}

		public int GetTimeLeft()
		{
			if (_battleEndTime == 0) return 0;

			if (_enabled == false)
			{
				return 0;
			}

			return _battleEndTime - GameManager.GetTime();
		}

		public bool IsSomeoneControlling
		{
			get { return (_scoreStartTime > 0); }
		}

		public void Enter(PlayerMapDataVO mapData)
		{
			_enabled = true;
			_controlPointX = mapData.controlPointX;
			_controlPointY = mapData.controlPointY;
			// The flag must exist before the OnControlChanged and OnScoreUpdate calls below, which
			// both use it.
			_flag = Object.Instantiate(GameSettings.Prefabs.territoryFlag);
			_flag.transform.SetParent(MapManager.Container.transform, false);
			_flag.Initialise(mapData.controlPointY, mapData.controlPointX, _maxScore);

			var data = mapData.territoryData;
			var territoryData = GetTerritory(data.allianceTerritoryId);
			_current = territoryData;

			_mapId = data.id;
			_battleStartTime = data.battleStartTime;
			_lastControllingAllianceId = data.lastControlAllianceId;
			_controllingAllianceId = data.controlAllianceId;
			_controllingPlayerId = data.controlPlayerId;

			this._score = data.controlPoints;
			this._scoreStartTime = data.controlStartTime;
			// Banks points earned since the stored control start time, so a holder's score catches
			// up to the present on entry.
			UpdateScore(GameManager.GetTime());
			GameManager.UI.ShowTerritoryHud(_current);
			// Passing the last controlling alliance as both arguments applies its flag skin and UI
			// alliance without changing ownership.
			OnControlChanged(_lastControllingAllianceId, _lastControllingAllianceId);
			OnScoreUpdate(_score);
		}

		public void Leave(TerritoryBattleVO vo)
		{
			UpdateTerritory(vo);
			GameManager.UI.HideTerritoryHud();
			GameManager.UI.ShowTerritorySummary(vo);
		}

		//Clean up
		public void Leave(bool goHome = false, ReturnVoid callback = null)
		{
			if (goHome == true)
			{
				// Going home cleans up only after the transition, running the caller's callback
				// first, then the non-home cleanup, then loading the local map.
				GameManager.TransitionOut (delegate() {
					if (callback != null)
					{
						callback();
					}
					Leave(false);
					GameManager.GoToLocalMap ();
				});
			}
			else
			{
				if (_flag != null) {
					Object.Destroy (_flag.gameObject);
					_flag = null;
				}
				_current = null;
				_enabled = false;
				_battleStartTime = 0;
				_battleEndTime = 0;
				GameManager.UI.HideTerritoryHud();
				GameManager.UI.SetTerritoryBattleTime(0);
			}
		}

		public void StartBattle(string playerId)
		{
			if (_enabled == false)
			{
				return;
			}
			// A new battle starts at the current time only if no end time is set yet, so a running
			// battle is not restarted.
			if (_battleEndTime == 0) StartBattle(GameManager.GetTime(), playerId);
		}

		public void ContinueBattle()
		{
			if (_enabled == false)
			{
				return;
			}
			// Resumes from the stored start time, so the end time and invader timer count from the
			// original start rather than from now.
			if (_battleStartTime > 0) StartBattle(_battleStartTime);
		}

		private void StartBattle(int time, string playerId = "0")
		{
			_battleEndTime = time + GameManager.SetupData.territoryBattleTime;
			// GetTimeLeft reads _battleEndTime, so the end time has to be set on the line above
			// before the invader is added.
			MapManager.ThisMap.AddInvader(playerId, GetTimeLeft());
			// The territory entry is rebuilt from a clone carrying alertMode and the end time,
			// then stored and broadcast through UpdateTerritoryMap.
			var territoryData = _current.Clone();
			_current = territoryData;
			territoryData.alertMode = true;
			territoryData.battleEndTime = _battleEndTime;
			GameManager.UI.SetTerritoryBattleTime(_battleEndTime);
			UpdateTerritoryMap(territoryData);
		}

		private void EndBattle()
		{
			_enabled = false;
			AudioClip soundEffect = null;

			var gridObjects = MapManager.GetGridObjects();
			foreach (GridObject gridObject in gridObjects)
			{
				UnitObject unit = gridObject as UnitObject;
				if (unit != null)
				{
					// Every unit on the grid is withdrawn; the sound of the last unit seen is
					// played once afterwards rather than once per unit.
					soundEffect = unit.teleportOutSound;
					unit.Teleport (TeleportType.Withdraw, false);
				}
			}

			if (soundEffect != null)
			{
				AudioManager.Play(soundEffect, SoundType.Effects);
			}

			ActionManager.DoRequestEndTerritoryBattle(_mapId);
		}

		public bool IsControlPoint(int x, int y)
		{
			if (_enabled == false)
			{
				return false;
			}
			return _controlPointX == x && _controlPointY == y;
		}

		public bool IsLocalPlayerInControl()
		{
			if (_enabled == false)
			{
				return false;
			}
			return PlayerManager.IsLocalPlayer(_controllingPlayerId);
		}

		public string GetControllingPlayer()
		{
			if (_enabled == false)
			{
				return "-";
			}
			return PlayerManager.GetName(_controllingPlayerId);
		}

		public void StartControl(int allianceId, UnitObject unit)
		{
			if (_enabled == false)
			{
				return;
			}
			_controllingAllianceId = allianceId;
			_controllingPlayerId = unit.GetPlayerId();

			// Starting the clock now means points accrue from here; ownership itself changes only
			// when AdjustScore drains the old owner's score to zero or below.
			SetControlTime(GameManager.GetTime());
			GameManager.UI.OnTerritoryControlStart();
		}

		public void ReleaseControl(UnitObject unit)
		{
			if (_enabled == false)
			{
				return;
			}

			// Whole intervals held since the last update are banked before the clock stops, so
			// they are not lost.
			UpdateScore(GameManager.GetTime());
			SetControlTime(0);
			GameManager.UI.OnTerritoryControlStop();
		}

		private void SetControlTime(int time)
		{
			_scoreStartTime = time;
		}

		private void OnControlChanged(int oldAlliance, int newAlliance)
		{
			_lastControllingAllianceId = newAlliance;
			GameManager.UI.SetTerritoryAlliance(newAlliance);
			AllianceInfo alliance = GameManager.Schema.GetAllianceInfo(newAlliance);
			_flag.SetSkin(alliance.territoryFlag);
		}

		public void Update()
		{
			if (_enabled == false)
			{
				return;
			}
			if (_battleEndTime == 0)
			{
				return;
			}

			int time = GameManager.GetTime();
			// Score accrues only while someone holds the point, and the end check runs after
			// scoring so the final points count first.
			if (0 < _scoreStartTime)
			{
				UpdateScore(time);
			}
			if (_battleEndTime <= time)
			{
				EndBattle();
			}
		}

		public void UpdateInfo(TerritoryInfoVO vo)
		{
			var territory = GetTerritory(vo.territoryId);
			if (territory == null) return;

			var territoryNew = territory.Clone();
			territoryNew.allianceId = vo.allianceId;
			territoryNew.nextBattleTime = vo.nextBattleTime;
			if (vo.battleStartTime > 0)
			{
				int now = GameManager.GetTime();
				int battleEndTime = vo.battleStartTime + GameManager.SetupData.territoryBattleTime;
				if (battleEndTime <= now)
				{
					territoryNew.battleEndTime = 0;
					territoryNew.alertMode = false;
					territoryNew.allianceId = vo.controlAllianceId;
					// timeSinceEnd and rawStart make rawStart equal to battleEndTime, so the next
					// battle is the battle end plus shield time: start 1000, battle time 600 and
					// now 2000 give end 1600 and, with shield 3600, next 5200.
					int timeSinceEnd = now - battleEndTime;
					int rawStart = now - timeSinceEnd;
					territoryNew.nextBattleTime = rawStart + GameManager.SetupData.territoryShieldTime;
					// The incoming vo is rewritten with the settled values before listeners
					// receive it.
					vo.allianceId = vo.controlAllianceId;
					vo.nextBattleTime = territoryNew.nextBattleTime;
					vo.battleStartTime = 0;
				}
				else
				{
					territoryNew.alertMode = true;
					territoryNew.battleEndTime = battleEndTime;
					territoryNew.nextBattleTime = 0;
				}
			}
			UpdateTerritoryMap(territoryNew);
			if (event_InfoReceived != null)
			{
				event_InfoReceived(vo);
			}
		}

		private void UpdateTerritory(TerritoryBattleVO vo)
		{
			var territory = GetTerritory(vo.territoryId);
			if (territory == null) return;

			var territoryNew = territory.Clone();
			territoryNew.allianceId = vo.allianceId;
			territoryNew.alertMode = false;
			territoryNew.battleEndTime = 0;
			// After a battle the territory is shielded from now, not from the original battle end.
			territoryNew.nextBattleTime = GameManager.GetTime() + GameManager.SetupData.territoryShieldTime;
			UpdateTerritoryMap(territoryNew);
		}

		private void UpdateTerritoryMap(TerritoryDataVO vo)
		{
			_territoryLookup[vo.id] = vo;
			var result = new TerritoryControlVO();
			result.data = new TerritoryDataVO[] {vo};
			SignalUpdate(result);
		}

		private void SignalUpdate(TerritoryControlVO vo)
		{
			GameManager.UI.UpdateTerritoryList(vo);
			if (event_MapDataReceived != null)
			{
				event_MapDataReceived(vo);
			}
		}

		private void UpdateScore(int time)
		{
			if (_scoreStartTime == 0)
			{
				return;
			}
			int pointsGained = GetPoints(time);
			if (pointsGained == 0)
			{
				return;
			}

			// GetPoints counts whole intervals, e.g. interval 5, start 100 and time 112 give 2
			// points; the clock then restarts at 112, so the remaining 2 do not carry over.
			SetControlTime(time);
			AdjustScore(pointsGained);
		}

		private int GetPoints(int time)
		{
			float totalTime = time - _scoreStartTime;
			return Mathf.FloorToInt(totalTime / _scoreInterval);
		}

		private void AdjustScore(int pointsGained)
		{
			if (_lastControllingAllianceId == _controllingAllianceId)
			{
				// Same alliance: the score rises but stops at the cap, and reaching the cap stops
				// the clock, ending accrual.
				_score = Mathf.Min(_maxScore, _score + pointsGained);
				if (_score == _maxScore)
				{
					// time has stopped. battle over
					SetControlTime(0);
				}
			}
			else
			{
				// A rival drains the score; once the drain reaches or passes zero the overshoot
				// becomes the new owner's score, e.g. score 3 with 5 points gives 2 and flips
				// control.
				int previousScore = _score - pointsGained;
				if (previousScore <= 0)
				{
					_score = -previousScore;
					OnControlChanged(_lastControllingAllianceId, _controllingAllianceId);
				}
				else
				{
					_score -= pointsGained;
				}
			}
			OnScoreUpdate(_score);
		}

		private void OnScoreUpdate(int score)
		{
			_flag.SetValue(score);
			GameManager.UI.SetTerritoryScore(score);
		}
	}
}



namespace com.raldaRex.dv8.game
{
	using System.Collections.Generic;
	using UnityEngine;
	using System;

	/// <summary>
	/// Base for settings stored by name and category; Save, Load and Reset do nothing here and are
	/// overridden by typed settings such as BoolSetting and FloatSetting.
	/// </summary>
	public class BaseSetting 
	{
		public			string					category;
		public			string					name;
	
		public virtual	void					Save ()
		{
		}
		
		public virtual	void					Load ()
		{
		}

		public virtual	void					Reset ()
		{
		}

		public			void					SetCategory(string type)
		{
			this.category = type;
		}

		public			void					SetName(string id)
		{
			this.name = id;
		}

		public			string					GetKey()
		{
			// The storage key is a fixed prefix plus name, so name must be set through SetName
			// before saving or loading; settings with the same name share a key.
			return "pixelengine." + this.name;
		}
	}
}
