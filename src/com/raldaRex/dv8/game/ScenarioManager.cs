/*
 * Acts as a static front for one active BaseScenario. Almost every query is forwarded to it, with
 * a permissive answer when none is loaded: true for CanX checks, false for custom-behaviour hooks
 * and OnLoadMap, and the input point unchanged. It also manages the logic objects kept in
 * MapManager.ThisMap.logicList. It names unnamed entries, hands named events to matching event
 * logic, and removes entries after calling OnRemove. Load finishes any previous scenario before
 * starting the new one, and Finish clears it and broadcasts SCENARIO_FINISHED. ClearLogic sets
 * _logicCleared, which tells a LogicEvent already running to stop walking its snapshot.
 */
using UnityEngine;
using System.Collections.Generic;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game {
	public static class ScenarioManager {
		/// <summary>
		/// The active scenario. A null value means none, and every forwarding method falls back to
		/// its default.
		/// </summary>
		private static BaseScenario scenario;
		/// <summary>
		/// Only ever increases, so generated logic ids stay distinct across maps for the life of
		/// the process.
		/// </summary>
		private static int logicCounter = 0;
		/// <summary>
		/// Set by ClearLogic. LogicEvent and Load reset it.
		/// </summary>
		private static bool _logicCleared = false;
		/// <summary>
		/// A manual pause. IsLogicPaused also reports paused when the current map is complete.
		/// </summary>
		private static bool _isLogicPaused = false;
		
		/// <summary>
		/// Without a scenario, false means no custom handling and the caller's normal behaviour
		/// runs.
		/// </summary>
		public static bool CustomButtonBehaviour(string token) {
			if(scenario == null) {
				return false;
			}
			
			return scenario.CustomButtonBehaviour(token);
		}
		
		public static bool CanDeselect(GridObject gridObject) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanDeselect(gridObject);
		}
		
		public static bool CanSquadSelect() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanSquadSelect();
		}
		
		public static bool CanSelect(Vector2i position) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanSelect(position);
		}

		public static bool CanSelect(int x, int y) {
			Vector2i position = new Vector2i(x, y);
			return CanSelect(position);
		}
		
		public static bool CanSelect(GridObject gridObject, bool squadSelect = false) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanSelect(gridObject, squadSelect);
		}
		
		public static bool CanSelect(GameObject gameObject) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanSelect(gameObject);
		}
		
		public static bool CanSelectBorder(Vector2 position) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanSelectBorder(position);
		}
		
		public static bool CanDrag(GridObject gridObject) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanDrag(gridObject);
		}
		
		public static bool CanPanCamera() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanPanCamera();
		}
		
		public static bool CanZoomCamera() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanZoomCamera();
		}
		
		public static bool CanRotateCamera() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanRotateCamera();
		}
		
		public static bool CanOpenAttackBuffer() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanOpenAttackBuffer();
		}
		
		public static bool CanCloseAttackBuffer() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanCloseAttackBuffer();
		}
		
		public static bool CanOpenDefendBuffer() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanOpenDefendBuffer();
		}
		
		public static bool CanCloseDefendBuffer() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanCloseDefendBuffer();
		}
		
		public static bool CanLongPress(GridObject gridObject) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanLongPress(gridObject);
		}
		
		public static bool CustomSelectionBehaviour(Vector2 point) {
			if(scenario == null) {
				return false;
			}
			
			return scenario.CustomSelectionBehaviour(point);
		}
		
		/// <summary>
		/// Without a scenario the point is passed through unchanged.
		/// </summary>
		public static Vector2 GetCustomSelectionPoint(Vector2 point) {
			if(scenario == null) {
				return point;
			}
			
			return scenario.GetCustomSelectionPoint(point);
		}
		
		public static bool CanMove(TravellingObject traveller, Vector2 position) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanMove(traveller, position);
		}
		
		public static bool CanAttack(TurretObject turret, GridObject target) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanAttack(turret, target);
		}

		public static bool CanAttack(UnitObject unit, GridObject target) {
			if(scenario == null) {
				return true;
			}

			return scenario.CanAttack(unit, target);
		}

		public static void OnScenarioEvent(string id, object data) {
			if(scenario == null) {
				return;
			}
			
			scenario.OnScenarioEvent(id, data);
		}
		
		public static bool CanRecall(UnitObject unit, bool isInactivity = false) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanRecall(unit, isInactivity);
		}

		/// <summary>
		/// While the game is transitioning or the UI is disabled, this returns false before the
		/// scenario is asked.
		/// </summary>
		public static bool CanInteractWith(GameObject element) {
			if(GameManager.IsTransitioning() || UIManager.IsDisabled()) {
				return false;
			}
			
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanInteractWith(element);
		}
		
		public static bool CanShowBottomBar(GridObject gridObject) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanShowBottomBar(gridObject);
		}
		
		public static bool CanShowWalkPositions(GridObject gridObject) {
			if(scenario == null) {
				return true;
			}
			
			return scenario.CanShowWalkPositions(gridObject);
		}
		
		/// <summary>
		/// Without a scenario, reconnect keeps its default of loading and clearing the map.
		/// </summary>
		public static bool OnReconnectLoadMap() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.OnReconnectLoadMap();
		}
		
		public static bool OnReconnectClearMap() {
			if(scenario == null) {
				return true;
			}
			
			return scenario.OnReconnectClearMap();
		}
		
		/// <summary>
		/// false without a scenario, so the normal map load continues.
		/// </summary>
		public static bool OnLoadMap(string playerId, string mapId) {
			if(scenario == null) {
				return false;
			}
			
			return scenario.OnLoadMap(playerId, mapId);
		}
		
		public static BaseScenario GetActive() {
			return ScenarioManager.scenario;
		}
		
		public static bool IsActive() {
			return !(ScenarioManager.scenario == null);
		}
		
		public static void SetLogicPaused(bool paused) {
			_isLogicPaused = paused;
		}
		
		public static bool IsLogicPaused() {
			if(_isLogicPaused) {
				return true;
			}
			
			if(MapManager.ThisMap != null) {
				if(MapManager.ThisMap.isComplete) {
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Calls OnRemove before taking the entry out. An unknown id is ignored. MapManager.ThisMap
		/// must be set.
		/// </summary>
		public static void RemoveLogic(string uniqueId) {
			Dictionary<string, ScenarioLogic> logicList = MapManager.ThisMap.logicList;
			if(logicList.ContainsKey(uniqueId)) {
				logicList[uniqueId].OnRemove();
				logicList.Remove(uniqueId);
			}
		}

		/// <summary>
		/// Sets the flag after clearing so a LogicEvent in progress, whose snapshot still holds the
		/// removed entries, stops feeding them.
		/// </summary>
		public static void ClearLogic() {
			Dictionary<string, ScenarioLogic> logicList = MapManager.ThisMap.logicList;
			foreach(KeyValuePair<string, ScenarioLogic> item in logicList) {
				item.Value.OnRemove();
			}
			logicList.Clear();
			_logicCleared = true;
		}
		
		public static bool IsLogicValid(string uniqueId) {
			if(MapManager.ThisMap == null || MapManager.ThisMap.logicList == null) {
				return false;
			}
			
			return MapManager.ThisMap.logicList.ContainsKey(uniqueId);
		}

		/// <summary>
		/// Matches the type string field. GetLogicByType below matches by runtime type, so it
		/// includes subclasses.
		/// </summary>
		public static List<ScenarioLogic> GetLogicByTypeId(string type) {
			Dictionary<string, ScenarioLogic> logicList = MapManager.ThisMap.logicList;
			List<ScenarioLogic> logic = new List<ScenarioLogic>();
			foreach(KeyValuePair<string, ScenarioLogic> item in logicList) {
				if(item.Value.type == type) {
					logic.Add(item.Value);
				}
			}
			return logic;
		}
		
		public static List<T> GetLogicByType<T>() where T : ScenarioLogic {
			Dictionary<string, ScenarioLogic> logicList = MapManager.ThisMap.logicList;
			List<T> logic = new List<T>();
			foreach(KeyValuePair<string, ScenarioLogic> item in logicList) {
				if(item.Value is T) {
					logic.Add(item.Value as T);
				}
			}
			return logic;
		}

		public static void LogicEvent(string eventName, object input, bool passOutput = true) {
			if(scenario == null || IsLogicPaused() || MapManager.ThisMap == null) {
				return;
			}
			
			Dictionary<string, ScenarioLogic> logicList = MapManager.ThisMap.logicList;
			if(logicList == null) {
				return;
			}
			
			// Cleared before this pass so that only a ClearLogic made during the pass stops it.
			_logicCleared = false;
			// Keep a list of what to update on! Prevents crappy loops/leaks
			// e.g. LogicEvent called.. that removes stuff.. breaks all running Logic!
			List<ScenarioEventLogic> updateList = new List<ScenarioEventLogic>();
			
			// The snapshot lets OnInput add or remove dictionary entries without breaking this
			// enumeration. Entries taken out singly by RemoveLogic during the pass stay in the
			// snapshot and can still receive input.
			foreach(KeyValuePair<string, ScenarioLogic> item in logicList) {
				ScenarioEventLogic logic = item.Value as ScenarioEventLogic;
				if(logic != null) {
					updateList.Add(logic);
				}
			}

			foreach(ScenarioEventLogic logic in updateList) {
				if(logic.eventName == eventName) {
					logic.OnInput(input, passOutput);
				}

				// Checked after every entry, matching or not. Once ClearLogic has run, the
				// remaining snapshot entries were already given OnRemove.
				if(_logicCleared) {
					_logicCleared = false;
					break;
				}
			}
		}
		
		/// <summary>
		/// Sends data straight to one logic entry with passOutput true. Unlike LogicEvent, it does
		/// not check IsLogicPaused.
		/// </summary>
		public static void CallOutput(string uniqueId, object data) {
			if(scenario == null || !MapManager.HasMapData()) {
				return;
			}
			
			Dictionary<string, ScenarioLogic> logicList = MapManager.ThisMap.logicList;
			if(logicList == null) {
				return;
			}
			
			if(!logicList.ContainsKey(uniqueId)) {
				return;
			}
			
			ScenarioLogic logic = logicList[uniqueId];
			logic.OnInput(data, true);
		}

		/// <summary>
		/// An empty id becomes "UnnamedLogic0", "UnnamedLogic1" and so on. An id already in the
		/// list replaces the earlier entry.
		/// </summary>
		public static void AddLogic(Dictionary<string, ScenarioLogic> logicList, ScenarioLogic logic) {
			if(string.IsNullOrEmpty(logic.uniqueId)) {
				logic.uniqueId = ("UnnamedLogic" + logicCounter);
				logicCounter++;
			}
			
			logicList[logic.uniqueId] = logic;
		}
		
		/// <summary>
		/// Compares references, so only the very object that is active counts.
		/// </summary>
		public static bool IsActive(BaseScenario other) {
			return object.ReferenceEquals(scenario, other);
		}
		
		/// <summary>
		/// Without a scenario, the "Cinematic" setting decides.
		/// </summary>
		public static bool IsCinematic() {
			if(scenario == null) {
				return SettingsManager.GetBool("Cinematic");
			}
			
			return scenario.IsCinematic();
		}
		
		public static void Start() {
			if(scenario != null) {
				scenario.OnStart();
			}
		}
		
		/// <summary>
		/// Clears scenario only after OnFinish, so during OnFinish the scenario is still the active
		/// one. The event carries the scenario that finished and is raised only if one was active.
		/// </summary>
		public static void Finish() {
			bool doBroadcast = (scenario != null);
			BaseScenario lastScenario = scenario;
			
			if(scenario != null) {
				scenario.OnFinish();
			}
			
			scenario = null;
			
			if(doBroadcast) {
				EventManager.OnScenarioEvent(EventManager.SCENARIO_FINISHED, lastScenario);
			}
		}
		
		/// <summary>
		/// Finishes the previous scenario, which broadcasts SCENARIO_FINISHED, then stores and
		/// starts the new one. Resetting _logicCleared keeps a stale flag from cutting short the
		/// new scenario's first LogicEvent.
		/// </summary>
		public static void Load(BaseScenario scenario) {
			if(scenario != null) {
				Finish();
			}
			
			_logicCleared = false;
			ScenarioManager.scenario = scenario;
			scenario.OnStart();
		}

		/// <summary>
		/// Does nothing when no scenario is active.
		/// </summary>
		public static void ShowAdvisor(ScenarioAdvisor logic, object data) {
			if(scenario == null) {
				return;
			}
			
			scenario.ShowAdvisor(logic, data);
		}
	}
}
