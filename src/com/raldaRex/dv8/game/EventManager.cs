/*
 * Connects gameplay code to the interface through static multicast delegates. A listener adds a
 * handler to one of the event_ fields, and any code calls the matching On* method, which runs
 * every handler synchronously, in the order they were added, before returning. Scenario events
 * carry many different moments over one delegate as a string id plus an untyped payload, so each
 * subscriber compares the id and casts the payload itself. GetBool and GetString work in the other
 * direction: they hand a mutable VarContainer to event_GetVariable handlers, which may change its
 * value before the caller reads it back. Everything here is static, so a handler stays subscribed
 * across scenes and boots until it removes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game {
	/// <summary>
	/// Static event hub between gameplay and the interface. Each event_* has one raiser On*(...)
	/// that calls every subscriber with its arguments; the raisers of moments that nothing
	/// subscribes to do nothing. Scenario events carry a name from the constants below (or a free
	/// string) and an optional payload.
	/// </summary>
	public static class EventManager {

		// Scenario event names, passed as the id of OnScenarioEvent.
		public const string ALERT_MODE_CHANGED =		"AlertModeChanged";
		/// <summary>
		/// Ids are compared as plain strings, so a free string with the same text reaches the same
		/// handlers as the constant. Changing a value here changes what every subscriber that
		/// compares against it receives.
		/// </summary>
		public const string ATTACK_LIST_UPDATED =		"AttackListUpdated";
		public const string BASE_DAMAGE_CHANGED =		"BaseDamageChanged";
		public const string BATTLE_CONTINUE =			"BattleContinue";
		public const string BATTLE_END =				"BattleEnd";
		public const string BATTLE_START =				"BattleStart";
		public const string BATTLE_TIMEOUT =			"BattleTimeout";
		public const string BOOST_ALL_UNITS =			"BoostAllUnits";
		public const string BUILDING_COUNT_UPDATED =	"BuildingCountUpdated";
		public const string BUILD_SLOTS_UPDATED =		"BuildSlotsUpdated";
		public const string BUNDLE_EXPIRED =			"BundleExpired";
		public const string CLEAR_MAP_ITEMS =			"ClearMapItems";
		public const string DEPENDENCY_UPDATED =		"DependencyUpdated";
		public const string DIALOG_BATTLE_OPENED =		"DialogBattleOpened";
		public const string ENCOUNTER_ENDED =			"EncounterEnded";
		public const string FACEBOOK_LOGIN =			"FacebookLogin";
		public const string FACEBOOK_LOGOUT =			"FacebookLogout";
		public const string FINISH_MAP_TRANSITION =		"FinishMapTransition";
		public const string FINISH_UNIT_RESEARCH =		"FinishUnitResearch";
		public const string GOOGLE_LOGIN =				"GoogleLogin";
		public const string GOOGLE_LOGOUT =				"GoogleLogout";
		public const string GRID_OBJECT_PURCHASED =		"GridObjectPurchased";
		public const string LOCAL_AVATAR_ADDED =		"LocalAvatarAdded";
		public const string LOCAL_AVATAR_REMOVED =		"LocalAvatarRemoved";
		public const string LOG =						"Log";
		public const string MAP_TYPE_LOADED =			"MapTypeLoaded";
		public const string NEW_UNLOCKS_UPDATED =		"NewUnlocksUpdated";
		public const string OBJECT_MOVE_CANCEL =		"ObjectMoveCancel";
		public const string OBJECT_MOVE_CONFIRM =		"ObjectMoveConfirm";
		public const string OBJECT_PLACE_CANCEL =		"ObjectPlaceCancel";
		public const string OBJECT_PLACE_CONFIRM =		"ObjectPlaceConfirm";
		public const string PLAYER_ABILITY_ADDED =		"PlayerAbilityAdded";
		public const string PLAYER_CHANGE_ALLIANCE =	"PlayerChangeAlliance";
		public const string PLAYER_LEVEL_UP =			"PlayerLevelUp";
		public const string POPULATION_UPDATED =		"PopulationUpdated";
		public const string PROMOTION_APPLIED =			"PromotionApplied";
		public const string REFRESH_DATA =				"RefreshData";
		public const string SCENARIO_FINISHED =			"ScenarioFinished";
		public const string SETUP_DATA =				"SetupData";
		public const string SET_STARS_AWARDED =			"SetStarsAwarded";
		public const string SHIELD_STATUS_CHANGED =		"ShieldStatusChanged";
		public const string SILO_CAPACITY_UPDATED =		"SiloCapacityUpdated";
		public const string SQUAD_SELECT =				"SquadSelect";
		public const string START_ATTACK_ORDER =		"StartAttackOrder";
		public const string START_UNIT_RESEARCH =		"StartUnitResearch";
		/// <summary>
		/// Same name as the per-item "StartUpgrade_" inputs of the upgrade sequence, without the item.
		/// </summary>
		public const string START_UPGRADE =				"StartUpgrade";
		public const string STAR_AWARDED =				"StarAwarded";
		public const string TRAINING_CLOSED =			"TrainingClosed";
		public const string TRAINING_OPENED =			"TrainingOpened";
		public const string TRAINING_START =			"TrainingStart";
		public const string TRAIN_ALL =					"TrainAll";
		public const string UNIT_DEPLOYED =				"UnitDeployed";
		public const string UNIT_SLOTS_UPDATED =		"UnitSlotsUpdated";
		public const string UNIT_TRAINED =				"UnitTrained";
		/// <summary>
		/// The name UpgradableObject raises through GridObject.ScenarioEvent when an upgrade ends.
		/// </summary>
		public const string UPGRADE_COMPLETE =			"FinishUpgrade";
		public const string WALKTHROUGH_COMPLETE =		"WalkthroughComplete";

		// Events

		public static event Action event_Initialise;
		/// <summary>
		/// Receives the id and payload given to OnScenarioEvent. The payload is null when the
		/// one-argument overload is used, and it is a boxed bool for ALERT_MODE_CHANGED, so
		/// handlers must check it before casting.
		/// </summary>
		public static event Action<string, object> event_ScenarioEvent;
		/// <summary>
		/// Handlers get the key and the container built by GetVariable. All handlers share that one
		/// container, so when several of them write its value, the last one to write wins.
		/// </summary>
		public static event Action<string, VarContainer> event_GetVariable;
		/// <summary>
		/// Carries the server action name, whether it succeeded and the response object. The tests'
		/// Verifications helper filters it down to ServerAction.VERIFY_TRANSACTION.
		/// </summary>
		public static event Action<string, bool, VOBase> event_ActionResponse;
		public static event Action<ActionVO> event_SendActionVO;
		public static event Action<string> event_SettingChanged;
		public static event Action<string> event_SettingLoaded;
		/// <summary>
		/// The int is a change, not a total. Handlers cannot tell a total set directly from a real
		/// change of zero, because both arrive as 0.
		/// </summary>
		public static event Action<string, int> event_ResourceUpdated;

		public static event Action<PlayerMapDataVO> event_MapLoaded;
		public static event Action event_MapFinishLoad;
		public static event Action<LeaderboardDataVO> event_GetLeaderboardData;

		public static event Action<GridObject> event_ObjectAdded;
		public static event Action<GridObject> event_ObjectSelected;
		public static event Action<GridObject> event_ObjectDeselected;
		/// <summary>
		/// The two Vector2 arguments are the old position, then the new one, in the order
		/// OnObjectMoved receives them.
		/// </summary>
		public static event Action<GridObject, Vector2, Vector2> event_ObjectMoved;
		/// <summary>
		/// The first GridObject is the attacker and the second is the target, the same order as
		/// OnObjectKilled's parameters.
		/// </summary>
		public static event Action<GridObject, GridObject> event_ObjectKilled;
		public static event Action<GridObject, TeleportType> event_ObjectTeleported;
		public static event Action<GridObject> event_PlaceModeBegin;

		/// <summary>
		/// Completion and progress have separate delegates with the same signature, so a handler
		/// that wants both must subscribe to each one.
		/// </summary>
		public static event Action<Task, SubTask, int> event_TaskComplete;
		public static event Action<Task, SubTask, int> event_TaskUpdated;

		public static event Action<PlayerUnitVO> event_TrainingAdded;
		public static event Action<PlayerUnitVO> event_TrainingRemoved;
		public static event Action<PlayerUnitVO> event_TrainingStarted;
		public static event Action<PlayerUnitVO> event_TransporterAdded;
		public static event Action<PlayerUnitVO> event_TransporterRemoved;
		public static event Action<UnitVO, int> event_AddWaitingToTrain;
		/// <summary>
		/// The bool is passed straight through from OnRemoveWaitingToTrain's wasSuccess, after the
		/// unit and its queue index.
		/// </summary>
		public static event Action<UnitVO, int, bool> event_RemoveWaitingToTrain;

		// Raisers

		public static void OnInitialise() {
			// The null check matters because invoking an event with no subscribers throws a
			// NullReferenceException. Every raiser below guards its call the same way.
			if (event_Initialise != null) event_Initialise();
		}

		public static void OnScenarioEvent(string id) {
			// Passes a null payload, so handlers of ids raised this way must not dereference data.
			OnScenarioEvent(id, null);
		}

		public static void OnScenarioEvent(string id, object data) {
			if (event_ScenarioEvent != null) event_ScenarioEvent(id, data);
		}

		/// <summary>
		/// Lets subscribers of event_GetVariable override a value asked for by sender; returns the
		/// default when none does.
		/// </summary>
		public static bool GetBool(object sender, string key, bool defaultValue) {
			// With no handler, the boxed defaultValue converts back to itself. A handler that
			// stores a null value makes the result false, and one that stores a string other than
			// true or false makes Convert.ToBoolean throw.
			VarContainer variable = GetVariable(sender, key, defaultValue);
			return Convert.ToBoolean(variable.value);
		}

		/// <summary>
		/// Lets subscribers of event_GetVariable override a value asked for by sender; returns the
		/// default when none does.
		/// </summary>
		public static string GetString(object sender, string key, string defaultValue) {
			VarContainer variable = GetVariable(sender, key, defaultValue);
			// A null value gives null rather than an empty string. Any other value, even a number
			// a handler stored, becomes text through its own ToString.
			return variable.value == null ? null : variable.value.ToString();
		}

		private static VarContainer GetVariable(object sender, string key, object defaultValue) {
			// A fresh container is made for each lookup, so an override written for one key never
			// carries over to the next call. The sender and the default go into it together.
			VarContainer variable = new VarContainer(sender, defaultValue);
			if (event_GetVariable != null) event_GetVariable(key, variable);
			return variable;
		}

		public static void OnActionResponse(string action, bool success, VOBase vo) {
			// Fires for every server action, successful or not. Subscribers pick out the action
			// names they care about.
			if (event_ActionResponse != null) event_ActionResponse(action, success, vo);
		}

		public static void OnPacketReceived(string voName, IVOIn vo) {
		}

		public static void OnSendActionVO(ActionVO vo) {
			if (event_SendActionVO != null) event_SendActionVO(vo);
		}

		public static void OnSettingChanged(string setting) {
			if (event_SettingChanged != null) event_SettingChanged(setting);
		}

		public static void OnSettingLoaded(string setting) {
			if (event_SettingLoaded != null) event_SettingLoaded(setting);
		}

		/// <summary>
		/// A resource total was set directly: no change amount is known, so 0 is passed.
		/// </summary>
		public static void OnResourceUpdated(string type) {
			OnResourceUpdated(type, 0);
		}

		/// <summary>
		/// A resource changed by amount (the change, not the new total).
		/// </summary>
		public static void OnResourceUpdated(string type, int amount) {
			if (event_ResourceUpdated != null) event_ResourceUpdated(type, amount);
		}

		/// <summary>
		/// Raises the ALERT_MODE_CHANGED scenario event with the new state.
		/// </summary>
		public static void OnAlertModeChanged(bool isAlertMode, bool isInitial) {
			// There is no dedicated delegate for this moment; its listeners subscribe to
			// event_ScenarioEvent and unbox the payload as a bool.
			OnScenarioEvent(ALERT_MODE_CHANGED, isAlertMode);
		}

		public static void OnMapLoaded(PlayerMapDataVO vo) {
			if (event_MapLoaded != null) event_MapLoaded(vo);
		}

		public static void OnMapFinishLoad() {
			if (event_MapFinishLoad != null) event_MapFinishLoad();
		}

		public static void OnGetLeaderboardData(LeaderboardDataVO vo) {
			if (event_GetLeaderboardData != null) event_GetLeaderboardData(vo);
		}

		public static void OnObjectAdded(GridObject gridObject) {
			if (event_ObjectAdded != null) event_ObjectAdded(gridObject);
		}

		public static void OnObjectRemoved(GridObject gridObject) {
		}

		public static void OnObjectSelected(GridObject gridObject) {
			if (event_ObjectSelected != null) event_ObjectSelected(gridObject);
		}

		public static void OnObjectDeselected(GridObject gridObject) {
			if (event_ObjectDeselected != null) event_ObjectDeselected(gridObject);
		}

		public static void OnObjectMoved(GridObject gridObject, Vector2 oldPos, Vector2 newPos) {
			// Both positions are forwarded untouched, so handlers can compute the distance moved
			// or restore the old spot.
			if (event_ObjectMoved != null) event_ObjectMoved(gridObject, oldPos, newPos);
		}

		public static void OnObjectDamaged(GridObject attacker, GridObject target, int damage) {
		}

		public static void OnObjectKilled(GridObject attacker, GridObject target) {
			// The target is the object that was killed. Handlers get both objects and can credit
			// the kill or clean up after it.
			if (event_ObjectKilled != null) event_ObjectKilled(attacker, target);
		}

		public static void OnTakeAttackInfo(GridObject target, AttackInfo attackInfo) {
		}

		public static void OnPlaceModeBegin(GridObject gridObject) {
			if (event_PlaceModeBegin != null) event_PlaceModeBegin(gridObject);
		}

		public static void OnMoveModeReturn(GridObject gridObject) {
		}

		public static void RemoveMoveSelector() {
		}

		public static void OnStartTeleport(GridObject gridObject, TeleportType type) {
		}

		public static void OnObjectTeleported(GridObject gridObject, TeleportType type) {
			// Forwards the same TeleportType the caller passed, so handlers can react differently
			// to each kind of teleport.
			if (event_ObjectTeleported != null) event_ObjectTeleported(gridObject, type);
		}

		public static void OnMoveToPath(GridObject gridObject, List<Vector4> path) {
		}

		public static void OnTouchStart(Gesture gesture, bool isBlocked) {
		}

		public static void OnTouchFinish(Gesture gesture, bool isBlocked) {
		}

		public static void OnTaskComplete(Task task, SubTask subTask, int amount) {
			// Forwards the task, its subtask and the amount without checking them; what those
			// values mean is up to the caller.
			if (event_TaskComplete != null) event_TaskComplete(task, subTask, amount);
		}

		public static void OnTaskUpdated(Task task, SubTask subTask, int amount) {
			if (event_TaskUpdated != null) event_TaskUpdated(task, subTask, amount);
		}

		public static void OnTrainingAdded(PlayerUnitVO vo) {
			if (event_TrainingAdded != null) event_TrainingAdded(vo);
		}

		public static void OnTrainingRemoved(PlayerUnitVO vo) {
			if (event_TrainingRemoved != null) event_TrainingRemoved(vo);
		}

		public static void OnTrainingStarted(PlayerUnitVO vo) {
			if (event_TrainingStarted != null) event_TrainingStarted(vo);
		}

		public static void OnTransporterAdded(PlayerUnitVO vo) {
			if (event_TransporterAdded != null) event_TransporterAdded(vo);
		}

		public static void OnTransporterRemoved(PlayerUnitVO vo) {
			if (event_TransporterRemoved != null) event_TransporterRemoved(vo);
		}

		public static void OnAddWaitingToTrain(UnitVO vo, int index) {
			// The index is passed as given, so handlers must line it up with their own view of the
			// waiting list.
			if (event_AddWaitingToTrain != null) event_AddWaitingToTrain(vo, index);
		}

		public static void OnRemoveWaitingToTrain(UnitVO vo, int index, bool wasSuccess) {
			// wasSuccess lets handlers tell a unit that left the waiting list successfully apart
			// from one that was removed without success.
			if (event_RemoveWaitingToTrain != null) event_RemoveWaitingToTrain(vo, index, wasSuccess);
		}
	}
}
