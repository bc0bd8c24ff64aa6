/*
 * Holds the state of the loaded map in one static class. LoadMapFromVO sizes the per-cell arrays
 * and starts a chain of coroutines that spawns each object type in turn, builds the tile map of
 * cell occupants, places the camera, merges static meshes and ends with the transition in. Spawned
 * objects go into gridObjectList and gridObjectArray, and the tile map, movement grid, loot totals
 * and visibility checks are all derived from them. The pathfinder reads movementGrid, which
 * UpdateMovementGrid rebuilds before searches. Update drives thinking, AI, shield status and
 * attack-zone pulsing, and ClearMapItems tears everything down.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.raldaRex.dv8;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using Debugger = UnityEngine.DBG;

namespace com.raldaRex.dv8.game
{
	public static class MapManager
	{
		/// <summary>
		/// The static constructor subscribes the selection handlers the first time any member of
		/// the class is used. From then on every select and deselect event moves the selection
		/// marker. Nothing here unsubscribes them.
		/// </summary>
		static MapManager() {
			EventManager.event_ObjectDeselected += OnObjectDeselected;
			EventManager.event_ObjectSelected += OnObjectSelected;
		}

		/// <summary>
		/// PlayerMap is only assigned when the loaded map belongs to the local player. It therefore
		/// keeps the home map's data while another map is shown as ThisMap.
		/// </summary>
		public static PlayerMapDataVO PlayerMap { get { return playerMapData; } }
		public static PlayerMapDataVO ThisMap { get { return thisMapData; } }

		private static GameObject autoLockMarker;

		/// <summary>
		/// A set, so registering the same zone twice has no effect. ClearMapItems empties it
		/// between maps.
		/// </summary>
		private static HashSet<AttackZone> _attackZones = new HashSet<AttackZone>();
		/// <summary>
		/// Refilled on every movement-grid rebuild with each live object that refused the
		/// traveller. The list is cleared at the start of each rebuild.
		/// </summary>
		private static List<GridObject> movementBlockers = new List<GridObject>();

		/// <summary>
		/// Maps a unit core id to how many units of that id were deployed this session.
		/// </summary>
		private static Dictionary<string,int> sessionUnits = new Dictionary<string, int>();

		/// <summary>
		/// The dictionary and the list are kept in step by AddGridObject and RemoveFromScene. A
		/// second object with the same client id replaces the dictionary entry, but both objects
		/// stay in the list.
		/// </summary>
		private static Dictionary<string, GridObject> gridObjectList	= new Dictionary<string, GridObject>();
		private static List<GridObject> gridObjectArray = new List<GridObject>();

		/// <summary>
		/// Cache filled by GetBorderPositions and emptied in ClearMapItems.
		/// </summary>
		private static List<Vector2> borderPositions = new List<Vector2>();

		private static UpgradableObject upgradeDependency;

		/// <summary>
		/// Both hold Time.time values in seconds. A value of 0 means the next check runs at once.
		/// </summary>
		private static float nextUpdateWalkMarkers;
		private static float nextObjectThink;

		/// <summary>
		/// Per-cell arrays indexed [x, y] over the full map, border included. SetupMapTiles sizes
		/// them, and ClearMapTiles nulls all but blockedAreas.
		/// </summary>
		private static TerrainObject[,] terrainObjects;
		private static BorderMarker[,] borderTiles;
		private static GroundTile[,] groundTiles;
		private static bool[,] blockedAreas;

		private static PlayerMapDataVO thisMapData;
		private static PlayerMapDataVO playerMapData;

		private static GridObject selectedUnit;
		private static AvatarObject thisAvatar;

		private static Timer refreshGroundTimer;
		private static List<Timer> zoomTimers;

		public static GameObject CreateSelectorBox(GridObject gridObject) {
			// Any previous selection object goes back to the pool first, so only one marker exists
			// at a time.
			RemoveSelectorBox();
			
			GameObject selectionBox = SimplePool.Spawn("BuildingSelector", null);
			Transform boxTransform = selectionBox.transform.GetChild(0);
			Vector2 size = gridObject.GetSize();
			
			// The box is 0.05 larger than the footprint so its outline shows around the object.
			// The offset of half of (size - 1) centres it over tiles that start at the object's
			// own tile. Example: a 3x2 object gets scale (3.05, 1, 2.05) and offset (1, 0, 0.5).
			boxTransform.localScale = new Vector3(size.x + 0.05f, 1, size.y + 0.05f);
			
			boxTransform.localPosition = new Vector3(0.5f * (size.x - 1), 0, 0.5f * (size.y - 1));
			
			selectionBox.transform.rotation = gridObject.transform.rotation;
			
			ParentPosition.Null(selectionBox);
			
			return selectionBox;
		}

		public static void RemoveSelectorBox() {
			// Both the traveller marker and the building box are stored in selection, so this one
			// method returns either kind to the pool.
			if(selection != null) {
				SimplePool.Despawn(selection);
				selection = null;
			}
		}

		private static void OnObjectDeselected(GridObject gridObject) {
			// Turns back on the traveller indicator that OnObjectSelected hides while the pooled
			// marker is shown.
			TravellingObject tObject = gridObject as TravellingObject;
			if(tObject != null) {
				tObject.ToggleIndicator(true);
			}

			RemoveSelectorBox();
		}

		public static void UpdateSurroundMaterial() {
			// Only the child named "map" has its material swapped. The method returns quietly when
			// there is no surround, no such child or no MeshRenderer.
			if(mapSurround == null) {
				return;
			}

			Transform mainPiece = mapSurround.transform.Find("map");

			if(mainPiece == null) {
				return;
			}

			MeshRenderer mapRenderer = mainPiece.GetComponent<MeshRenderer>();

			if(mapRenderer != null) {
				if(SettingsManager.GetBool("highSpec")) {
					mapRenderer.material = GameSettings.Read.highSpecBorder;
				} else {
					mapRenderer.material = GameSettings.Read.lowSpecBorder;
				}
			}
		}

		private static void OnObjectSelected(GridObject gridObject) {
			var objectWorldPosition = gridObject.GetWorldPos();
			
			// Travellers get a pooled point marker that Update moves with them each frame. Other
			// objects get a footprint box set 0.1 below their world position.
			var tObject = gridObject as TravellingObject;
			if(tObject != null) {
				RemoveSelectorBox();

				selection = SimplePool.Spawn("SelectionMarker", null);
				selection.transform.position = objectWorldPosition;
				tObject.ToggleIndicator(false);
			} else {
				selection = CreateSelectorBox(gridObject);
				selection.transform.position = objectWorldPosition - new Vector3(0, 0.1f, 0);
			}

			
			// Parented under mapParent, so ShowMapParent hides the marker with the map. mapParent
			// must be set before anything is selected.
			selection.transform.parent = mapParent.transform;
		}

		private static GameObject territoryParent;
		private static GameObject groundParent;
		private static GameObject borderParent;
		private static GameObject mapContainer;
		private static GameObject blockedParent;
		private static GameObject markerParent;
		private static GameObject mapSurround;

		private static GameObject mapParent;
		/// <summary>
		/// Assigning a container also builds new territory, ground and border parents under it and
		/// new, empty static and terrain parent tables. SetupMapTiles does this for each new map.
		/// </summary>
		public static GameObject Container { get { return mapContainer; } set { mapContainer = value; CreateMapParents(); } }
		public static GameObject MapParent { get { return mapParent; } set { mapParent = value; } }

		private static GameObject selection;

		private static Dictionary<string,GameObject> staticParents;
		private static Dictionary<string,GameObject> terrainParents;
		
		public static GameObject GetGroundParent() { return groundParent; }
		public static GameObject GetMapSurround() { return mapSurround; }

		public static Dictionary<string, GameObject> GetTerrainParents() { return terrainParents; }

		private static byte[,] movementGrid;
		/// <summary>
		/// Cells are PathValue bytes, Moveable or Obstacle, that PathFinderUtil.SetMap receives.
		/// </summary>
		public static byte[,] MovementGrid { get { return movementGrid; } }

		private static Timer clearDeadTimer;

		private static float baseDamage = 0f;
		private static int currentRange = 0;

		public static bool HideWalkPositions {
			get { return hideWalkPositions; }
			// Showing again redraws at once. ShowWalkPositions itself returns early while hidden,
			// so the field must be set before that call.
			set {
				hideWalkPositions = value;
				if(hideWalkPositions) {
					ClearWalkPositions();
				} else {
					ShowWalkPositions();
				}
			}
		}

		private static bool hideWalkPositions;

		/// <summary>
		/// Set by LoadMapFromVO and read by DoFinishMapLoad to decide whether the resource session
		/// resets.
		/// </summary>
		private static bool wasDifferentMap = false;
		private static bool isHqDestroyed = false;
		/// <summary>
		/// False for the whole load and set true in DoCameraSceneStep. It gates ClearDeadFromMap,
		/// the mesh refreshes and the shield checks in Update.
		/// </summary>
		private static bool hasMapData = false;
		private static int numMapItems = 0;

		public static string nextUniqueId;
		private static bool hasDonePrecache;
		private static bool _shouldBlockTransitionIn;
		private static int encounterUnitCount;
		private static int localUnitCount;
		private static bool _lastLocalMapShieldState;
		private static bool didLastHaveShield;
		private static float nextCalculateAI;
		private static bool wasAttackZonePulsing;

		/// <summary>
		/// Map loading is a chain of coroutines. Each step starts the next one and raises the
		/// loading bar, and SetLoadedType announces each finished object type.
		/// </summary>
		private static IEnumerator DoSpawnContributors() {
			// All steps add objects with bUpdateTileMap false. The tile map is rebuilt once, in
			// DoTileMapStep, after every type exists.
			for(int i=0; i<thisMapData.contributors.Count; i++) {
				AddContributor(thisMapData.contributors[i], false);
			}

			SetLoadedType("contributor");
			GameManager.UI.SetLoadingText("@gameLoading", 65f);
			// Starting the next step and then ending this one keeps each step short. Each step
			// raises the loading bar to its own figure.
			SimpleCoroutine.Start(DoSpawnDecorations());
			yield break;
		}

		private static IEnumerator DoSpawnDecorations() {
			if(thisMapData.terrain != null) {
				for(int i=0; i<thisMapData.terrain.Count; i++) {
					// AddTerrain fills terrainObjects, which isCellTerrain reads in the ground
					// pass below.
					AddTerrain(thisMapData.terrain[i]);
				}
			}
			SetLoadedType("terrain");

			yield return new WaitForEndOfFrame();

			// Ground tiles go only on cells that are neither border nor solid terrain. Terrain is
			// therefore spawned first, one frame earlier.
			for(int x=0; x<GameSettings.Read.mapSizeX; x++) {
				for(int y=0; y<GameSettings.Read.mapSizeY; y++) {
					Vector2 tilePos = new Vector2(x, y);
					if(!GameUtil.IsPositionInBorder(tilePos) && !isCellTerrain(tilePos)) {
						AddGroundTile(tilePos, true);
					}
				}
			}

			for(int i=0; i<thisMapData.decorations.Count; i++) {
				AddDecoration(thisMapData.decorations[i], false);
			}

			float lastDist = 0f;
			PlayerSpawnPadVO closestSpawnpad = null;
			bool isTerritory = thisMapData.IsTerritoryControl();
			Vector2 controlPoint = new Vector2(thisMapData.controlPointX, thisMapData.controlPointY);

			for(int i=0; i<thisMapData.spawnpads.Count; i++) {
				PlayerSpawnPadVO spawnpad = thisMapData.spawnpads[i];
				AddSpawnPad(spawnpad, false);

				// On territory maps the camera starts at the allied spawn pad nearest the control
				// point. Row and column are swapped into posX and posY here.
				if(isTerritory && PlayerManager.IsInLocalAlliance(spawnpad.playerId)) {
					// Example: with the control point at (20,20), allied pads at column/row
					// (18,22) and (25,20) are about 2.83 and 5 away, so the first pad is kept.
					float dist = Vector2.Distance(controlPoint, new Vector2(spawnpad.colPosition, spawnpad.rowPosition));
					if(closestSpawnpad == null || dist < lastDist) {
						closestSpawnpad = spawnpad;
						lastDist = dist;
					}
				}
			}

			if(closestSpawnpad != null) {
				thisMapData.posX = closestSpawnpad.rowPosition;
				thisMapData.posY = closestSpawnpad.colPosition;
			}

			SetLoadedType("decoration");
			SetLoadedType("spawnpad");

			AttackZone attackZonePrefab = GameSettings.Prefabs.attackZone;
			if(attackZonePrefab != null && thisMapData.spawnOverlays != null) {
				foreach(RectVO rect in thisMapData.spawnOverlays) {
					// One zone is made per overlay rectangle, and only if the prefab is set and
					// the map lists overlays.
					AttackZone newZone = GameObject.Instantiate<AttackZone>(attackZonePrefab);
					// A zone prefab with no images cannot be sized, so it is dropped.
					if(newZone.images.Length == 0) {
						GameObject.Destroy(newZone);
					} else {
						newZone.transform.SetParent(mapContainer.transform);
						// The 0.5 offset lines the rectangle up with tile edges, since tiles are
						// centred on integer positions.
						newZone.transform.position = new Vector3(rect.x - 0.5f, 0.05f, rect.y - 0.5f);
						UnityEngine.UI.Image image = newZone.images[0];
						// The first image's rect transform takes the rectangle's width and height,
						// so the zone covers exactly that area in tiles.
						UIManager.SetSize(image.rectTransform, rect.w, rect.h);
					}
				}
			}

			GameManager.UI.SetLoadingText("@gameLoading", 70f);
			SimpleCoroutine.Start(DoSpawnFactories());
			yield break;
		}

		private static IEnumerator DoSpawnFactories() {
			// Push and Pop must stay paired on every path through this step.
			SimpleProfile.Push("DoSpawnFactories", false);

			// The loot and factory tables are created before factories are added, and the silo
			// tables before silos, because Add calls fill them.
			_lootableResources = new Dictionary<string, int>();
			_factoryList = new Dictionary<string, List<FactoryObject>>();

			for(int i=0; i<thisMapData.factories.Count; i++) {
				AddFactory(thisMapData.factories[i], false);
			}
			SetLoadedType("factory");

			_siloList = new Dictionary<string, List<SiloObject>>();
			_siloCapacities = new Dictionary<string, int>();

			for(int i=0; i<thisMapData.silos.Count; i++) {
				AddSilo(thisMapData.silos[i], false);
			}
			SetLoadedType("silo");

			// Silo amounts depend on capacities from every silo, so they are calculated once,
			// after all silos are loaded.
			UpdateSiloAmounts(null, false);
			GameManager.UI.SetLoadingText("@gameLoading", 72f);
			// Runs after factories and silos exist and before traps and units are spawned.
			GameManager.Population.FindObject();

			SimpleProfile.Pop();
			SimpleCoroutine.Start(DoSpawnTraps());
			yield break;
		}

		private static IEnumerator DoSpawnTraps() {
			for(int i=0; i<thisMapData.traps.Count; i++) {
				AddTrap(thisMapData.traps[i], false);
			}

			SetLoadedType("trap");
			GameManager.UI.SetLoadingText("@gameLoading", 78f);
			SimpleCoroutine.Start(DoSpawnUnits());
			yield break;
		}

		private static IEnumerator DoSpawnUnits() {
			SimpleProfile.Push("DoSpawnUnits", false);

			// Example: two local units with populations 3 and 5 give 8. That total replaces
			// PlayerData.defensePopulation only on the local player's own map.
			int defensePopulation = 0;
			for(int i=0; i<thisMapData.units.Count; i++) {
				// Units spawned at load count as already deployed. Only the local player's units
				// add to defence population.
				UnitObject unit = AddUnit(thisMapData.units[i], false, false);
				if(unit != null) {
					unit.SetHasDeployed();
					if(unit.IsLocalPlayers(false)) {
						defensePopulation += unit.GetPopulation();
					}
				}
			}

			if(IsLocalPlayersMap()) {
				GameManager.PlayerData.defensePopulation = defensePopulation;
			}

			// Reset before avatars are spawned. AddAvatar sets it again for any avatar the local
			// player owns.
			_hasLocalAvatar = false;
			if(thisMapData.avatars != null) {
				foreach(PlayerAvatarVO avatar in thisMapData.avatars) {
					// When the map has no single avatar, the owner's entry from the avatars list
					// fills that slot.
					if(thisMapData.avatar == null && avatar.playerId == thisMapData.playerId) {
						Debugger.Log("Map::DoSpawnUnits", "No .avatar found for map data, setting to one found in .avatars array");
						thisMapData.avatar = avatar;
					}

					// forceAdd is false, so avatars that belong neither to this map's owner nor to
					// this map go to the transporter and come back null.
					AvatarObject avatarObject = AddAvatar(avatar, true, false);
					if(avatarObject != null) {
						avatarObject.SetHasDeployed();
						avatarObject.ShowTooltip();
					}
				}
			} else if(thisMapData.avatar == null) {
				Debugger.Warning("Map::DoSpawnUnits", "No avatar for the current map. Could be a mistake");
			} else {
				AvatarObject avatarObject = AddAvatar(thisMapData.avatar, true, false);
				if(avatarObject != null) {
					avatarObject.SetHasDeployed();
					avatarObject.ShowTooltip();
				}
			}

			SetLoadedType("unit");
			SetLoadedType("avatar");
			GameManager.UI.SetLoadingText("@gameLoading", 80f);

			SimpleProfile.Pop();
			SimpleCoroutine.Start(DoTileMapStep());
			yield break;
		}

		private static IEnumerator DoTileMapStep() {
			// Built without movement rules, so it is the plain occupancy map that later steps and
			// queries read.
			UpdateTileMap(false);

			// Runs after all objects exist, so each traveller's object-beneath and each wall's
			// joins can see their neighbours.
			foreach(GridObject gridObject in gridObjectArray) {
				TravellingObject traveller = gridObject as TravellingObject;
				if(traveller != null) {
					traveller.ResetObjectBeneath();
				}

				if(gridObject is WallObject) {
					Vector2 objPos = gridObject.GetPos();
					WallManager.UpdateTiles((int)objPos.x, (int)objPos.y, true);
				}
			}

			GameManager.UI.SetLoadingText("@gameLoading", 85f);
			SimpleCoroutine.Start(DoRecolourStep());
			yield break;
		}

		private static IEnumerator DoRecolourStep() {
			// Exactly one visit task key is checked for shared, training or other players' maps.
			// The local player's own ordinary map triggers none.
			if(IsSharedMap()) {
				TaskManager.CheckTasks("visitSharedMap", string.Empty, string.Empty);
			} else if(IsTrainingMap()) {
				TaskManager.CheckTasks("visitTrainingMap", string.Empty, string.Empty);
			} else if(!IsLocalPlayersMap()) {
				TaskManager.CheckTasks("visitPlayerMap", string.Empty, string.Empty);
			}

			GameManager.UI.SetLoadingText("@gameLoading", 86f);
			SimpleCoroutine.Start(DoCameraSceneStep());
			yield break;
		}

		private static IEnumerator DoPrecacheUI() {
			GameManager.UI.SetLoadingText("@gameLoading", 88f);

			// hasDonePrecache is static, so the disabled-service warning is logged at most once
			// per run, not once per map.
			if(!hasDonePrecache) {
				hasDonePrecache = true;
				if(!GameSettings.Services.abilityService) {
					Debugger.Warning("Services::AbilityService", "Disabled in Game Settings");
				}
			}

			GameManager.UI.SetLoadingText("@gameLoading", 100f);
			// Runs after the loading bar reaches 100, to release assets left over from the
			// previous map.
			Resources.UnloadUnusedAssets();
			yield break;
		}

		public static void BlockNextTransitionIn() {
			// A one-shot flag. The next DoMapTransition hides the loading screen instead of
			// playing the transition, then clears it.
			_shouldBlockTransitionIn = true;
		}

		private static IEnumerator DoMapTransition() {
			if(!_shouldBlockTransitionIn) {
				GameManager.TransitionIn(null);
			} else {
				GameManager.UI.ShowLoadingScreen(false);
			}

			_shouldBlockTransitionIn = false;
			AudioManager.Unmute();

			// The attack buffer opens only on other players' maps that are not visit-only.
			if(!IsVisitOnly() && !IsLocalPlayersMap()) {
				GameManager.UI.SetAttackBufferOpen(true, false);
			}

			EventManager.OnScenarioEvent(EventManager.FINISH_MAP_TRANSITION);

			if(IsTerritoryMap) {
				// On territory maps a recorded start time above 0 means a battle is already
				// running, so it is resumed.
				int startTime = GameManager.TerritoryControl.GetStartTime();
				if(startTime > 0) {
					GameManager.TerritoryControl.ContinueBattle();
				}
			} else if(IsLocalPlayersMap() || IsAllianceMap()) {
				// On own and alliance maps the last invader's timer ends at its start plus
				// offlineBattleTime. Example: a start of 1000 with 900 gives 1900.
				PlayerAttackInfoVO latestInvader = ThisMap.GetLastInvader();
				if(latestInvader != null) {
					GameManager.UI.ShowBattleTimer(latestInvader, latestInvader.lastInvasionStartTime + GameManager.SetupData.offlineBattleTime, true);
				}
			} else if(!LocalServer.IsLoaded() && !IsVisitOnly() && !HasShield()) {
				// An invasion still before lastInvasionTime keeps its timer. Otherwise the
				// scouting phase begins, with objectives, the mandatory attack countdown and the
				// camera tour of targets.
				PlayerAttackInfoVO localInvader = ThisMap.GetLocalInvader();
				if(localInvader != null && GameManager.GetTime() < localInvader.lastInvasionTime) {
					GameManager.UI.ShowBattleTimer(localInvader, localInvader.lastInvasionStartTime + GameManager.SetupData.offlineBattleTime, true);
				} else {
					GameManager.UI.ShowObjectives(true);
					StartMandatoryAttackTimer();
					ZoomToTargets();
				}
			}

			// Attack zones show only on other players' non-territory maps.
			if(!IsLocalPlayersMap() && !IsTerritoryMap) {
				ShowAttackZones(true);
			} else {
				ShowAttackZones(false);
			}

			// Waits one frame so the alert-mode update below sees the objects spawned this load.
			yield return new WaitForEndOfFrame();

			GameManager.UpdateAlertMode();
			bool isAlertMode = GameManager.IsAlertMode();
			bool isLocalMap = IsLocalPlayersMap();

			if(isLocalMap) {
				if(isAlertMode) {
					if(GetEncounterUnitCount() == 0) {
						PlayerAttackInfoVO invasion = thisMapData.GetLastInvader();
						int defenseDeployed = invasion.defensePopulationDeployed;
						int defensePopulation = GameManager.Population.GetDefenseAmount();
						// If no encounter units remain while the base is under alert, defence
						// population is reset to what the invasion deployed, and the difference is
						// recorded as lost.
						int populationDiff = defenseDeployed - defensePopulation;
						// Example: 10 deployed by the invasion and a current amount of 6 set
						// defence back to 10 and record 4 as lost.
						GameManager.Population.SetDefenseAmount(defenseDeployed);
						GameManager.Population.AddLostDefense(populationDiff);
					}
				} else if(!GameManager.IsInWalkthrough()) {
					if(GameManager.DoObjectsNeedRepair(true)) {
						GameManager.ShowRepairDialog(-1f, true);
					}

					ActionManager.UpdateMapCrateSystem(ThisMap);
					GameManager.GetNewsStories();

					UpgradableObject barracks = GameManager.GetDependencyGridObject("unit") as UpgradableObject;
					if(barracks != null) {
						GameManager.UI.ShowUnitUnlockedDialog(barracks.GetUpgradeLevel());
					}
				}

				// The barracks tooltip shows when the transporter is empty and minimum population
				// is met, whatever the alert state.
				if(GameManager.GetTransporterUnits().Length == 0 && GameManager.HasMinPopulation()) {
					GridObject barracks = GameManager.GetDependencyGridObject("unit");
					if(barracks != null) {
						GameManager.UI.ShowToolTip(barracks);
					}
				}
			} else if(!IsTerritoryMap && isAlertMode && !ScenarioManager.IsActive() && !ThisMap.HasLocalInvader()) {
				// A visitor on an enemy map under alert, with no invasion of its own, is sent home
				// with a popup when no encounter units remain. Otherwise the server is asked to
				// finish the encounter.
				if(encounterUnitCount == 0) {
					GameManager.UI.ShowGenericPopup("@baseAlertKickTitle", "@baseAlertKick", "BASE_ALERT_KICK", false);
					GameManager.GoToLocalMap();
				} else {
					ActionManager.DoRequestFinishEncounter();
				}
			}

			// Raised last, after every object and UI state above is in place.
			ScenarioManager.LogicEvent("OnMapLoad", null, true);
			yield break;
		}

		public static int GetEncounterUnitCount() { return encounterUnitCount; }

		/// <summary>
		/// The count is clamped at 0. When it first drops to zero, an encounter-ended event fires,
		/// and any timed-out invasion is removed and announced.
		/// </summary>
		public static void UpdateEncounterUnitCount(int delta) {
			// Example: a count of 2 with delta -3 clamps to 0, and since it was above zero the
			// encounter-ended event fires. Any call that leaves the count at 0, even one that
			// starts there, then tries to remove invader "0".
			bool hadUnits = encounterUnitCount > 0;
			encounterUnitCount = Mathf.Max(encounterUnitCount + delta, 0);

			if(encounterUnitCount != 0) {
				return;
			}

			if(hadUnits) {
				EventManager.OnScenarioEvent(EventManager.ENCOUNTER_ENDED);
			}

			PlayerAttackInfoVO invader = ThisMap.RemoveInvader("0", InvasionEndType.Timeout, false, true, 0f);
			if(invader == null) {
				return;
			}

			// A non-null result means an invader "0" entry was removed, and that removal is
			// reported as a battle timeout.
			EventManager.OnScenarioEvent(EventManager.BATTLE_TIMEOUT, invader);
		}

		public static int GetLocalUnitCount() {
			return localUnitCount;
		}

		public static void UpdateLocalUnitCount(int delta) {
			// Clamped at 0, so extra decrements cannot push the count negative.
			localUnitCount = Mathf.Max(localUnitCount + delta, 0);
		}

		public static int GetUnitCount(string playerId, bool includeAvatar = false) {
			int count = 0;
			// Reads the dictionary, so only the object last stored under each client id is
			// counted. Dead objects never count, and avatars count only when includeAvatar is set.
			foreach(GridObject gridObject in gridObjectList.Values) {
				if(gridObject.GetPlayerId() == playerId && !gridObject.IsDead()) {
					if(gridObject.GetCoreType() == "unit") {
						count++;
					} else if(includeAvatar && gridObject.GetCoreType() == "avatar") {
						count++;
					}
				}
			}
			return count;
		}

		public static bool CanLocalPlayerAttack() {
			// Own and alliance maps are never blocked by the invasion cooldown.
			if(IsLocalPlayersMap() || IsAllianceMap()) {
				return true;
			}

			PlayerAttackInfoVO localInvader = ThisMap.GetLocalInvader();
			// Attacking is blocked until attackCooldownPeriod seconds after the last invasion.
			// Example: an invasion at 1000 with a cooldown of 600 blocks until time 1600.
			if(localInvader != null && localInvader.lastInvasionTime > 0) {
				int lastInvasion = localInvader.lastInvasionTime;
				int cooldown = GameManager.SetupData.attackCooldownPeriod;
				int localTime = GameManager.GetTime();
				if(localTime < lastInvasion + cooldown) {
					return false;
				}
			}

			return true;
		}

		private static IEnumerator DoFinishMapLoad() {
			// Resource session data resets only when a different map was loaded, not on a reload
			// of the same one.
			if(wasDifferentMap) {
				ResourceManager.ResetSession();
			}

			EventManager.OnMapLoaded(ThisMap);
			EventManager.OnMapFinishLoad();
			GameController.PrintLoadTime();

			yield return new WaitForEndOfFrame();

			// A one-shot timer ten seconds after load runs quality auto-detection and sends device
			// info.
			new Timer(10, 1, delegate {
				GameManager.AutoDetectQualitySettings();
				ActionManager.DoRequestUpdateDeviceInfo();
			});

			if(thisAvatar != null) {
				// Renames the home avatar to the map owner's player name when PlayerManager knows
				// it.
				string playerName = PlayerManager.GetName(GetMapPlayerId());
				if(!string.IsNullOrEmpty(playerName)) {
					thisAvatar.PlayerAvatar.name = playerName;
				}
			}

			yield return new WaitForEndOfFrame();

			SimpleCoroutine.Start(DoMapTransition());
		}

		[System.Obsolete("This method is not used anymore.")]
		public static int GetBattleState() {
			return 0;
		}

		public static int GetThisAllianceId() {
			return ThisMap.allianceId;
		}

		public static string GetThisAvatarName() {
			// Fallback order: a localized default name when no map is loaded, then the avatar's
			// name, then the map's name.
			if(ThisMap == null) {
				return L.S("commanderName");
			}

			if(ThisMap.avatar != null) {
				return ThisMap.avatar.name;
			}

			return ThisMap.name;
		}

		private static IEnumerator DoCameraSceneStep() {
			GameManager.UI.SetLoadingText("@gameLoading", 87f);
			// hasMapData turns true here, before the refresh calls below. RefreshStaticObjects and
			// RefreshGroundTiles with true only run when it is set.
			hasMapData = true;

			GameManager.Camera.SetPos(new Vector2(ThisMap.posX, ThisMap.posY));
			// Own maps start at the normal view size. Other maps start fully zoomed out.
			if(IsLocalPlayersMap()) {
				GameManager.Camera.SetFOV(GameManager.Camera.StartViewSize);
			} else {
				GameManager.Camera.SetFOV(GameManager.Camera.MaxViewSize);
			}
			GameManager.Camera.SetAngle(ThisMap.cameraAngle);

			ActionManager.DoRequestGetShopData(true);
			ActionManager.DoQueuedActions();

			yield return new WaitForEndOfFrame();

			GameManager.GetTimeDataNow();
			GameManager.UnloadNextFrame();
			GameManager.DoUpdateNextUnitSlot();

			yield return new WaitForEndOfFrame();

			ActionManager.ClearEncounterTimers();
			// The encounter is processed once and then cleared from the map data, so a later
			// reload of the same data does not replay it.
			if(thisMapData.playerEncounter != null) {
				ActionManager.ProcessPlayerEncounterVO(thisMapData.playerEncounter);
				thisMapData.playerEncounter = null;
			}

			// The combines are spread over separate frames, border first, then static objects,
			// then ground, so no single frame does all the merging.
			CombineMeshes(borderParent, true);

			yield return new WaitForEndOfFrame();

			RefreshStaticObjects(true);

			yield return new WaitForEndOfFrame();

			RefreshGroundTiles(true);

			yield return new WaitForEndOfFrame();

			SetBorderColor();

			yield return new WaitForEndOfFrame();

			// The precache and finish coroutines are both started here and run alongside each
			// other.
			SimpleCoroutine.Start(DoPrecacheUI());
			SimpleCoroutine.Start(DoFinishMapLoad());
		}

		public static void SetUpgradeDependency(UpgradableObject upgradable) {
			upgradeDependency = upgradable;
		}

		public static UpgradableObject GetUpgradeDependency() {
			return upgradeDependency;
		}

		public static int GetUpgradeDependencyLevel() {
			// With no dependency set the level counts as 1.
			if(upgradeDependency != null) {
				return upgradeDependency.GetUpgradeLevel();
			}
			return 1;
		}

		public static bool HasLoadedType(string type) {
			// False before any map has loaded, when the table is still null, and for types not yet
			// announced.
			return loadedTypes != null && loadedTypes.ContainsKey(type) && loadedTypes[type];
		}

		public static void SetLoadedType(string type) {
			// Needs loadedTypes to exist. LoadMapFromVO creates it on the first load of a
			// different map.
			loadedTypes[type] = true;
			EventManager.OnScenarioEvent(EventManager.MAP_TYPE_LOADED, type);
		}

		public static void LoadMapFromVO(PlayerMapDataVO vo) {
			SimpleProfile.Push("LoadMapFromVO", false);

			if(vo.allianceStats != null) {
				GameManager.SetAllianceStats(vo.allianceStats);
			}

			ColumnRow mapSize = new ColumnRow(vo.numCols, vo.numRows);
			// The border size is written into the shared settings before sizes are derived.
			// GameUtil border checks use it.
			GameSettings.Read.borderSize = vo.attackBorder;
			// A reload of the same map skips grid setup and spawning and just hides the loading
			// screen.
			wasDifferentMap = !IsSameAsCurrentMap(vo.id);

			// The full grid includes the attack border on both sides. Example: 30 columns with a
			// border of 5 gives 40.
			int sizeX = mapSize.column + vo.attackBorder * 2;
			int sizeY = mapSize.row + vo.attackBorder * 2;

			if(wasDifferentMap) {
				isHqDestroyed = false;
				SetupMapTiles(sizeX, sizeY);

				if(loadedTypes == null) {
					loadedTypes = new Dictionary<string, bool>();
				} else {
					loadedTypes.Clear();
				}
			}

			// The player list, invaders, unit counters and thisMapData are updated even on a
			// same-map reload. Only the work after the early return below is skipped.
			if(PlayerManager.IsLocalPlayer(vo.playerId)) {
				playerMapData = vo;
			}

			encounterUnitCount = 0;
			localUnitCount = 0;
			thisMapData = vo;
			_isTerritoryMap = vo.IsTerritoryControl();

			if(vo.players == null) {
				Debugger.Error("Map::LoadMapFromVO", "PlayerMapDataVO.players has arrived null for some reason.");
			} else {
				foreach(MapPlayerVO player in vo.players) {
					PlayerManager.AddPlayer(player);
				}
			}

			if(vo.invasionData != null) {
				foreach(PlayerAttackInfoVO invasion in vo.invasionData) {
					// Allied invasions and invader "0" are not recorded as invaders.
					if(!invasion.isAlly && invasion.playerId != "0") {
						vo.AddInvader(invasion);
					}
				}
			}

			if(!wasDifferentMap) {
				GameManager.UI.ShowLoadingScreen(false);
				return;
			}

			// Server population is applied on territory maps, on the local player's own map and
			// during the walkthrough. Only the last two also reset silo capacity and dependency
			// levels.
			if(vo.IsTerritoryControl()) {
				GameManager.Population.SetAmount(vo.population);
				GameManager.Population.SetDefenseAmount(vo.defensePopulation);
				Debugger.Log("Info::Population", "The population value sent from the server is: " + vo.population);
			} else if(IsLocalPlayersMap() || GameManager.IsInWalkthrough()) {
				GameManager.Population.SetAmount(vo.population);
				GameManager.Population.SetDefenseAmount(vo.defensePopulation);
				Debugger.Log("Info::Population", "The population value sent from the server is: " + vo.population);
				ResourceManager.ResetSiloCapacity();
				GameManager.ResetDependencyLevels();
			}

			// A fixed start position until DoCameraSceneStep moves the camera to the map's posX
			// and posY.
			GameManager.Camera.SetPos(new Vector2(14f, 14f));
			GameManager.RestartNextGetTimeData();
			GameManager.ClearDependencyObjects();
			GameManager.ClearTrainingQueue();
			GameManager.ResetBuildingCount();
			GameManager.ResetAlertMode();
			GameManager.SetBoostsUsed(vo.globalResupplyCount);
			GameManager.UI.ShowBattleDialog(false);
			GameManager.UI.SetLoadingText("@gameLoading", 60f);

			SimpleCoroutine.Start(DoSpawnContributors());

			// An explicit surround name on the map wins. Territory maps next try a configured
			// surround for their size, and everything else loads one by size.
			if(string.IsNullOrEmpty(vo.surround)) {
				if(vo.IsTerritoryControl()) {
					MapSurround surround = GameSettings.Prefabs.GetMapSurround(sizeX, sizeY);
					if(surround == null) {
						mapSurround = PrefabManager.LoadSurround(sizeX, sizeY);
					} else {
						mapSurround = PrefabManager.LoadSurround(surround.name);
					}
				} else {
					mapSurround = PrefabManager.LoadSurround(sizeX, sizeY);
				}
			} else {
				mapSurround = PrefabManager.LoadSurround(vo.surround);
			}

			if(mapSurround != null) {
				mapSurround.name = "MapSurround";
				// The -0.5 offset lines the surround up with tile edges, as for the attack zones.
				mapSurround.transform.position = new Vector3(-0.5f, 0f, -0.5f);
				UpdateSurroundMaterial();
			}

			ShowAttackZones(false);
			StartClearDeadTimer();
			// Resetting didLastHaveShield makes Update raise a shield event on the first frame
			// after load if the map is shielded.
			didLastHaveShield = false;
			hasMapData = false;

			EventManager.OnScenarioEvent("LoadMapFromVO", vo);
			GameManager.UI.EnableButtons(false);

			if(vo.IsTerritoryControl()) {
				// Territory control entry runs last, after the spawn chain has been started.
				GameManager.TerritoryControl.Enter(vo);
			}

			SimpleProfile.Pop();
		}

		/// <summary>
		/// Calling this again while the timer exists pushes the next clear of the dead back instead
		/// of adding a second timer.
		/// </summary>
		public static void StartClearDeadTimer() {
			if(clearDeadTimer != null) {
				// Delay is given clearDeadDelay again, so repeated calls keep pushing the sweep
				// back.
				clearDeadTimer.Delay(GameSettings.Read.clearDeadDelay, false);
				return;
			}

			clearDeadTimer = new Timer(GameSettings.Read.clearDeadDelay, 0, ClearDeadFromMap);
		}

		public static void LoadCampaignMap(string campaignName) {
			// The nesting sets the order: transition out, then leave the server room, then load
			// the campaign scenario.
			GameManager.TransitionOut(delegate {
				GameManager.Server.DoRequestLeaveRoom(delegate {
					SingleplayerCampaign campaign = new SingleplayerCampaign();
					campaign.SetCampaign(campaignName);
					ScenarioManager.Load(campaign);
				});
			});
		}

		public static void LoadTransition(PlayerMapDataVO vo) {
			// The map itself is loaded only once the outgoing transition calls back.
			GameManager.TransitionOut(delegate {
				vo.LoadMap();
			});
		}

		public static bool DoClearGridObjects() {
			// Returns true when at least one object agreed to be cleared.
			List<GridObject> objects = GetGridObjects();
			bool hasCleared = false;
			AudioClip clearSound = null;

			// Goes backwards because OnClearFromMap may remove the object from this same list.
			for(int i=objects.Count - 1; i>=0; i--) {
				GridObject gridObject = objects[i];
				if(gridObject != null && gridObject.OnShouldClear()) {
					gridObject.OnClearFromMap();
					hasCleared = true;

					if(gridObject is TravellingObject) {
						clearSound = (gridObject as TravellingObject).teleportOutSound;
					}
				}
			}

			// At most one clear sound plays per sweep, taken from the last teleported traveller.
			if(clearSound != null) {
				AudioManager.Play(clearSound, SoundType.Effects);
			}

			return hasCleared;
		}

		public static void ClearDeadFromMap() {
			// No sweep runs before the map has loaded, while the base is under alert or during the
			// walkthrough. Otherwise the server is asked to clear all dead.
			if(!HasMapData() || GameManager.IsAlertMode()) {
				return;
			}

			if(GameManager.IsInWalkthrough()) {
				return;
			}

			ActionManager.DoRequestClearAllDead();
		}

		public static bool IsOwnerOnline() {
			return ThisMap.isOwnerOnMap;
		}

		public static void RemoveSurroundings() {
			// Destroy is deferred to the end of the frame by Unity, but the reference is dropped
			// at once.
			GameObject.Destroy(mapSurround);
			mapSurround = null;
		}

		//HACK
		private static CrateObject activeCrate;
		private static Timer mandatoryAttackTimer;
		private static Timer committedAttackTimer;

		private static Timer refreshStaticTimer;
		private static Dictionary<string,bool> loadedTypes;
		/// <summary>
		/// Keyed by GameObject instance id. SetupMapTiles replaces it with an empty table for each
		/// new map.
		/// </summary>
		private static Dictionary<int, GameObject> doNotCombineList;
		/// <summary>
		/// Silos grouped by resource name, filled by AddSiloCapacity(SiloObject).
		/// </summary>
		private static Dictionary<string,List<SiloObject>> _siloList;
		/// <summary>
		/// Sum of silo maximum capacity per resource.
		/// </summary>
		private static Dictionary<string,int> _siloCapacities;

		/// <summary>
		/// Lets an object opt out of mesh combining, for example while it changes on its own. The
		/// renderer state is set here because CombineMeshes only turns renderers off.
		/// </summary>
		public static void SetShouldCombine(MeshFilter filter, bool shouldCombine, bool enableRenderer = false) {
			// doNotCombineList must exist, so this only works after SetupMapTiles.
			GameObject go = filter.gameObject;
			int id = go.GetInstanceID();
			if(shouldCombine) {
				doNotCombineList.Remove(id);
			} else {
				doNotCombineList[id] = go;
			}

			// The renderer is set to enableRenderer in both cases. With the default false, an
			// object opted back in stays hidden until the next CombineMeshes merges it.
			filter.GetComponent<Renderer>().enabled = enableRenderer;
		}

		/// <summary>
		/// Merges every active child mesh not listed in doNotCombineList into the parent's own
		/// mesh. It uses the material of the first mesh included, so all children should share one
		/// material.
		/// </summary>
		private static void CombineMeshes(GameObject parent, bool evenInactive = true) {
			// The parent's own MeshFilter and MeshRenderer are created on first use and hold the
			// merged result.
			MeshFilter filter = parent.GetComponent<MeshFilter>();
			if(filter == null) {
				filter = parent.AddComponent<MeshFilter>();
			}

			MeshRenderer renderer = parent.GetComponent<MeshRenderer>();
			if(renderer == null) {
				renderer = parent.AddComponent<MeshRenderer>();
			}
			
			// When evenInactive is true, inactive children are also returned here. The
			// activeInHierarchy check below still skips them.
			MeshFilter[] filters = parent.GetComponentsInChildren<MeshFilter>(evenInactive);
			List<CombineInstance> combine = new List<CombineInstance>();

			// Index into filters of the first child taken. Its material becomes the merged mesh's
			// material.
			int matIndex = -1;
			
			for(int i=0; i<filters.Length; i++) {
				MeshFilter mf = filters[i];
				GameObject go = mf.gameObject;
				int id = go.GetInstanceID();
				if(mf.sharedMesh == null) {
					continue;
				}

				// Skips the parent's own filter, so an earlier merged mesh is not fed back into
				// the new one.
				if(mf.Equals(filter)) {
					continue;
				}

				if(doNotCombineList.ContainsKey(id)) {
					continue;
				}

				if(!go.activeInHierarchy) {
					continue;
				}

				if(matIndex == -1) {
					matIndex = i;
				}

				CombineInstance ci = new CombineInstance();
				ci.mesh = mf.sharedMesh;
				ci.transform = mf.transform.localToWorldMatrix;
				combine.Add(ci);
				// The child renderer is hidden so the merged copy is not drawn twice.
				mf.GetComponent<Renderer>().enabled = false;
			}

			// If no child qualified, the parent renderer is turned off. This stops a stale
			// combined mesh from showing.
			if(matIndex == -1) {
				filter.GetComponent<Renderer>().enabled = false;
				return;
			}

			// CombineMeshes merges submeshes by default, so the result has one submesh and takes a
			// single material.
			filter.mesh.CombineMeshes(combine.ToArray());

			filter.GetComponent<Renderer>().sharedMaterial = filters[matIndex].GetComponent<Renderer>().sharedMaterial;
			filter.GetComponent<Renderer>().enabled = true;
			
		}

		public static bool IsEverythingDestroyed() {
			// Three stars count as everything destroyed without scanning objects.
			if(GetStarsAwarded() == 3) {
				return true;
			}

			foreach(GridObject gridObject in gridObjectArray) {
				// Only live objects with IsOnHomeMap true are checked. Any such silo, factory or
				// unit remaining means the base is not yet destroyed.
				if(!gridObject.IsOnHomeMap() || gridObject.IsDead()) {
					continue;
				}

				if(gridObject is SiloObject) {
					return false;
				} else if(gridObject is FactoryObject) {
					return false;
				} else if(gridObject is UnitObject) {
					return false;
				}
			}

			return true;
		}

		public static void AddGroundTile(Vector2 position, bool isNotBorderTile = true) {
			bool highSpec = SettingsManager.GetBool("highSpec");

			// Returns quietly before SetupMapTiles has created the arrays, or after ClearMapTiles
			// has dropped them.
			if(groundTiles == null || borderTiles == null) {
				return;
			}
			
			// FindGroundTile floors the position, so two positions in the same cell count as a
			// duplicate.
			if(FindGroundTile(position)) {
				Debugger.Warning("MapManager::AddGroundTile", "Attempt to add a Ground Tile at " + position + " where a Ground Tile already exists!");
				return;
			}

			GameObject groundObj = null;
			bool offset = true;
			int parentType = 0;
			
			if(isNotBorderTile) {
				string name;
				
				// The highSpec setting picks the detailed or simple ground prefab. Both go under
				// groundParent, which DoGroundTileRefresh merges.
				if(highSpec) {
					name = "Ground";
				} else {
					name = "GroundSimple";
				}
				
				groundObj = PrefabManager.LoadScenery(name);
				if(groundObj != null) {
					groundObj.name = name;
				}

				// This test is always true for the two names chosen above, so parentType is 1
				// here.
				if(name == "Ground" || name == "GroundSimple") {
					parentType = 1;
				} else {
					parentType = 2;
				}
			} else {
				groundObj = PrefabManager.LoadGameLogic("Markers/Border");
				if(groundObj != null) {
					groundObj.name = "Border";
				}
			}
			
			if(groundObj == null) {
				return;
			}

			if(parentType == 2) {
				groundObj.transform.parent = territoryParent.transform;
			} else if(parentType == 1) {
				groundObj.transform.parent = groundParent.transform;
			} else {
				groundObj.transform.parent = borderParent.transform;
			}
			
			GroundTile tile = groundObj.GetComponent<GroundTile>();
			if(tile != null && isNotBorderTile) {
				int x = Mathf.FloorToInt(position.x);
				int y = Mathf.FloorToInt(position.y);
				
				if(!offset) {
					tile.transform.position = GameUtil.XYToWorld(position, 0);
				} else {
					tile.SetOffset(position);
				}
				// Tiles are stored under floored cell coordinates. Positions must already be
				// within the map arrays.
				groundTiles[x, y] = tile;
			} else {
				// Reached for border tiles and for ground prefabs with no GroundTile. Either kind
				// must carry a BorderMarker or it is left unregistered.
				BorderMarker marker = groundObj.GetComponent<BorderMarker>();
				
				int x = Mathf.FloorToInt(position.x);
				int y = Mathf.FloorToInt(position.y);
				
				if(marker == null) {
					Debugger.Error("Map::AddGroundTile", groundObj.name + " has no BorderMarker script");
					return;
				}
				
				if(tile != null) {
					tile.SetOffset(position);
				} else {
					// Border markers without a GroundTile sit 0.02 above ground level so they draw
					// over it.
					groundObj.transform.position = GameUtil.XYToWorld(position, 0.02f);
				}
				borderTiles[x, y] = marker;
			}
		}

		public static Vector3 LastCratePos { get; private set; }

		public static CrateObject GetCrateObject() {
			return activeCrate;
		}

		public static void SpawnCrate() {
			// A still-valid crate is failed first, even when the alert check below stops a new one
			// from spawning.
			if(activeCrate != null && activeCrate.IsValid()) {
				activeCrate.MissedDeadline();
			}

			if(GameManager.IsAlertMode()) {
				Debugger.Warning("Map::SpawnCrate", "Can not spawn a crate while local player is under attack!");
				return;
			}

			Debugger.Warning("Map::SpawnCrate", "Spawning a new crate at a free location on the map...");

			List<Vector2> freePositions = new List<Vector2>();

			// Collects every non-border cell with nothing on it. The crate's position is then
			// picked at random from these.
			for(int x=0; x<GameSettings.Read.mapSizeX; ++x) {
				for(int y=0; y<GameSettings.Read.mapSizeY; ++y) {
					Vector2 cellPos = new Vector2(x, y);
					if(cellPos.IsPositionInBorder()) {
						continue;
					}

					if(GetObjectAtPos<GridObject>(x, y)) {
						continue;
					}

					freePositions.Add(cellPos);
				}
			}

			if(freePositions.Count == 0) {
				Debugger.Error("Action::HandleCrateSpawn", "Cannot spawn a crate with no empty positions on the map!");
				return;
			}
			
			// Each free non-border cell has the same chance of being picked.
			Vector2 playablePos = freePositions[GameUtil.GetRandom(0, freePositions.Count - 1)];
			CrateObject prefab = GameSettings.Prefabs.crateObject;
			ColumnRow pos = playablePos.ToColRow();
			
			// The crate's data is built on the client with fixed ids. It is owned by the local
			// player and tied to this map's unique id.
			PlayerGridObjectVO playerData = new PlayerGridObjectVO();
			GridObjectVO coreData = new GridObjectVO();
			
			playerData.id = "13338";
			playerData.health = 10;
			playerData.playerId = PlayerManager.GetLocalPlayerId();
			playerData.playerMapId = GetThisUniqueId();
			playerData.colPosition = pos.column;
			playerData.rowPosition = pos.row;
			
			coreData.name = "DeployCrate";
			coreData.numCols = 1;
			coreData.numRows = 1;
			coreData.id = "13337";
			
			activeCrate = GameObject.Instantiate(prefab) as CrateObject;
			activeCrate.SetCoreData(coreData);
			activeCrate.SetPlayerData(playerData);
			LastCratePos = activeCrate.GetPositionFX();

			activeCrate.Deploy();
			// Added with a tile-map update, so the crate occupies its cell at once and
			// GetObjectAtPos finds it.
			AddGridObject(activeCrate, true);

			GameManager.Camera.TweenTo(playablePos);
			GameManager.UI.ShowToolTip(activeCrate);
		}


		public static void DestroyCrate() {
			Debugger.Warning("Map::DestroyCrate", "Destroying the current crate on the map...");
			if(activeCrate != null) {
				// The crate is failed before the reference is dropped, so it can run its own
				// removal.
				activeCrate.MissedDeadline();
				activeCrate = null;
			}
		}

		public static List<GridObject> GetObjectsBetween(GridObject start, GridObject end) {
			// endPoint starts as end's position and moves to the first footprint tile of end that
			// start can see. Large targets are thus measured to their nearest visible edge rather
			// than their anchor tile.
			Vector2 endPoint = end.GetPos();
			List<GridObject> objectsBetween = new List<GridObject>();
			Vector2 startPoint = start.GetPos();
			
			int minDist = 0;
			List<Vector2i> posList = end.GetTileList();
			int len = posList.Count;
			Vector2i tilePos = null;
			Vector2 checkPos = Vector2.zero;
			int checkDist = 0;
			for(int i=0; i<len; ++i) {
				tilePos = posList[i];
				checkPos = new Vector2(tilePos.x, tilePos.y);
				checkDist = start.Distance(checkPos);
				if(start.CanSeeTarget(checkPos, end)) {
					if(minDist == 0 || checkDist < minDist) {
						endPoint = checkPos;
						minDist = checkDist;
						break;
					}
				}
			}
				
			GridObject checkObject = null;
				
			// The line includes both ends, so start and end themselves appear when they are in the
			// tile map. An object covering several line cells is added once per cell in this
			// overload.
			List<Vector2i> checkPoints = CalculateLineOfSight(startPoint, endPoint);
			len = checkPoints.Count;
			Vector2i checkPoint = null;
			for(int j=0; j < len; ++j) {
				checkPoint = checkPoints[j];
				checkObject = GetObjectAtPos<GridObject>(checkPoint.x, checkPoint.y);
				if(checkObject != null) {
					objectsBetween.Add(checkObject);
				}
			}
			return objectsBetween;
		}

		public static List<GridObject> GetObjectsBetween(Vector2 startPoint, Vector2 endPoint) {
			// Unlike the overload above, this one adds each object only once, however many line
			// cells it covers.
			List<GridObject> objectsBetween = new List<GridObject>();
			GridObject checkObject = null;
				
			List<Vector2i> checkPoints = CalculateLineOfSight(startPoint, endPoint);
			int len = checkPoints.Count;
			Vector2i checkPoint = null;
			for(int i=0; i< len; ++i) {
				checkPoint = checkPoints[i];
				checkObject = GetObjectAtPos<GridObject>(checkPoint.x, checkPoint.y);
				if(checkObject != null && !objectsBetween.Contains(checkObject)) {
					objectsBetween.Add(checkObject);
				}
			}

			return objectsBetween;
		}

		public static List<Vector2i> CalculateLineOfSight(Vector2 startPoint, Vector2 endPoint) {
			return CalculateLineOfSight(Vector2i.From(startPoint), Vector2i.From(endPoint));
		}

		public static List<Vector2i> CalculateLineOfSight(Vector3 startPoint, Vector3 endPoint) {
			// World positions are converted to grid coordinates first.
			return CalculateLineOfSight(Vector2i.From(startPoint.WorldToXY ()), Vector2i.From(endPoint.WorldToXY ()));
		}

		public static void SetCameraPosition(Vector2 position) {
			// Only logs an error when no camera controller is set.
			CameraController controller = GameManager.Camera;
			if(controller != null) {
				controller.SetPos(position);
				return;
			}
			Debugger.Error("Map::SetCameraPosition", "No Camera found for GameManager. Ensure a camera exists");
		}

		/// <summary>
		/// Walks the grid cells crossed by the segment from startPoint to endPoint, both ends
		/// included. Each step moves one cell along x or y, so the list holds 1 + |dx| + |dy|
		/// cells. Example: (0,0) to (2,1) gives (0,0),(1,0),(1,1),(2,1).
		/// </summary>
		public static List<Vector2i> CalculateLineOfSight(Vector2i startPoint, Vector2i endPoint) {
			// Bresenham-style stepping on integers only, so no rounding can drift off the line.
			List<Vector2i> points = new List<Vector2i>();
			
			// When the ends share an axis the direction is -1, but that delta is 0 so the axis is
			// never stepped.
			int xDir = endPoint.x > startPoint.x ? 1 : -1;
			int yDir = endPoint.y > startPoint.y ? 1 : -1;
			
			int dx = System.Math.Abs(endPoint.x - startPoint.x);
			int dy = System.Math.Abs(endPoint.y - startPoint.y);
			
			int x = startPoint.x;
			int y = startPoint.y;
			
			// The error term compares how far the line has gone along x with how far it has gone
			// along y. Its sign picks which axis to step next.
			int error = dx - dy;
			
			int n = 1 + dx + dy;

			// The deltas are doubled after n is counted, so the error term stays an integer while
			// its sign still follows the true line.
			dx *= 2;
			dy *= 2;
			
			for(; n > 0; --n) {
				points.Add(new Vector2i(x, y));
				
				if(0 < error) {
					x += xDir;
					error -= dy;
				} else if(error < 0) {
					y += yDir;
					error += dx;
				} else {
					// corner case, go diagonally
					x += xDir;
					y += yDir;
					
					error -= dy;
					error += dx;
					// A diagonal step covers two of the counted cells at once, so n drops by one
					// more. Example: (0,0) to (1,1) starts with error 0, steps straight to (1,1)
					// and returns two cells.
					--n;
				}
			}
			return points;
		}

		public static void SetUnitMoveMarkerPos(Vector3 position) {
			// The marker grows from flat to full size over 0.3 s. After a 1 s pause it shrinks
			// over 0.3 s and is handed back through PrefabManager.Destroy.
			GameObject unitMoveMarker = PrefabManager.PoolGameLogic("HUD/ColorSelector");
			unitMoveMarker.transform.parent = mapParent.transform;
			unitMoveMarker.transform.position = position;
			unitMoveMarker.transform.localScale = new Vector3(1, 0, 1);

			Transform moveTransform = unitMoveMarker.transform;
			Vector3 targetScale = Vector3.one;
			
			var moveMarkerTween = new SimpleTween();
			// whileAlive ties each tween to the marker object.
			moveMarkerTween.whileAlive = unitMoveMarker;
			moveMarkerTween.easeType = LeanTweenType.easeInOutSine;
			moveMarkerTween.Run(0.3f, moveTransform.localScale, targetScale, delegate(Vector3 value) {
				moveTransform.localScale = value;
			});
			moveMarkerTween.onComplete = delegate {
				targetScale = Vector3.zero;
				
				moveMarkerTween = new SimpleTween();
				moveMarkerTween.whileAlive = unitMoveMarker;
				moveMarkerTween.onComplete = delegate {
					PrefabManager.Destroy("GameLogic", unitMoveMarker);
					moveMarkerTween = null;
				};
				
				moveMarkerTween.easeType = LeanTweenType.easeInOutSine;
				moveMarkerTween.delay = 1f;
				moveMarkerTween.Run(0.3f, moveTransform.localScale, targetScale, delegate(Vector3 value) {
					moveTransform.localScale = value;
				});
			};
		}

		public static void AddTerrainTile(Vector2 position, TerrainObject terrainObject) {
			// Out-of-range positions and calls before the arrays exist are ignored.
			if(position.IsOutOfRange() || terrainObjects == null) {
				return;
			}
			
			string type = terrainObject.GetCoreName();
			int x = Mathf.FloorToInt(position.x);
			int y = Mathf.FloorToInt(position.y);
			
			// One static parent per terrain core name is made on first use. DoGroundTileRefresh
			// merges each into a single mesh.
			if(!terrainParents.ContainsKey(type)) {
				GameObject parent = new GameObject(type);
				parent.transform.parent = mapContainer.transform;
				parent.isStatic = true;
				terrainParents.Add(type, parent);
			}

			terrainObject.transform.parent = terrainParents[type].transform;
			terrainObjects[x, y] = terrainObject;
		}

		public static void RemoveTerrainTile(Vector2 position) {
			if(position.IsOutOfRange() || terrainObjects == null) {
				return;
			}
			
			int x = Mathf.FloorToInt(position.x);
			int y = Mathf.FloorToInt(position.y);
			
			// Only the lookup slot is cleared. The terrain object itself is untouched.
			terrainObjects[x, y] = null;
		}

		public static void ClearZoomTimers(bool clearList = false) {
			// With clearList true, an empty list is kept or created so ZoomToTargets can add to
			// it. With false the list is dropped, as ClearMapItems does.
			if(zoomTimers != null) {
				foreach(Timer timer in zoomTimers) {
					timer.Remove();
				}

				if(clearList) {
					zoomTimers.Clear();
				} else {
					zoomTimers = null;
				}
			} else {
				if(clearList) {
					zoomTimers = new List<Timer>();
				}
			}
		}

		public static void ZoomToTargets() {
			List<GridObject> targets = new List<GridObject>();
			HashSet<string> tracking = new HashSet<string>();

			// Cancels any tour still running before a new one is queued.
			ClearZoomTimers(true);

			foreach(GridObject obj in gridObjectArray) {
				SiloObject actualSilo = obj as SiloObject;
				// Only live resource silos with loot are shown, and the first silo for each
				// resource is added once. The second Add below adds it again, so the camera visits
				// it twice.
				if(actualSilo == null || !actualSilo.IsResourceSilo() || actualSilo.IsDead() || actualSilo.GetAvailableAmount() <= 0) {
					continue;
				}

				string productString = actualSilo.GetResource();
				if(!tracking.Contains(productString)) {
					tracking.Add(productString);
					targets.Add(obj);
				}

				SiloObject factory = obj as SiloObject;
				if(factory == null || factory.IsDead()) {
					continue;
				}

				targets.Add(obj);
			}

			float delay = 0.5f;

			// The home avatar, when present, is the last stop before the pull-back.
			AvatarObject avatar = MapManager.GetAvatar();
			if(avatar != null) {
				targets.Add(avatar);
			}

			foreach(GridObject obj in targets) {
				Vector2 targetPosition = obj.GetPos();
				// Each target gets its own camera stop, started 0.75 s after the one before,
				// beginning at 0.5 s. A final pull-back runs one second after the last stop.
				zoomTimers.Add(new Timer(delay, 1, delegate{
					GameManager.Camera.SetTweenSpeed(0.5f);
					GameManager.Camera.TweenTo(targetPosition);

					GameManager.Camera.SetTweenSpeed(0.5f);
					GameManager.Camera.TweenView(5f);
					GameManager.Camera.SetTweenSpeed(1);
					GameManager.Camera.TweenView(GameManager.Camera.MaxViewSize);
				}));

				delay += 0.75f;
			}

			// Example: three targets stop at 0.5, 1.25 and 2.0 s. delay ends the loop at 2.75, so
			// the pull-back fires at 3.75 s.
			delay += 1;
			zoomTimers.Add(new Timer(delay, 1, delegate{
				GameManager.Camera.SetTweenSpeed(1.5f);
				GameManager.Camera.TweenTo(90f);
				GameManager.Camera.TweenTo (new Vector2(17.5f, 20f));
				GameManager.Camera.TweenView(GameManager.Camera.VisitMapViewSize);
			}));
		}

		public static GridObject FindTerrainTile(Vector2 position) {
			if(position.IsOutOfRange() || terrainObjects == null) {
				return null;
			}
			
			int x = Mathf.FloorToInt(position.x);
			int y = Mathf.FloorToInt(position.y);
			
			return terrainObjects[x,y];
		}

		public static GroundTile FindGroundTile(Vector2 position) {
			if(position.IsOutOfRange() || groundTiles == null) {
				return null;
			}
			
			int x = Mathf.FloorToInt(position.x);
			int y = Mathf.FloorToInt(position.y);
			
			return groundTiles[x,y];
		}

		/// <summary>
		/// Alpha tiles count as no terrain, so ground tiles are still laid under them. AddTerrain
		/// likewise leaves the ground tile for alpha tiles.
		/// </summary>
		public static bool isCellTerrain(Vector2 position) {
			if(position.IsOutOfRange() || terrainObjects == null) {
				return false;
			}
			
			int x = Mathf.FloorToInt(position.x);
			int y = Mathf.FloorToInt(position.y);
			
			if(terrainObjects[x,y] == null || terrainObjects[x,y].isAlphaTile) {
				return false;
			}
			return true;
		}

		public static string GetLocalUniqueId() {
			return GameManager.PlayerData.mapId;
		}

		public static int GetThisAvatarId() {
			// A live avatar's id wins. Otherwise the map player's recorded avatar id is used, and
			// 0 when there is none.
			AvatarObject avatar = GetAvatar();
			if(avatar != null) {
				return avatar.GetCurrentAvatarId();
			}
			MapPlayerVO mapPlayer = PlayerManager.GetMapPlayer();
			if(mapPlayer != null) {
				return System.Convert.ToInt32(mapPlayer.avatarId);
			}

			Debugger.Log("Map::GetThisAvatarId", "No MapPlayerVO found for this map's owner");
			return 0;
		}

		public static string GetThisUniqueId() {
			// During a single-player campaign the campaign's map id replaces the map data id.
			SingleplayerCampaign campaign = SingleplayerCampaign.Get();
			if(campaign != null) {
				return campaign.MapId;
			}
			return thisMapData.id;
		}

		public static bool CanReachTargetPoint(TravellingObject traveller, Vector2 targetPos, int range = -1) {
			// Example: with range 4, a found path of cost 5 returns false while cost 4 returns
			// true. The movement grid is left rebuilt without a range limit, replacing whatever
			// grid was there before.
			Vector2 startPos = traveller.GetPos();
			int targX = GameUtil.FloorToInt(targetPos.x);
			int targY = GameUtil.FloorToInt(targetPos.y);
			// The traveller is set as the move-grid observer only while the ranged grid is built,
			// then cleared again.
			GameManager.SetMoveGridObserver(traveller);
			if(range > -1) {
				UpdateMovementGrid(traveller, range);
			} else {
				UpdateMovementGrid();
			}
			GameManager.SetMoveGridObserver(null);

			// The target cell is forced walkable for this one search, so an occupied target can
			// still be reached. Its old value is put back after the search, and the grid is then
			// rebuilt without the range limit.
			byte oldValue = GetMoveGridValue(targX, targY);
			SetMoveGridValue(targX, targY, PathValue.Moveable);

			Algorithms.PathFinderPoint startPoint = new Algorithms.PathFinderPoint((int)startPos.x, (int)startPos.y);
			Algorithms.PathFinderPoint endPoint = new Algorithms.PathFinderPoint(targX, targY);
			PathData pathData = PathFinderUtil.FindPath(startPoint, endPoint);
			
			SetMoveGridValue(targX, targY, oldValue);
			UpdateMovementGrid();

			// A totalCost of 0 or less means no path was found. With range -1 any found path
			// counts as reachable.
			if(pathData.totalCost > 0) {
				if(range == -1 || pathData.totalCost <= range) {
					return true;
				}
			}

			return false;
		}

		private static bool blockMoveGridUpdate = false;
		public static void BlockMoveGridUpdate(bool isBlocked) {
			// Only the no-argument UpdateMovementGrid checks this flag. The traveller overload
			// rebuilds regardless.
			blockMoveGridUpdate = isBlocked;
		}

		public static void UpdateMovementGrid(TravellingObject traveller, int range = -1, bool fullRange = false) {
			// With fullRange set and range -1, no square limit is applied at all.
			if(!fullRange && range == -1) {
				// The default range is 1.5 times max AP, rounded up. Example: max AP 5 gives a
				// range of 8.
				range = Mathf.CeilToInt(traveller.GetMaxAP() * 1.5f);
			}

			int width = GameSettings.Read.mapSizeX;
			int height = GameSettings.Read.mapSizeY;

			movementBlockers.Clear();
			// The tile map is rebuilt with movement-grid rules, and the old array is kept in
			// oldTileMap. RestoreTileMap at the end puts it back, so both calls must stay paired.
			UpdateTileMap(true);

			int i, j;
			Vector2 pos = traveller.GetPos();
			int posX = (int)pos.x;
			int posY = (int)pos.y;
			List<GridObject> objects = null;
			int count = 0;
			GridObject item = null;
			bool canWalk = true;

			// The grid is walked as one flat index over width*height cells. Example: with width
			// 40, check 85 gives i=5, j=2.
			for(int check=0; check<width*height; check++) {
				i = GameUtil.FloorToInt(check%width);
				j = GameUtil.FloorToInt(check/width);

				// Cells outside the traveller's square of half-size range are marked as obstacles.
				// This keeps pathfinding local to what the unit could reach.
				if(!fullRange) {
					// Example: a traveller at (10,10) with range 8 keeps cells 2 to 18 on each
					// axis, and everything else becomes an obstacle.
					if(i < posX - range || i > posX + range || j < posY - range || j > posY + range) {
						movementGrid[i,j] = PathValue.Obstacle;
						continue;
					}
				}

				if(i < 0 || i >= width || j < 0 || j > height) {
					movementGrid[i,j] = PathValue.Obstacle;
				} else if(!IsTileOccupied(i, j)) {
					movementGrid[i,j] = PathValue.Moveable;
				} else {
					objects = GetObjectsAtPos(i, j);
					canWalk = true;
					if(objects != null) {
						count = objects.Count;
						for(int z=0; z<count; z++) {
							item = objects[z];
							// Each object decides for this traveller. Any live object that refuses
							// blocks the cell, and dead objects never block.
							if(!item.IsDead() && !item.OnCanWalkHere(traveller, true)) {
								movementBlockers.Add(item);
								canWalk = false;
							}
						}
					}

					if(!canWalk) {
						movementGrid[i,j] = PathValue.Obstacle;
					} else {
						movementGrid[i,j] = PathValue.Moveable;
					}
				}
			}

			// The pathfinder reads this grid, so every FindPath after this call uses the state
			// built here.
			PathFinderUtil.SetMap(movementGrid);
			RestoreTileMap();
		}

		public static void UpdateMovementGrid() {
			// Builds the traveller-independent grid over the whole map, since objects are asked
			// with no traveller.
			if(blockMoveGridUpdate) {
				return;
			}

			int width = GameSettings.Read.mapSizeX;
			int height = GameSettings.Read.mapSizeY;
			
			movementBlockers.Clear();
			UpdateTileMap(true);

			int i, j;
			int count = 0;
			List<GridObject> objects = null;
			bool canWalk = true;
			GridObject item = null;

			for(int check=0; check<width*height; check++) {
				i = GameUtil.FloorToInt(check%width);
				j = GameUtil.FloorToInt(check/width);

				if(i < 0 || i >= width || j < 0 || j >= height) {
					movementGrid[i,j] = PathValue.Obstacle;
				} else {
					if(!IsTileOccupied(i, j)) {
						movementGrid[i,j] = PathValue.Moveable;
					} else {
						objects = GetObjectsAtPos(i, j);
						canWalk = true;
						if(objects != null) {
							count = objects.Count;
							for(int z=0; z<count; z++) {
								item = objects[z];
								if(!item.IsDead() && !item.OnCanWalkHere(null, true)) {
									movementBlockers.Add(item);
									canWalk = false;
								}
							}
						}
						
						if(!canWalk) {
							movementGrid[i,j] = PathValue.Obstacle;
						} else {
							movementGrid[i,j] = PathValue.Moveable;
						}
					}
				}
			}

			
			PathFinderUtil.SetMap(movementGrid);
			RestoreTileMap ();
		}

		public static void ShowWalkPositions(bool bRefreshAnyway = false) {
			SetupDataVO setupData = GameManager.SetupData;
			// Walk markers are only used when movement costs action points.
			if(setupData == null || !setupData.useActionPointsToMove) {
				return;
			}

			TravellingObject traveller = SelectionManager.Selected as TravellingObject;
			if(hideWalkPositions) {
				return;
			}

			if(traveller == null) {
				// With nothing selected the cache fields are reset, but markers already shown are
				// left in place.
				nextUpdateWalkMarkers = 0f;
				selectedUnit = null;
				currentRange = 0;
				return;
			}

			if(traveller.IsMoving() || !traveller.IsAbleToTravel()) {
				ClearWalkPositions();
				return;
			}

			if(!ScenarioManager.CanShowWalkPositions(traveller)) {
				ClearWalkPositions();
				return;
			}

			// Markers are rebuilt at most once every 5 seconds, unless the selected unit or its AP
			// has changed or bRefreshAnyway is set.
			bool isWaiting = Time.time < nextUpdateWalkMarkers;
			int actionPoints = traveller.GetAP();
			if(!bRefreshAnyway) {
				if(selectedUnit == traveller && currentRange == actionPoints && isWaiting) {
					return;
				}
			}

			ClearWalkPositions();
			selectedUnit = traveller;
			currentRange = actionPoints;

			Vector2 travellerPos = traveller.GetPos();
			int width = GameSettings.Read.mapSizeX;
			int height = GameSettings.Read.mapSizeY;

			// Builds the range-limited grid, so cells beyond reach are already obstacles before
			// the per-cell searches.
			UpdateMovementGrid(traveller);

			int i, j;
			Algorithms.PathFinderPoint startPoint = new Algorithms.PathFinderPoint((int)travellerPos.x, (int)travellerPos.y);
			Algorithms.PathFinderPoint endPoint;
			PathData pathData;

			for(int check=0; check<width*height; check++) {
				i = GameUtil.FloorToInt(check%width);
				j = GameUtil.FloorToInt(check/width);

				if(movementGrid[i,j] != PathValue.Moveable) {
					continue;
				}

				endPoint = new Algorithms.PathFinderPoint(i, j);
				// One path search per moveable cell. Example: with 3 AP, a cell of cost 3 gets a
				// marker and a cell of cost 4 does not.
				pathData = PathFinderUtil.FindPath(startPoint, endPoint);
				// Only cells whose path cost is within the unit's current action points get a
				// marker. The start cell's cost of 0 is excluded.
				if(pathData.totalCost <= 0 || pathData.totalCost > actionPoints) {
					continue;
				}

				// Empty cells get a marker just above ground. Occupied walkable cells ask the
				// object whether to show one and at what height.
				GridObject tileObject = GetObjectAtPos<GridObject>(i, j);
				if(tileObject == null) {
					AddPositionMarker(new Vector3(i, 0.025f, j));
				} else {
					float markerY = tileObject.GetMarkerY();
					if(tileObject.ShowPositionMarker(traveller)) {
						AddPositionMarker(new Vector3(i, markerY, j));
					}
				}
			}

			nextUpdateWalkMarkers = Time.time + 5f;
			// All markers are merged into one mesh on markerParent to cut draw calls. Their own
			// renderers are turned off by CombineMeshes.
			CombineMeshes(markerParent, true);

			// markerParent is only switched on when at least one marker exists. ClearWalkPositions
			// switches it off.
			if(groundMarkers.Count > 0) {
				markerParent.SetActive(true);
			}
		}

		public static void WalkToPosition(TravellingObject traveller, Vector3 walkToPos, bool bUpdateGrid = false) {
			Vector2 travellerPos = traveller.GetPos();
			Vector2 targetPos = walkToPos.WorldToXY();
			
			// Without bUpdateGrid the grid is reused as last built, including any range limit from
			// the last traveller rebuild.
			if(!bUpdateGrid) {
				PathFinderUtil.SetMap(MovementGrid);
			} else {
				UpdateMovementGrid();
			}
			
			Algorithms.PathFinderPoint startPoint = new Algorithms.PathFinderPoint((int)travellerPos.x, (int)travellerPos.y);
			Algorithms.PathFinderPoint endPoint = new Algorithms.PathFinderPoint((int)targetPos.x, (int)targetPos.y);
			PathData pathData = PathFinderUtil.FindPath(startPoint, endPoint);
			
			// A cost of 0 means no path, or the target is the start cell, so the traveller stays
			// put.
			if(pathData.totalCost == 0) {
				return;
			}
			
			traveller.MoveToPath(pathData.path);
		}

		private static bool isVisitOnly = false;



		public static void SetVisitOnly(bool onlyVisiting) {
			isVisitOnly = onlyVisiting;
		}

		public static bool IsVisitOnly() {
			return isVisitOnly;
		}

		private static bool _isTerritoryMap = false;
		public static bool IsTerritoryMap {
			get {
				// The cached flag answers after ResetThisMapData has nulled the map data.
				if(thisMapData == null) {
					return _isTerritoryMap;
				}

				return thisMapData.IsTerritoryControl();
			}
		}

		private static AvatarObject localAvatar;
		private static bool _hasLocalAvatar = false;
		public static AvatarObject GetLocalAvatar() {
			return localAvatar;
		}
		public static bool HasLocalAvatar() {
			return _hasLocalAvatar;
		}
		public static void SetLocalAvatar(AvatarObject avatar) {
			// The removal event fires only when a set avatar is cleared. The added event fires on
			// every call, null included.
			if(avatar == null && localAvatar != null) {
				localAvatar = null;
				EventManager.OnScenarioEvent(EventManager.LOCAL_AVATAR_REMOVED);
			}

			localAvatar = avatar;
			EventManager.OnScenarioEvent(EventManager.LOCAL_AVATAR_ADDED);
		}

		public static void AddBlockedPositions (GridObject gridObject)
		{
			bool shouldIgnoreSpacing = gridObject.OnShouldIgnoreSpacing ();
			// Objects that ignore spacing get no blocked markers at all.
			if (shouldIgnoreSpacing) {
				return;
			}

			int  mapSizeX = GameSettings.Read.mapSizeX;
			int  mapSizeY = GameSettings.Read.mapSizeY;
			bool[,] checkArray = new bool[mapSizeX, mapSizeY];
		
			// Marks tiles inside other objects' spacing, but outside their own footprint, where
			// this object may not be placed. Each tile is marked once, and areas blocked by the
			// scenario are added after.
			foreach (GridObject go in gridObjectArray) {
				if (gridObject == go || go.IsTerrainTile ()) {
					continue;
				}
				if (go.OnCanPlaceHere (gridObject)) {
					continue;
				}
				float spacing = go.OnGetTileSpacing (gridObject);
				// A spacing below 1 means no margin around that object.
				if (spacing < 1) {
					continue;
				}
				Rect spacingRect = go.GetSpacingRect (gridObject);
				Rect internalRect = go.GetRotatedRect ();
				List<Vector2> spacingTiles = GameUtil.TileRectToVec2s (spacingRect, false);
				foreach (Vector2 tile in spacingTiles) {
					if (internalRect.Contains (tile)) {
						continue;
					}
					int x = (int)tile.x;
					int y = (int)tile.y;
					GridObject tileObject = GetObjectAtPos<GridObject> (x, y);
					if (checkArray [x, y] || tileObject != null) {
						continue;
					}
					AddBlockedMarker (new Vector3 (tile.x, 0.01f, tile.y)); 
					checkArray [x, y] = true;
				}
			}
			for (int x = 0; x < mapSizeX; x++) {
				for (int y = 0; y < mapSizeY; y++) {
					if (IsAreaBlocked (x, y) && !checkArray [x, y]) {
						AddBlockedMarker (new Vector3 (x, 0.01f, y));
						checkArray [x, y] = true;
					}
				}
			}
			if (blockedMarkers.Count > 0) {
				blockedParent.SetActive (true);
			}
			// Blocked markers are merged into one mesh on blockedParent.
			MapManager.CombineMeshes (blockedParent);
			checkArray = null;
		}

		public static bool IsInGameArea(GridObject gridObject) {
			// Uses the object's current position. Example: a 40x40 map with border 5 gives a
			// playable rect at (5,5) of size 30x30.
			Rect rect = gridObject.GetRotatedRect(gridObject.GetPos());
			float borderSize = (float)GameSettings.Read.borderSize;
			float width = (float)GameSettings.Read.mapSizeX;
			float height = (float)GameSettings.Read.mapSizeY;
			
			// The playable area is the map minus the border on each side. The object's whole
			// rotated footprint must fit inside it.
			Rect gameArea = new Rect(borderSize, borderSize, width - (borderSize * 2), height - (borderSize * 2));
			if (!GameUtil.DoesRectContain(gameArea, rect)) {
				return false;
			}
			return true;
		}

		public static bool CanMoveToPosition(GridObject gridObject, Vector2 position) {
			if (!IsInGameArea (gridObject)) {
				return false;
			}
			// The blocked-area and overlap tests below use the given position.
			Rect rect = gridObject.GetRotatedRect (position);
			List<Vector2> occupiedRect = GameUtil.TileRectToVec2s (rect, false);
			foreach (Vector2 tile in occupiedRect) {
				if (IsAreaBlocked (tile)) {
				   		return false;
				}	
			}
			// Terrain tiles only clash with other terrain on the same tile. Everything else is
			// checked against other objects' spacing rectangles, or their bare footprints when
			// spacing is ignored.
			if (gridObject.IsTerrainTile ()) {
				foreach (GridObject go in gridObjectArray) {
					if (gridObject != go && go.IsTerrainTile () && go.IsOnSameTile (position)) {
						return false;
					}
				}
				return true;
			} else {
				bool shouldIgnoreSpacing = gridObject.OnShouldIgnoreSpacing ();
				foreach (GridObject go in gridObjectArray) {
					if (gridObject == go || go.IsTerrainTile ()) {
						continue;
					}
					if (go.OnCanPlaceHere (gridObject)) {
						continue;
					}
					Rect spacingRect;
					if (shouldIgnoreSpacing) {
						spacingRect = go.GetRotatedRect ();
					} else {
						spacingRect = go.GetSpacingRect (gridObject);
					}
					if (GameUtil.DoRectsOverlap (spacingRect, rect)) {
						return false;
					}
				}
			}
			return true;
		}

		public static void RegisterAttackZone(AttackZone zone) {
			_attackZones.Add(zone);
		}

		public static void RemoveAttackZone(AttackZone zone) {
			if(_attackZones.Contains(zone)) {
				_attackZones.Remove(zone);
			}
		}

		public static void ShowAttackZones(bool shouldShow) {
			if(!shouldShow) {
				foreach(AttackZone zone in _attackZones) {
					zone.gameObject.SetActive(false);
				}
			} else {
				foreach(AttackZone zone in _attackZones) {
					if(!GameManager.IsInWalkthrough()) {
						zone.gameObject.SetActive(true);
					} else {
						// During the walkthrough, zones under the map surround stay hidden and all
						// others show.
						zone.gameObject.SetActive(!GameUtil.HasParent(zone.gameObject, mapSurround));
					}
				}
			}
		}

		public static void SetAttackZoneAlpha(float alpha) {
			// Sets alpha directly on every image, keeping each image's colour.
			foreach(AttackZone zone in _attackZones) {
				foreach(UnityEngine.UI.Image image in zone.images) {
					Color c = image.color;
					image.color = new Color(c.r, c.g, c.b, alpha);
				}
			}
		}

		public static void SetAttackZoneColor(Color color) {
			foreach(AttackZone zone in _attackZones) {
				foreach(UnityEngine.UI.Image image in zone.images) {
					// Unity fades over 0.5 s in scaled time, and useAlpha makes the fade include
					// the target alpha.
					image.CrossFadeColor(color, 0.5f, false, true);
				}
			}
		}

		public static void ShowTrapsForUnit(UnitObject unit) {
			// Only enemy maps reveal traps this way. Traps at or within the unit's attack radius
			// are forced to the Completed state.
			if(IsLocalPlayersMap()) {
				return;
			}

			foreach(GridObject obj in gridObjectArray) {
				TrapObject trap = obj as TrapObject;
				if(trap == null) {
					continue;
				}

				if(trap.Distance(unit.GetPos()) > unit.GetAttackRadius()) {
					continue;
				}

				trap.SetState(BuildingState.Completed);
			}
		}

		public static void UpdateUnitVisibility(UnitObject unit, bool bTraps, bool bStealth) {
			bool isDead = unit.IsDead();
			// A dead unit counts as detected, so with bStealth its stealth is turned off.
			bool isDetected = isDead;

			Vector2 pos = unit.GetPos();
			int range = unit.GetAttackRadius();

			//Traps do not reveal themselves on local map or allied maps
			if(unit.IsOnHomeMap() || unit.IsInMapAlliance()) {
				bTraps = false;
			}

			foreach(GridObject obj in gridObjectArray) {
				TrapObject trap = obj as TrapObject;
				if(bTraps && trap != null) {
					// Each trap keeps the set of units that see it, within range and in line of
					// sight. It stays spotted while that set is non-empty.
					if(!isDead && trap.Distance(pos) < range && unit.CanSeeTarget(trap)) {
						trap.AddRange(unit);
					} else {
						trap.RemoveRange(unit);
					}

					if(trap.GetRange().Count > 0) {
						trap.OnSpotted(unit);
					} else {
						trap.OnHidden();
					}
				}

				ContributorObject cont = obj as ContributorObject;
				// Detection stops at the first enemy contributor that detects stealth, has the
				// unit within its attack radius and can see it.
				if(cont != null && bStealth && cont.DetectsStealth() && !isDetected && !cont.IsSameAlliance(unit)) {
					int dist = cont.Distance(pos);
					if(dist < cont.GetAttackRadius() && cont.CanSeeTarget(unit)) {
						isDetected = true;
					}
				}
			}

			if(bStealth) {
				unit.SetStealthed(!isDetected);
			}
		}

		public static bool HasMapData() {
			return ThisMap != null && hasMapData;
		}

		private static SpawnPadObject respawnModule;
		public static SpawnPadObject GetRespawnModule() {
			return respawnModule;
		}
		public static GameObject GetMapContainer() { return mapContainer; }

		public static bool IsLocalPlayersMap() {
			if(thisMapData == null) {
				return false;
			}

			return thisMapData.playerId == PlayerManager.GetLocalPlayerId();
		}

		public static bool IsAllianceMap() {
			if(thisMapData == null) {
				return false;
			}

			int localAllianceId = PlayerManager.GetLocalAllianceId();

			// An alliance id of 0 means no alliance, so two players without one never share an
			// alliance map.
			if(thisMapData.allianceId == 0 || localAllianceId == 0) {
				return false;
			}

			return thisMapData.allianceId == localAllianceId;
		}

		public static bool IsTrainingMap() {
			// Requires loaded map data.
			return thisMapData.trainingMap;
		}

        public static bool IsSharedMap() {
            return thisMapData.sharedMap;
        }

		public static AvatarObject GetAvatar() {
			return thisAvatar;
		}

		public static bool IsWithinMovementGrid(Vector2 targetPos) {
			// Checks only the current walk markers, so the answer is as fresh as the last
			// ShowWalkPositions.
			foreach(GameObject square in groundMarkers) {
				Vector2 currPos = GameUtil.WorldToXY(square.transform.position);
				if(Vector2i.Same(currPos, targetPos)) {
					return true;
				}
			}

			return false;
		}

		public static void SetMoveGridValue(int x, int y, byte gridValue) {
			// Out-of-range writes are ignored, and reads there give 0.
			if(GameUtil.IsOutOfRange(new Vector2(x, y))) {
				return;
			}

			movementGrid[x, y] = gridValue;
		}

		public static byte GetMoveGridValue(int x, int y) {
			if(GameUtil.IsOutOfRange(new Vector2(x, y))) {
				return 0;
			}

			return movementGrid[x, y];
		}

		public static int GetNumberEnemyUnits() {
			int count = 0;
			foreach (GridObject go in gridObjectArray) {
				// Counts every live traveller not owned by the local player, avatars included.
				if (go is TravellingObject && !go.IsLocalPlayers(false) && !go.IsDead()) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// The list is built once and cached. It is cleared in ClearMapItems so a new map size
		/// rebuilds it. The strips are the top and bottom rows, then the left and right columns
		/// without the corners, so no cell appears twice.
		/// </summary>
		public static List<Vector2> GetBorderPositions() {
			// Example: a 10x10 map with border 2 gives 20 top, 20 bottom, 12 left and 12 right
			// cells, 64 in all, which is the 100 cells minus the inner 6x6.
			if(borderPositions.Count > 0) {
				return borderPositions;
			}

			int borderSize = GameSettings.Read.borderSize;
			int mapWidth = GameSettings.Read.mapSizeX;
			int mapHeight = GameSettings.Read.mapSizeY;
			
			for(int x=0; x<mapWidth; ++x) {
				for(int y=0; y<borderSize; ++y) {
					borderPositions.Add(new Vector2(x, y));
				}
			}
			
			for(int x=0; x<mapWidth; ++x) {
				for(int y=mapHeight-borderSize; y<mapHeight; ++y) {
					borderPositions.Add(new Vector2(x, y));
				}
			}
			
			for(int y=borderSize; y<mapHeight-borderSize; ++y) {
				for(int x=0; x<borderSize; ++x) {
					borderPositions.Add(new Vector2(x, y));
				}
			}
			
			for(int y=borderSize; y<mapHeight-borderSize; ++y) {
				for(int x=mapWidth-borderSize; x<mapWidth; ++x) {
					borderPositions.Add(new Vector2(x, y));
				}
			}

			return borderPositions;
		}
		
		public static Vector2 RandomBorderPosition(List<Vector2> positions, int lastIndex, int attempts = 20) {
			// This overload always starts from index 0, so the lastIndex argument is ignored and
			// nothing is clustered.
			int index = 0;
			return RandomBorderPosition(positions, ref index, attempts);
		}
		
		/// <summary>
		/// Picks a random unoccupied border cell and removes it from the list, so callers cannot
		/// get the same cell twice. After the first pick, later picks stay within 10 indexes of the
		/// last one, wrapping at the list ends, so spawns cluster. It returns (-1,-1) once attempts
		/// run out or the list is empty.
		/// </summary>
		public static Vector2 RandomBorderPosition(List<Vector2> positions, ref int lastIndex, int attempts = 20) {
			if(attempts == 0 || positions.Count == 0) {
				return new Vector2(-1, -1);
			}

			int randIndex = GameUtil.GetRandom(0, positions.Count - 1);
			
			// A lastIndex of 0 counts as no previous pick, so a pick at index 0 makes the next
			// pick fully random.
			if(lastIndex != 0) {
				randIndex = GameUtil.GetRandom(lastIndex - 10, lastIndex + 10);
				// Example: with 100 positions and lastIndex 95, a draw of 103 wraps to 3, and a
				// draw of -5 from lastIndex 5 wraps to 95.
				if(randIndex >= positions.Count) {
					randIndex -= positions.Count;
				} else if(randIndex < 0) {
					randIndex = positions.Count + randIndex;
				}
				randIndex = Mathf.Clamp(randIndex, 0, positions.Count - 1);
			}
			
			Vector2 pos = positions[randIndex];
			GridObject gridObject = GetObjectAtPos<GridObject>((int)pos.x, (int)pos.y);
			if(gridObject != null) {
				// An occupied cell costs one attempt, and the search retries from the same
				// lastIndex. At most 20 attempts are made by default.
				return RandomBorderPosition (positions, lastIndex, attempts - 1);
			}
			
			// The chosen cell leaves the caller's list, and lastIndex is set to where it was.
			positions.RemoveAt(randIndex);

			lastIndex = randIndex;
			return pos;
		}

		public static void SetBorderColor() {
			bool isLocalMap = IsLocalPlayersMap();
			bool isAllyMap = IsAllianceMap();


			// A shield takes priority over alert mode when choosing the border message.
			if(HasShield()) {
				string borderStatus = L.S("enemyShieldOn");

				if(isLocalMap) {
					borderStatus = L.S("selfShieldOn");
				} else if(isAllyMap) {
					borderStatus = L.S("allyShieldOn");
				}

				GameManager.UI.UpdateAlertBorder(borderStatus, "alertBarGreen");
			} else if(GameManager.IsAlertMode()) {
				string borderStatus = L.S("enemyUnderAttack");

				if(isLocalMap) {
					borderStatus = L.S("selfUnderAttack");
				} else if(isAllyMap) {
					borderStatus = L.S("allyUnderAttack");
				}

				GameManager.UI.UpdateAlertBorder(borderStatus, "alertBarRed");
			} else {
				GameManager.UI.UpdateAlertBorder(string.Empty, "alertBarBlack");
			}
		}

		public static Material GetBorderMaterial() {
			// Null until CombineMeshes has given borderParent a renderer.
			if(borderParent == null || borderParent.GetComponent<Renderer>() == null) {
				return null;
			}
			return borderParent.GetComponent<Renderer>().sharedMaterial;
		}

		public static void ShowMapParent(bool shouldShow) {
			mapParent.SetActive(shouldShow);
		}

		public static void ClearFloorAndGround() {
			Vector2 checkPos = Vector2.zero;
			for(int x=0; x<GameSettings.Read.mapSizeX; x++) {
				for(int y=0; y<GameSettings.Read.mapSizeY; y++) {
					checkPos.x = x;
					checkPos.y = y;
					RemoveTerrainTile(checkPos);
					RemoveGroundTile(checkPos);
					RemoveBorderMarker(checkPos);
				}
			}
		}

		public static void UpdateSiloAmounts(string resource, bool updateMax = false) {
			// A null or empty resource refreshes every resource in the silo table. updateMax first
			// recounts capacities.
			bool applyAll = string.IsNullOrEmpty(resource);

			if(updateMax) {
				UpdateSiloCapacities(resource);
			}

			if(applyAll) {
				foreach(KeyValuePair<string, List<SiloObject>> element in _siloList) {
				  UpdateLootAmounts(element.Key);
				}
			} else if(_siloList.ContainsKey(resource)) {
				UpdateLootAmounts(resource);
			}
		}

		/// <summary>
		/// Resets a resource's lootable total, then adds the fixed HQ loot while the HQ stands. It
		/// then adds what live factories and silos hold.
		/// </summary>
		private static void UpdateLootAmounts(string resource) {
			// Each call rebuilds the total from scratch, so repeated calls do not add up.
			_lootableResources[resource] = 0;

			if(!isHqDestroyed && GameManager.SetupData.useStaticHqLoot && GameManager.SetupData.staticHqLoot.ContainsKey(resource)) {
				AddLootAvailable(resource, GameManager.SetupData.staticHqLoot[resource], false, false);
			}

			if(_siloCapacities.ContainsKey(resource)) {
				int cacheLevel = GetAvailableResource("level");
				int maxStored = ResourceManager.GetMaxResource(resource, true, cacheLevel);
				int available = GetAvailableResource(resource);
				// Only stock above the storage cap is split among silos. Example: 12000 available
				// with a 10000 cap leaves 2000 to split.
				int toSplit = System.Math.Max(0, available - maxStored);
				// The count held in _siloCapacities, the summed maximum capacity for this
				// resource, is what the split is divided by.
				int totalSilos = _siloCapacities[resource];

				int factoryAvailable = 0;
				if(_factoryList.ContainsKey(resource)) {
					foreach(FactoryObject factory in _factoryList[resource]) {
						if(!factory.IsDead()) {
							factoryAvailable += factory.GetLootAvailble();
						}
					}
				}

				int siloAvailable = 0;

				foreach(SiloObject silo in _siloList[resource]) {
					if(silo.IsDead()) {
						continue;
					}

					silo.CalculateAvailable(toSplit, totalSilos);
					siloAvailable += silo.GetAvailableAmount();
				}

				// Example: factories holding 300 and 200 plus silos holding 1000 add 1500 on top
				// of any static HQ loot.
				int totalAvailable = factoryAvailable + siloAvailable;
				AddLootAvailable(resource, totalAvailable, false, false);
			}
		}

		private static Dictionary<string, int> _lootableResources;
		/// <summary>
		/// The total never goes below zero. Silo losses also reduce the map's server-side lootable
		/// figure, and that is clamped at zero too.
		/// </summary>
		public static void AddLootAvailable(string resource, int amount, bool fromSilo, bool signalUpdate = false) {
				// Example: a total of 500 with -700 added clamps to 0.
				int total = amount;
				if(_lootableResources.ContainsKey(resource)) {
					total = _lootableResources[resource] + amount;
				}
				_lootableResources[resource] = Mathf.Max(total, 0);

				if(amount < 0 && fromSilo && ThisMap.lootableResources.ContainsKey(resource)) {
					ThisMap.lootableResources[resource] = Mathf.Max(0, ThisMap.lootableResources[resource] + amount);
				}

				if(signalUpdate) {
					// signalUpdate rebuilds the total from the buildings, replacing the amount
					// just added.
					UpdateLootAmounts(resource);
					EventManager.OnScenarioEvent("AvailableResourcesUpdated", resource);
				}
		}

		/// <summary>
		/// On your own map this reads your real resources, with "level" meaning your player level.
		/// Elsewhere it reads the looting totals or the map's lootable values. Unknown keys give 0.
		/// </summary>
		public static int GetAvailableResource(string resource, bool forLooting = false) {
			if(IsLocalPlayersMap()) {
				if(resource == "level") {
					return GameManager.GetPlayerLevel();
				}
				return ResourceManager.GetResource(resource);
			}

			if(ThisMap == null) {
				return 0;
			}

			// forLooting reads the totals built from buildings here. Otherwise it reads the
			// figures sent with the map.
			Dictionary<string,int> useCollection = forLooting ? _lootableResources : ThisMap.lootableResources;

			if(useCollection == null) {
				return 0;
			}

			if(useCollection.ContainsKey(resource)) {
				return useCollection[resource];
			}

			return 0;
		}

		/// <summary>
		/// A null or empty resource rebuilds every capacity. A single resource is reset to 0 before
		/// its silos are summed, so repeat calls do not double count.
		/// </summary>
		private static void UpdateSiloCapacities(string resource) {
			bool applyAll = string.IsNullOrEmpty(resource);

			if(applyAll) {
				_siloCapacities.Clear();
				foreach(KeyValuePair<string, List<SiloObject>> element in _siloList) {
					foreach(SiloObject silo in element.Value) {
						AddSiloCapacity(element.Key, silo.GetMaxCapacity());
					}
				}
			} else if(_siloList.ContainsKey(resource)) {
				_siloCapacities[resource] = 0;
				foreach(SiloObject silo in _siloList[resource]) {
					AddSiloCapacity(resource, silo.GetMaxCapacity());
				}
			}
		}

		private static Dictionary<string,List<FactoryObject>> _factoryList;
		/// <summary>
		/// Registers the silo under its resource and adds its maximum to that resource's capacity.
		/// It must be called once per silo, or capacity is counted twice.
		/// </summary>
		private static void AddSiloCapacity(SiloObject silo) {
			// Silos are grouped by their core resource name.
			string resource = silo.CoreSilo.resource;
			if(_siloList.ContainsKey(resource)) {
				_siloList[resource].Add(silo);
			} else {
				_siloList[resource] = new List<SiloObject>{ silo };
			}

			AddSiloCapacity(resource, silo.GetMaxCapacity());
		}

		private static void AddSiloCapacity(string resource, int amount) {
			// Creates the entry on first use.
			if(_siloCapacities.ContainsKey(resource)) {
				_siloCapacities[resource] += amount;
			} else {
				_siloCapacities[resource] = amount;
			}
		}

		public static void RefreshGroundTiles(bool noTimedRefresh = false) {
			// With map data and noTimedRefresh the merge runs at once.
			if(hasMapData && noTimedRefresh) {
				DoGroundTileRefresh();
				return;
			}

			if(!hasMapData || (refreshGroundTimer != null && refreshGroundTimer.IsValid())) {
				return;
			}

			// A one-frame timer merges repeat requests. Only one timed refresh can be pending at a
			// time.
			refreshGroundTimer = new Timer(Time.deltaTime, 1, delegate {
				DoGroundTileRefresh();
				refreshGroundTimer = null;
			});

			// The timed path also merges at once, so a request is applied now and again when the
			// timer fires. Further requests while the timer is pending do nothing.
			DoGroundTileRefresh();
		}

		private static void StartMandatoryAttackTimer() {
			// Starting again removes both running timers first, so only one countdown exists.
			if(mandatoryAttackTimer != null) {
				mandatoryAttackTimer.Remove();
			}

			if(committedAttackTimer != null) {
				committedAttackTimer.Remove();
			}

			// Scouting gives 30 s before an invasion starts on its own. A committed-scout request
			// goes out at 10 s.
			float checkTime = 30f;
			// Example: the committed-scout request goes out at 10 s and the invasion starts at 30
			// s unless cancelled.
			mandatoryAttackTimer = new Timer(checkTime, 1, BeginMandatoryAttack);
			committedAttackTimer = new Timer(10, 1, delegate {
				ActionManager.DoRequestCommittedScout();
			});

			GameManager.UI.ShowScoutTimer(true, checkTime);
		}

		public static void CancelMandatoryAttack(bool sendHome = false) {
			if(mandatoryAttackTimer != null) {
				mandatoryAttackTimer.Remove();
			}

			if(committedAttackTimer != null) {
				committedAttackTimer.Remove();
			}

			committedAttackTimer = null;
			mandatoryAttackTimer = null;

			GameManager.UI.ShowScoutTimer(false, 0);

			// Only when sendHome is set, map data exists and this player has no invasion is the
			// player returned home.
			if(!sendHome || !HasMapData() || ThisMap.HasLocalInvader()) {
				return;
			}

			if(!IsLocalPlayersMap()) {
				GameManager.GoToLocalMap();
			}
		}

		private static void BeginMandatoryAttack() {
			// Cancels without sendHome, so the scout UI is hidden and the player stays on the map
			// while the invasion is requested.
			CancelMandatoryAttack();
			ActionManager.DoRequestStartInvasion();
		}

		public static void RefreshStaticObjects(bool bRefreshNow = false) {
			if(hasMapData && bRefreshNow) {
				DoStaticObjectRefresh();
				return;
			}

			if(!hasMapData || (refreshStaticTimer != null && refreshStaticTimer.IsValid())) {
				return;
			}

			// Unlike the ground refresh, the timed path here only defers the merge by one frame.
			refreshStaticTimer = new Timer(Time.deltaTime, 1, delegate {
				DoStaticObjectRefresh();
				refreshStaticTimer = null;
			});
		}

		public static void DoStaticObjectRefresh() {
			// Each static parent is merged into its own mesh.
			foreach(KeyValuePair<string, GameObject> element in staticParents) {
				CombineMeshes(element.Value);
			}
		}

		private static void DoGroundTileRefresh() {
			// Merged ground and terrain meshes cast no shadows and are marked static.
			// CombineMeshes has already added the renderer read here.
			ShadowCastingMode shadowCast = ShadowCastingMode.Off;
			CombineMeshes(groundParent);
			groundParent.GetComponent<Renderer>().shadowCastingMode = shadowCast;
			groundParent.isStatic = true;
			
			foreach(KeyValuePair<string, GameObject> element in terrainParents) {
				CombineMeshes(element.Value);
				element.Value.GetComponent<Renderer>().shadowCastingMode = shadowCast;
				element.Value.isStatic = true;
			}
		}
		
		public static bool HasAttacked() {
			if(ThisMap != null) {
				return ThisMap.hasAttacked;
			}
			
			return false;
		}

		public static void RemoveGroundTile(Vector2 position) {
			// No range or null check. The position must be within the map and the arrays must
			// exist.
			int x = Mathf.FloorToInt(position.x);
			int y = Mathf.FloorToInt(position.y);

			if(groundTiles[x, y] != null) {
				groundTiles[x, y].RemoveFromScene();
				groundTiles[x, y] = null;
			}
		}

		public static void RemoveBorderMarker(Vector2 position) {
			int x = Mathf.FloorToInt(position.x);
			int y = Mathf.FloorToInt(position.y);

			if(borderTiles[x, y] != null) {
				GameObject.Destroy(borderTiles[x, y].gameObject);
				borderTiles[x, y] = null;
			}
		}

		public static bool IsTileOccupied(int x, int y) {
			// Needs the tile map and an in-range cell.
			IList<GridObject> tileObjects = tileMap[x, y];
			return tileObjects != null && tileObjects.Count > 0;
		}

		public static bool IsSameAsCurrentMap(string id) {
			// False when no map is loaded, so the first load always counts as a different map.
			if(thisMapData == null) {
				return false;
			}

			return thisMapData.id == id;
		}

		public static void ResetThisMapData() {
			thisMapData = null;
		}

		public static void SetShieldTime(int shieldTime) {
			ThisMap.shieldTime = shieldTime;
		}

		public static int GetShieldTime() {
			if(ThisMap == null) {
				return 0;
			}

			return ThisMap.shieldTime;
		}

		public static void DisableShield() {
			// Clearing the remembered state lets Update show the expiry message again on the next
			// change.
			ThisMap.shieldTime = 0;
			_lastLocalMapShieldState = false;
			GameManager.UI.RemoveScreenMessage(ScreenMessageType.SHIELD);
		}

		public static bool HasShield(bool bLocalPlayer = false) {
			// With bLocalPlayer set on someone else's map, it asks about the local player's home
			// map instead. Shield time equal to server time already counts as no shield.
			if(bLocalPlayer && !IsLocalPlayersMap()) {
				return PlayerMap != null && PlayerMap.shieldTime > GameManager.GetTime();
			}

			return ThisMap != null && ThisMap.shieldTime > GameManager.GetTime();
		}

		private static void AddGridObject(GridObject gridObject, bool bUpdateTileMap, bool temporary = false) {
			string clientId = gridObject.GetClientId();
			gridObjectList[clientId] = gridObject;
			gridObjectArray.Add(gridObject);

			// Terrain never occupies the tile map, so adding it never triggers a rebuild.
			if(bUpdateTileMap && !gridObject.IsTerrainTile()) {
				UpdateTileMap(false);
			}

			// Temporary objects are registered without the object-added event.
			if(!temporary) {
				EventManager.OnObjectAdded(gridObject);
			}

			if(gridObject is RepairableObject) {
				RepairableObject repairable = gridObject as RepairableObject;
				if(repairable.IsRepairing()) {
					repairable.StartRepair();
				}
			}

			// A level icon is made only when enabled in settings and wanted by the object.
			if(GameSettings.Read.showUnitIcons && gridObject.ShouldShowLevelIcon()) {
				GameManager.UI.CreateLevelIcon(gridObject);
			}

			numMapItems++;
		}

		public static void AddGridObjectManual(GridObject gridObject, bool bTemporary = false) {
			// For objects added after loading. Beyond AddGridObject, it records local avatars and
			// registers silos and factories in the loot tables, then refreshes that resource's
			// loot.
			AddGridObject(gridObject, true, bTemporary);

			if(bTemporary) {
				return;
			}

			if(gridObject is AvatarObject) {
				if(gridObject.IsLocalPlayers(false)) {
					_hasLocalAvatar = true;
				}
			} else if(gridObject is SiloObject) {
				SiloObject silo = gridObject as SiloObject;
				AddSiloCapacity(silo);
				UpdateSiloAmounts(silo.CoreSilo.resource, false);
				EventManager.OnScenarioEvent("AvailableResourcesUpdated", silo.CoreSilo.resource);
			} else if(gridObject is FactoryObject) {
				FactoryObject factory = gridObject as FactoryObject;
				string resource = factory.CoreFactory.producedResource;

				if(_factoryList.ContainsKey(resource)) {
					_factoryList[resource].Add(factory);
				} else {
					_factoryList[resource] = new List<FactoryObject>{ factory };
				}

				UpdateSiloAmounts(resource, false);
				EventManager.OnScenarioEvent("AvailableResourcesUpdated", resource);
			}
		}

		/// <summary>
		/// Selection and the respawn module are released first, so nothing keeps pointing at the
		/// removed object. The tile map is then rebuilt without it.
		/// </summary>
		public static void RemoveFromScene(GridObject gridObject, bool bUpdateAlert = true) {
			// Selection and respawn module are cleared first, as the summary says. Then the object
			// leaves both lookups before its own removal runs.
			if(SelectionManager.Selected == gridObject) {
				SelectionManager.ClearSelection(true);
			}

			if(respawnModule == gridObject) {
				respawnModule = null;
			}

			string clientId = gridObject.GetClientId();
			gridObjectArray.Remove(gridObject);
			gridObjectList.Remove(clientId);
			gridObject.RemoveFromScene(false);
			numMapItems--;

			if(bUpdateAlert) {
				GameManager.UpdateAlertMode();
			}

			// The rebuild drops the removed object from every tile list.
			UpdateTileMap(false);
		}

		public static List<GridObject> GetGridObjects() {
			// Returns the live list, not a copy. Removing objects while iterating it must go
			// backwards, as DoClearGridObjects does.
			return gridObjectArray;
		}

		public static GridObject GetGridObjectByUniqueId(string uniqueId) {
			// A linear scan by unique id, unlike the dictionary lookup by client id below.
			foreach(GridObject gridObject in gridObjectArray) {
				if(gridObject.GetUniqueId() == uniqueId) {
					return gridObject;
				}
			}

			return null;
		}

		public static GridObject FindGridObject(string type, string id) {
			string clientId = GameUtil.ToClientId(type, id);
			if(gridObjectList.ContainsKey(clientId)) {
				return gridObjectList[clientId];
			}

			return null;
		}

		public static T FindByCoreId<T>(string id) where T : GridObject {
			foreach(GridObject gridObject in gridObjectArray) {
				T found = gridObject as T;
				if(found == null) {
					continue;
				}

				if(gridObject.GetCoreId() == id) {
					return found;
				}
			}

			return null;
		}

		public static T FindByType<T>(string id) where T : GridObject {
			// Exact type match picks the client-id prefix: turrets use "contributor" and walls
			// "decoration". Any type not listed, subclasses included, falls back to "unit".
			System.Type type = typeof(T);

			if(type == typeof(SiloObject)) {
				return FindGridObject("silo", id) as T;
			}

			if(type == typeof(AvatarObject)) {
				return FindGridObject("avatar", id) as T;
			}

			if(type == typeof(DecorationObject)) {
				return FindGridObject("decoration", id) as T;
			}

			if(type == typeof(FactoryObject)) {
				return FindGridObject("factory", id) as T;
			}

			if(type == typeof(Teleporter)) {
				return FindGridObject("teleporter", id) as T;
			}

			if(type == typeof(ContributorObject)) {
				return FindGridObject("contributor", id) as T;
			}

			if(type == typeof(TurretObject)) {
				return FindGridObject("contributor", id) as T;
			}

			if(type == typeof(WallObject)) {
				return FindGridObject("decoration", id) as T;
			}

			if(type == typeof(TrapObject)) {
				return FindGridObject("trap", id) as T;
			}

			return FindGridObject("unit", id) as T;
		}

		public static GridObject FindGridObject(string clientId) {
			if(clientId != null && gridObjectList.ContainsKey(clientId)) {
				return gridObjectList[clientId];
			}

			return null;
		}

		/// <summary>
		/// When several objects share a tile, this returns the first one of type T. With one object
		/// it returns that object cast to T, or null.
		/// </summary>
		public static T GetObjectAtPos<T>(int x, int y, bool fromData = false) where T : GridObject {
			List<GridObject> objects = GetObjectsAtPos(x, y, fromData);
			int count = objects != null ? objects.Count : 0;

			if(count == 1) {
				return objects[0] as T;
			}

			if(count > 0) {
				T found = null;
				for(int i=0; i<count; i++) {
					found = objects[i] as T;
					if(found != null) {
						return found;
					}
				}
			}

			return null;
		}

		public static List<Vector2> GetPointsInCircle(int x, int y, int radius, bool edgeOnly = false) {
			List<Vector2> points = new List<Vector2>();
			Vector2 center = new Vector2(x, y);

			for(int checkX = x - radius; checkX <= x + radius; checkX++) {
				for(int checkY = y - radius; checkY <= y + radius; checkY++) {
					Vector2 point = new Vector2(checkX, checkY);
					// Distance is rounded up. Example: for radius 2, (1,1) at 1.41 rounds to 2 and
					// is included, while (2,1) at 2.24 rounds to 3 and is left out.
					int dist = Mathf.CeilToInt(GameUtil.Distance(center, point));

					// edgeOnly keeps only the ring whose rounded distance equals the radius.
					// Points are not clamped to the map and may be negative.
					if(edgeOnly) {
						if(dist == radius) {
							points.Add(point);
						}
					} else if(dist <= radius) {
						points.Add(point);
					}
				}
			}

			return points;
		}

		public static List<T> GetObjectsInCircle<T>(int x, int y, int radius, bool fromData = false) where T : GridObject {
			List<T> found = new List<T>();
			Vector2 center = new Vector2(x, y);
			List<GridObject> objects = null;

			for(int checkX = x - radius; checkX <= x + radius; checkX++) {
				for(int checkY = y - radius; checkY <= y + radius; checkY++) {
					Vector2 point = new Vector2(checkX, checkY);
					int dist = Mathf.CeilToInt(GameUtil.Distance(center, point));

					if(dist > radius) {
						continue;
					}

					objects = GetObjectsAtPos(checkX, checkY, fromData);
					if(objects == null) {
						continue;
					}

					// An object covering several cells in the circle is added once per cell.
					foreach(GridObject gridObject in objects) {
						T item = gridObject as T;
						if(item != null) {
							found.Add(item);
						}
					}
				}
			}

			return found;
		}

		public static List<GridObject> GetObjectsAtPos(int x, int y, bool fromData = false) {
			if(GameUtil.IsOutOfRange(x, y)) {
				return null;
			}

			// fromData scans all objects by position instead of the tile map. It finds objects,
			// such as terrain or hidden ones, that the tile map leaves out.
			if(fromData) {
				List<GridObject> objects = new List<GridObject>();
				Vector2 pos = new Vector2(x, y);
				foreach(GridObject gridObject in gridObjectArray) {
					if(gridObject.IsOnSameTile(pos)) {
						objects.Add(gridObject);
					}
				}
				return objects;
			}

			if(tileMap == null) {
				return null;
			}

			IList<GridObject> tileObjects = tileMap[x, y];
			if(tileObjects != null) {
				// The caller gets the live tile list, not a copy. The next UpdateTileMap clears it
				// in place.
				return (List<GridObject>)tileObjects;
			}

			return null;
		}

		public static string GetMapPlayerId() {
			if(thisMapData == null) {
				return null;
			}

			return thisMapData.playerId;
		}

		public static string GetBaseName() {
			if(thisMapData == null) {
				return string.Empty;
			}

			return thisMapData.name;
		}

		public static void AddBlockedArea(int x, int y) {
			// No range check, so coordinates must lie within the map.
			blockedAreas[x, y] = true;
		}

		public static void AddBlockedPath(TravellingObject traveller, Vector2 position) {
			Vector2 travellerPos = traveller.GetPos();
			Algorithms.PathFinderPoint startPoint = new Algorithms.PathFinderPoint((int)travellerPos.x, (int)travellerPos.y);
			Algorithms.PathFinderPoint endPoint = new Algorithms.PathFinderPoint((int)position.x, (int)position.y);
			// A search on whatever grid the pathfinder last received. Every cell on the resulting
			// path is marked blocked.
			PathData pathData = PathFinderUtil.FindPath(startPoint, endPoint);

			if(pathData == null) {
				return;
			}

			foreach(Vector4 point in pathData.path) {
				// Path points hold world coordinates, so x and z give the column and row.
				AddBlockedArea((int)point.x, (int)point.z);
			}
		}

		public static void AddBlockedArea(Vector2 position) {
			AddBlockedArea((int)position.x, (int)position.y);
		}

		public static void RemoveBlockedArea(int x, int y) {
			blockedAreas[x, y] = false;
		}

		public static void RemoveBlockedArea(Vector2 position) {
			RemoveBlockedArea((int)position.x, (int)position.y);
		}

		public static void ResetBlockedAreas() {
			System.Array.Clear(blockedAreas, 0, blockedAreas.Length);
		}

		public static bool IsAreaBlocked(Vector2 position) {
			return IsAreaBlocked((int)position.x, (int)position.y);
		}

		public static bool IsAreaBlocked(Vector2i position) {
			return IsAreaBlocked(position.x, position.y);
		}

		public static bool IsAreaBlocked(int x, int y) {
			// Cells the scenario forbids selecting count as blocked whatever blockedAreas holds.
			if(!ScenarioManager.CanSelect(x, y)) {
				return true;
			}

			return blockedAreas[x, y];
		}

		public static void SetupMapTiles(int sizeX, int sizeY) {
			GameSettings.Read.mapSizeX = sizeX;
			GameSettings.Read.mapSizeY = sizeY;
			GameSettings.Read.cameraMinX = GameSettings.Read.cameraPadding;
			// Example: size 40 with padding 3 gives camera limits of 3 to 34 on that axis.
			GameSettings.Read.cameraMaxX = sizeX - GameSettings.Read.cameraPadding * 2;
			GameSettings.Read.cameraMinY = GameSettings.Read.cameraPadding;
			GameSettings.Read.cameraMaxY = sizeY - GameSettings.Read.cameraPadding * 2;

			doNotCombineList = new Dictionary<int, GameObject>();
			borderTiles = new BorderMarker[sizeX, sizeY];
			groundTiles = new GroundTile[sizeX, sizeY];
			blockedAreas = new bool[sizeX, sizeY];
			terrainObjects = new TerrainObject[sizeX, sizeY];
			tileMap = new List<GridObject>[sizeX, sizeY];
			// The movement grid is rounded up to powers of two because the pathfinder needs them.
			// Cells outside the map are never written.
			movementGrid = new byte[GameUtil.NextPOT(sizeX), GameUtil.NextPOT(sizeY)];

			Container = new GameObject("Container");
			Container.transform.parent = mapParent.transform;

			if(markerParent == null) {
				markerParent = new GameObject("Markers");
			}

			if(blockedParent == null) {
				blockedParent = new GameObject("Blocked");
			}
		}

		public static List<Vector2> GetClosestPositions(Vector2 spot) {
			List<Vector2> positions = new List<Vector2>();
			// Looks within radius 5, drops cells off the map or holding any object that refuses
			// walking, and sorts the rest nearest first.
			List<Vector2> points = GetPointsInCircle((int)spot.x, (int)spot.y, 5, false);

			foreach(Vector2 point in points) {
				if(point.x < 0 || point.y < 0) {
					continue;
				}

				if(GameSettings.Read.mapSizeX - 1 < point.x) {
					continue;
				}

				if(GameSettings.Read.mapSizeY - 1 < point.y) {
					continue;
				}

				List<GridObject> objects = GetObjectsAtPos((int)point.x, (int)point.y);
				bool canWalk = true;
				if(objects != null) {
					foreach(GridObject gridObject in objects) {
						if(!gridObject.OnCanWalkHere(null, false)) {
							canWalk = false;
							break;
						}
					}
				}

				if(canWalk) {
					positions.Add(point);
				}
			}

			positions.Sort(delegate(Vector2 a, Vector2 b) {
				return GameUtil.Distance(a, spot).CompareTo(GameUtil.Distance(b, spot));
			});

			return positions;
		}

		public static BorderMarker GetBorderMarker(Vector2 position) {
			int x = (int)position.x;
			int y = (int)position.y;

			// Found through the tile map occupant, not through the borderTiles array.
			GridObject gridObject = GetObjectAtPos<GridObject>(x, y);
			if(gridObject != null) {
				return gridObject.GetComponent<BorderMarker>();
			}

			return null;
		}

		public static void ClearMapTiles() {
			for(int x=0; x<GameSettings.Read.mapSizeX; x++) {
				for(int y=0; y<GameSettings.Read.mapSizeY; y++) {
					if(groundTiles != null && groundTiles[x, y] != null) {
						groundTiles[x, y].RemoveFromScene();
					}

					if(borderTiles != null && borderTiles[x, y] != null) {
						GameObject.Destroy(borderTiles[x, y].gameObject);
					}
				}
			}

			// blockedAreas and movementGrid are kept. SetupMapTiles replaces them for the next
			// map.
			GameManager.SetMoveGridObserver(null);
			groundTiles = null;
			borderTiles = null;
			terrainObjects = null;
			tileMap = null;
		}

		public static float GetBaseDamage() {
			return baseDamage;
		}

		public static void SetBaseDamage(float damage) {
			baseDamage = damage;
			EventManager.OnScenarioEvent(EventManager.BASE_DAMAGE_CHANGED, baseDamage);
		}

		public static void AddStarType(int starType, Vector3? worldPos = null) {
			// A star type of 0 is ignored without counting.
			if(starType == 0) {
				return;
			}
			
			Debugger.Warning("Map::AddStarType", "Received the Star Type: " + starType + " from the server.");
			
			if(!IsLocalPlayersMap() && worldPos.HasValue) {
				GameManager.UI.MedalAwardedEffect(worldPos.Value, starType);
			}
			
			// starType is 1-based. It indexes a 3-slot array, so values above 3 are out of range.
			starsEarned[starType-1] = true;
			// starsAwarded counts every call, so the same star type sent twice counts twice.
			starsAwarded++;
			
			ScenarioManager.LogicEvent("OnMedalCount", starsAwarded);
			
			string eventName = "Avatar";
			if(starType == GameManager.SetupData.hqKillStarType) {
				eventName = "HQ";
				// Marking the HQ destroyed stops UpdateLootAmounts from adding static HQ loot.
				isHqDestroyed = true;
			} else if(starType == GameManager.SetupData.damageKillStarType) {
				eventName = "BaseDamage";
			}

			EventManager.OnScenarioEvent(EventManager.STAR_AWARDED, starType);
			ScenarioManager.LogicEvent("OnMedalEarned", eventName);

			// Three medals on an enemy map end the attack after the map's win delay, or after the
			// default when that delay is 0.
			if(!GameManager.IsInWalkthrough() && GameManager.IsMedalSystemActive() && !IsLocalPlayersMap() && starsAwarded >= 3) {
				float winAfter;
				if(thisMapData.medalWinDelay == 0) {
					winAfter = GameSettings.Read.medalWinDelay;
				} else {
					winAfter = thisMapData.medalWinDelay;
				}

				new Timer(winAfter, 1, delegate {
					if(SingleplayerCampaign.IsLoaded()) {
						SingleplayerCampaign.Complete();
						return;
					}

					ThisMap.RemoveInvader(PlayerManager.GetLocalPlayerId(), InvasionEndType.MissionComplete, true);
				});
			}
		}
		
		public static int GetStarsAwarded() {
			return starsAwarded;
		}
		
		public static bool GetStarAwarded(int starType) {
			// Star types below 1 give false.
			if(starType < 1) {
				return false;
			}

			return starsEarned[starType-1];
		}
		
		public static void SetStarsAwarded(int amount) {
			starsAwarded = amount;

			// The per-type flags are cleared only when the count is set to 0.
			if(amount == 0) {
				starsEarned = new bool[3];
			}
			
			EventManager.OnScenarioEvent(EventManager.SET_STARS_AWARDED);
		}

		private static int starsAwarded = 0;
		private static bool[] starsEarned = new bool[3];

		public static void ClearSessionUnits() {
			sessionUnits.Clear();
		}

		public static void RemoveAutoLockMarker(GridObject owner = null, bool fadeOut = false) {
			// With an owner given, only a marker made for that owner is removed.
			if(owner != null && autoLockOwner != owner) {
				return;
			}

			if(autoLockMarker != null) {
				if(fadeOut) {
					// A fading marker keeps its reference, so Update keeps spinning it until it is
					// gone.
					autoLockMarker.FadeToRemove(2f);
					return;
				}
				
				GameObject.Destroy(autoLockMarker);
				autoLockMarker = null;
			}
		}

		private static GridObject autoLockOwner;
		public static void CreateAutoLockMarker(GridObject owner, GridObject target) {
			RemoveAutoLockMarker();

			if(target == null) {
				return;
			}

			Vector3 position = target.transform.position;

			if(target.FXPoint != null) {
    			position = target.FXPoint.position;
			}

			autoLockMarker = PrefabManager.LoadGameLogic("Markers/Confirm");
			// Parented to the target so the marker follows it. Update spins it at 32 degrees per
			// second.
			autoLockMarker.transform.parent = target.transform;
			autoLockMarker.transform.position = position + new Vector3(0, 0.05f, 0);

			Vector2 size = target.GetSize();
			// Targets larger than one tile get a marker 1.5 times as large.
			if(size.x > 1 || size.y > 1) {
				Vector3 fxScale = autoLockMarker.transform.localScale;
				autoLockMarker.transform.localScale = fxScale * 1.5f;
			}
			autoLockOwner = owner;
		}

		public static void CreateMapParents() {
			// Called by the Container setter. Each new container gets new parents and empty parent
			// tables.
			territoryParent = new GameObject("TerritoryParent");
			territoryParent.transform.parent = mapContainer.transform;

			groundParent = new GameObject("GroundParent");
			groundParent.transform.parent = mapContainer.transform;
			
			borderParent = new GameObject("BorderParent");
			borderParent.transform.parent = mapContainer.transform;

			staticParents = new Dictionary<string, GameObject>();
			terrainParents = new Dictionary<string, GameObject>();
		}

		public static void ClearMapItems() {
			Debugger.Log("Map::ClearMapItems", "Map items have been cleared in preparation for new map..");

			//Regular Stuff
			SelectionManager.ClearSelection(true);
			
			if(autoLockMarker != null) {
				GameObject.Destroy(autoLockMarker);
				autoLockMarker = null;
			}
			
			ActionManager.DoMapCleanup();
			GameManager.Server.ClearTimeSyncWaiter();
			
			GameManager.UI.ClearMapUI();
			GameManager.UI.ShowObjectives(false);
			GameManager.UI.CloseBottomBar();
			GameManager.UI.SetAttackBufferOpen(false, true);
			GameManager.UI.SetDefendBufferOpen(false);
			ClearZoomTimers();
			
			RemoveSelectorBox();
			EventManager.OnScenarioEvent(EventManager.CLEAR_MAP_ITEMS);
			GameManager.ResetAutoRepairDialog();
			GameManager.ResetTransporter();
			GameManager.ResetPlaceRequests();
			GameManager.SetAlertMode(false);
			PlayerManager.ResetPlayerList();
			
			UIManager.RemoveAdvisor();
			
			_attackZones.Clear();
			CancelMandatoryAttack();
			ClearWalkPositions();
			// Tiles are cleared before grid objects are removed. The lookup tables are emptied
			// afterwards.
			ClearMapTiles();
			borderPositions.Clear();
			
			SetLocalAvatar(null);
			numMapItems = 0;
			selectedUnit = null;
			respawnModule = null;

			SetBaseDamage(0f);
			SetStarsAwarded(0);
			
			// Objects are removed before the lookup tables are cleared, so each can unhook itself.
			foreach(KeyValuePair<string, GridObject> pair in gridObjectList) {
				if(pair.Value != null) {
					pair.Value.RemoveFromScene(true);
				}
			}

			gridObjectList.Clear();
			gridObjectArray.Clear();
			ClearSessionUnits();
			ResetThisMapData();

			if(mapSurround != null) {
				GameObject.Destroy(mapSurround);
				mapSurround = null;
			}

			// mapContainer stays null until SetupMapTiles assigns a new one.
			GameObject.Destroy(mapContainer);
			mapContainer = null;
		}

		public static void FocusOnObject(GridObject gridObject, bool onlyIfLoading = false) {
		}

		public static void ClearWalkPositions() {
			// When markerParent is missing or inactive, only the cache fields reset and
			// groundMarkers is left as it is.
			if(markerParent == null || !markerParent.activeSelf) {
				selectedUnit = null;
				currentRange = 0;
				return;
			}

			for(int i=0; i<groundMarkers.Count; i++) {
				PrefabManager.Destroy("GameLogic", groundMarkers[i]);
			}
			
			if(markerParent != null) {
				markerParent.SetActive(false);
			}
			nextUpdateWalkMarkers = 0;
			selectedUnit = null;
			currentRange = 0;
			groundMarkers.Clear();
		}
		public static void ClearBlockedPositions() {
			// Returns early unless blockedParent exists and is active.
			if(blockedParent == null || !blockedParent.activeSelf) {
				return;
			}
			
			for(int i=0; i<blockedMarkers.Count; i++) {
				PrefabManager.Destroy("GameLogic", blockedMarkers[i]);
			}
			
			if(blockedParent != null) {
				blockedParent.SetActive(false);
			}
			blockedMarkers.Clear();
		}

		public static Dictionary<string,int> GetSessionUnits() {
			return sessionUnits;
		}

		public static void AddSessionUnit(UnitObject unit) {
			if(unit is AvatarObject) {
				Debugger.Log("Map::AddSessionUnit", "Not adding avatar to session list.");
				return;
			}

			string unitId = unit.GetCoreId();
			
			// Counts how many units of each core id were deployed this session. Avatars are left
			// out.
			if(!sessionUnits.ContainsKey(unitId)) {
				sessionUnits[unitId] = 0;
			}
			// Example: deploying two units with the same core id gives a count of 2.
			sessionUnits[unitId] = sessionUnits[unitId] + 1;
		}

		public static void WalkAlongPath(TravellingObject traveller, List<Vector4> pathList) {
			if(pathList == null || pathList.Count == 0) {
				return;
			}

			// During cinematics the camera moves to the end of a local unit's path.
			if(GameManager.IsCinematic() && traveller.IsLocalPlayers(false)) {
				Vector4 lastPoint = pathList[pathList.Count - 1];
				Vector2 camPos = GameUtil.WorldToXY(lastPoint);
				GameManager.Camera.TweenTo(camPos);
			}

			traveller.MoveToPath(pathList);
		}

		public static string GetTileObjectID(int x, int y) {
			if(x < 0 || y < 0 || x >= GameSettings.Read.mapSizeX || y >= GameSettings.Read.mapSizeY) {
				return string.Empty;
			}

			// Gives the client id of the first object on the tile, or an empty string when it is
			// empty or out of bounds.
			return tileMap[x, y] != null && tileMap[x, y].Count > 0 ? tileMap[x, y][0].GetClientId() : string.Empty;
		}

		/// <summary>
		/// Coordinates are floored after the bounds check.
		/// </summary>
		public static string GetTileObjectID(float x, float y) {
			if(x < 0 || y < 0 || x >= GameSettings.Read.mapSizeX || y >= GameSettings.Read.mapSizeY) {
				return string.Empty;
			}

			return GetTileObjectID(x.FloorToInt(), y.FloorToInt());
		}

		/// <summary>
		/// Holds the tile map reference saved while the movement grid is built. RestoreTileMap puts
		/// it back and clears it.
		/// </summary>
		private static IList<GridObject>[,] oldTileMap;
		private static IList<GridObject>[,] tileMap;
		/// <summary>
		/// Rebuilds the per-tile object lists from gridObjectArray. Terrain tiles, hidden objects
		/// and objects that refuse the tile map never occupy a tile.
		/// </summary>
		public static void UpdateTileMap(bool bMovementGrid = false) {
			// Returns with a warning between ClearMapTiles and the next SetupMapTiles, when
			// tileMap is null.
			if(tileMap == null) {
				Debugger.Warning("Map::UpdateTileMap", "Cannot update the tile map during map switch!");
				return;
			}

			// Only the reference is kept here, not a copy. The same list objects are cleared and
			// refilled below.
			if(bMovementGrid) {
				oldTileMap = tileMap;
			}

			IList<GridObject> tileGridObjects = null;
			
			int width = GameSettings.Read.mapSizeX;
			int height = GameSettings.Read.mapSizeY;
			
			int i, j;

			//Clear Tile Map
			for(int check=0; check<width*height; check++) {
				// Existing lists are cleared rather than replaced. This reuses their allocations
				// on every rebuild.
				i = GameUtil.FloorToInt(check%width);
				j = GameUtil.FloorToInt(check/width);
				
				tileGridObjects = tileMap[i, j];
				if(tileGridObjects != null) {
					tileGridObjects.Clear();
				}
			}

			//Populate Tile Map 
			foreach(GridObject gridObject in gridObjectArray) {
				// OnAddTileMap gets the movement flag, so an object can occupy tiles for display
				// queries but not for pathfinding, or the other way round.
				if(gridObject.IsTerrainTile() || gridObject.IsHidden() || !gridObject.OnAddTileMap(bMovementGrid)) {
					continue;
				}

				List<Vector2i> posList = gridObject.GetTileList();
				foreach(Vector2i pos in posList) {
					// Tiles of large objects that hang off the map edge are skipped.
					if(GameUtil.IsOutOfRange(pos.x, pos.y)) {
						continue;
					}

					// Lists are created only for cells that have ever been occupied. Cells never
					// used stay null.
					if(tileMap[pos.x, pos.y] == null) {
						tileMap[pos.x, pos.y] = new List<GridObject>();
					}
					tileMap[pos.x, pos.y].Add(gridObject);
				}
			}
		}

		public static void RestoreTileMap() {
			// Does nothing when no movement-grid rebuild has saved a reference.
			if(oldTileMap != null) {
				tileMap = oldTileMap;
				oldTileMap = null;
			}
		}

		private static List<GameObject> groundMarkers = new List<GameObject>();
		private static List<GameObject> blockedMarkers = new List<GameObject>();
		private static void AddPositionMarker(Vector3 position) {
			// Pooled markers go under markerParent so ShowWalkPositions can merge them into one
			// mesh.
			GameObject tile = PrefabManager.PoolGameLogic("Markers/Position");
			tile.transform.parent = markerParent.transform;
			tile.transform.position = position;

			groundMarkers.Add(tile);
		}

		private static void AddBlockedMarker(Vector3 position) {
		}

		public static GridObject FindFirstGridObject(string type, string coreId) {
			foreach(GridObject gridObject in gridObjectArray) {
				// Returns the first match in insertion order.
				if(gridObject.GetCoreType() == type && gridObject.GetCoreId() == coreId) {
					return gridObject;
				}
			}

			return null;
		}


		public static GameObject AddStealthMarker(GridObject gridObject, GameObject goToUse = null) {
			// Without a prefab a pooled stealth marker is used. Otherwise the given object is
			// copied. The marker is parented to the object so it moves with it.
			if (goToUse == null) {
				goToUse = PrefabManager.PoolGameLogic("Markers/Stealthed");
			} else {
				goToUse = (GameObject)GameObject.Instantiate(goToUse);
			}
			goToUse.transform.parent = gridObject.transform;
			goToUse.transform.position = gridObject.transform.position;
			
			return goToUse;
		}

		public static int GetCooldownTimeLeft() {
			// Example: an invasion at 1000, a cooldown of 600 and a time of 1300 leave 300. With
			// no invader the last invasion counts as 0.
			int localTime = GameManager.GetTime();
			int cooldown = GameManager.SetupData.attackCooldownPeriod;
			int lastInvasion = 0;

			PlayerMapDataVO localMap = ThisMap;
			if(localMap != null && localMap.GetLocalInvader() != null) {
				lastInvasion = localMap.GetLocalInvader().lastInvasionTime;
			}

			return Mathf.Max(0, lastInvasion + cooldown - localTime);
		}

		public static void RemoveFromMapData(PlayerUnitVO vo) {
			// Only the first matching unit entry is removed.
			for(int i=0; i<ThisMap.units.Count; i++) {
				if(ThisMap.units[i].SameAs(vo)) {
					ThisMap.units.RemoveAt(i);
					break;
				}
			}
		}
		
		public static bool IsInMapData(PlayerUnitVO vo) {
			foreach(PlayerUnitVO unitVO in ThisMap.units) {
				if(vo.SameAs(unitVO)) {
					return true;
				}
			}
			return false;
		}

		public static AvatarObject AddAvatar(PlayerAvatarVO vo, bool bUpdateTileMap = true, bool forceAdd = false) {
			AvatarVO coreData = GameManager.GetAvatarCoreData(vo.avatarId);
			if(coreData == null) {
				Debugger.Error ("[Map::AddAvatar] There was no valid avatar for id: " + vo.avatarId);
				return null;
			}
			// Avatars that belong neither to this map's owner nor to this map go to the
			// transporter instead of the grid.
			if(!forceAdd && vo.playerId != MapManager.GetMapPlayerId() && vo.playerMapId != GetThisUniqueId()) {
				GameManager.AddToTransporter(vo);
				return null;
			}
			
			AvatarObject newAvatar = (AvatarObject)coreData.CreatePrefab();
			if(newAvatar == null) {
				Debugger.Error("Map::AddAvatar", "Legacy avatar system detected. Selrelia Marlow should fix this");
				return null;
			}
			
			newAvatar.SetCoreData(coreData);
			newAvatar.SetPlayerData(vo);
			
			AddGridObject(newAvatar, bUpdateTileMap);
			newAvatar.RestartActionPointRecharge();
			
			if(newAvatar.IsLocalPlayers(false)) {
				_hasLocalAvatar = true;
			}

			// Only an avatar on its home map becomes thisAvatar, which the name update and the
			// camera tour use.
			if(newAvatar.IsOnHomeMap()) {
				thisAvatar = newAvatar;
			}

			FocusOnObject(newAvatar, true);
			
			Debugger.Log("Map::AddAvatar", "Avatar has been created successfully.");
			return newAvatar;
		}
		
		public static void AddDecoration(PlayerDecorationVO vo, bool bUpdateTileMap = true) {
			DecorationVO coreData = GameManager.GetDecorationCoreData(vo.decorationId);
			if(coreData == null) {
				return;
			}
			
			DecorationObject newDec = (DecorationObject)coreData.CreatePrefab();
			if(newDec == null) {
				return;
			}

			newDec.SetCoreData(coreData);
			newDec.SetPlayerData(vo);

			bool isWall = coreData.IsWall();
			ColumnRow gridPos = new ColumnRow(vo.colPosition, vo.rowPosition);
			Vector2 wallPos = gridPos.ToVec2();

			// Walls are joined through WallManager only when placed with a tile-map update. During
			// loading, DoTileMapStep updates wall tiles instead.
			if(isWall && bUpdateTileMap) {
				WallManager.CreateWall((int)wallPos.x, (int)wallPos.y);
			}

			// A decoration with this core id is given to the local player before registration.
			if(coreData.id == "1307") {
				vo.playerId = PlayerManager.GetLocalPlayerId();
			}

			AddGridObject(newDec, bUpdateTileMap);
			FocusOnObject(newDec, true);
		}


		public static void AddSpawnPad(PlayerSpawnPadVO vo, bool bUpdateTileMap = true) {
			SpawnPadVO coreData = GameManager.GetSpawnPadCoreData(vo.spawnpadId);
			if(coreData == null) {
				return;
			}
			
			SpawnPadObject newPad = (SpawnPadObject)coreData.CreatePrefab();
			if(newPad == null) {
				return;
			}
			
			newPad.SetCoreData(coreData);
			newPad.SetPlayerData(vo);

			// The last respawn-module pad added is the one kept.
			if(coreData.spawnType == SpawnType.RESPAWN_MODULE) {
				respawnModule = newPad;
			}

			// On territory maps, pads of players in a known alliance show the alliance effect only
			// when allied with the local player, and take the alliance's spawnpad material when
			// one is set.
			if(IsTerritoryMap) {
				int allianceId = PlayerManager.FindAllianceId(vo.playerId);
				AllianceInfo info = GameManager.Schema.GetAllianceInfo(allianceId);
				if(info != null) {
					if(newPad.allianceEffect != null) {
						bool inAlliance = PlayerManager.IsInLocalAlliance(vo.playerId);
						newPad.allianceEffect.SetActive(inAlliance);
					}

					if(newPad.skinnableObject != null && info.territorySpawnpad != null) {
						newPad.skinnableObject.material = info.territorySpawnpad;
					}
				}
			}

			AddGridObject(newPad, bUpdateTileMap);
			FocusOnObject(newPad, true);
		}
		
		public static void AddTerrain(PlayerTerrainVO vo) {
			TerrainVO coreData = GameManager.GetTerrainCoreData(vo.terrainId);
			
			TerrainObject newTerrain = (TerrainObject)coreData.CreatePrefab();
			if(newTerrain == null) {
				return;
			}
			
			newTerrain.SetCoreData(coreData);
			newTerrain.SetPlayerData(vo);
			
			Vector2 tilePos = new ColumnRow(vo.colPosition, vo.rowPosition).ToVec2();
			// Only solid terrain replaces the ground tile under it. Alpha tiles keep it.
			if(!newTerrain.isAlphaTile) {
				RemoveGroundTile(tilePos);
			}
			AddTerrainTile(tilePos, newTerrain);
			
			// Terrain is added as temporary, so no object-added event fires and the tile map is
			// not rebuilt.
			AddGridObject(newTerrain, false, true);
		}
		
		public static void AddFactory(PlayerFactoryVO vo, bool bUpdateTileMap = true) {
			FactoryVO coreData = GameManager.GetFactoryCoreData(vo.factoryId);
			
			FactoryObject newFactory = (FactoryObject)coreData.CreatePrefab();
			if(newFactory == null) {
				return;
			}
			
			newFactory.SetCoreData(coreData);
			newFactory.SetPlayerData(vo);
			
			AddGridObject(newFactory, bUpdateTileMap);
			FocusOnObject(newFactory, true);

			// Factories are listed under their produced resource for UpdateLootAmounts.
			string resource = coreData.producedResource;

			if(_factoryList.ContainsKey(resource)) {
				_factoryList[resource].Add(newFactory);
			} else {
				_factoryList[resource] = new List<FactoryObject>{ newFactory };
			}
		}
		
		public static void AddTeleporter(PlayerTeleporterVO vo, bool bUpdateTileMap = true) {
			TeleporterVO coreData = GameManager.GetTeleporterCoreData(vo.teleporterId);
			
			Teleporter newTeleporter = (Teleporter)coreData.CreatePrefab();
			
			newTeleporter.SetCoreData(coreData);
			newTeleporter.SetPlayerData(vo);
			
			AddGridObject(newTeleporter, bUpdateTileMap);
			FocusOnObject(newTeleporter, true);
		}
		
		public static void AddContributor(PlayerContributorVO vo, bool bUpdateTileMap = true) {
			ContributorVO coreData = GameManager.GetContributorCoreData(vo.contributorId);
			
			ContributorObject newContributor = (ContributorObject)coreData.CreatePrefab();

			
			newContributor.SetCoreData(coreData);
			newContributor.SetPlayerData(vo);

			AddGridObject(newContributor, bUpdateTileMap);
			FocusOnObject(newContributor, true);

		}
		
		public static void AddTrap(PlayerTrapVO vo, bool bUpdateTileMap = true) {
			TrapVO coreData = GameManager.GetTrapCoreData(vo.trapId);
			
			TrapObject newTrap = (TrapObject)coreData.CreatePrefab();
			
			newTrap.SetCoreData(coreData);
			newTrap.SetPlayerData(vo);
			
			AddGridObject(newTrap, bUpdateTileMap);
			FocusOnObject(newTrap, true);
		}

		public static void AddSilo(PlayerSiloVO vo, bool bUpdateTileMap = true) {
			SiloVO coreData = GameManager.GetSiloCoreData(vo.siloId);

			SiloObject newSilo = (SiloObject)coreData.CreatePrefab();
			if(newSilo == null) {
				return;
			}

			newSilo.SetCoreData(coreData);
			newSilo.SetPlayerData(vo);

			AddGridObject(newSilo, bUpdateTileMap);
			FocusOnObject(newSilo, true);
			// Registers the silo in the silo and capacity tables after it joins the grid.
			AddSiloCapacity(newSilo);
		}

		public static UnitObject AddUnit(PlayerUnitVO vo, bool bUpdateAlert = true, bool bUpdateTileMap = true) {			
			if(vo == null) {
				Debugger.Error("Map::AddUnit", "Unable to add unit from map data because it is a null VO!");
				return null;
			}
			
			// Units still in training go to the training queue. Units with a negative row or
			// column are held in the transporter and are not placed.
			if(vo.trainingLevel == 0) {
				GameManager.AddToTraining(vo);
				return null;
			}
			
			// A negative row or column means the unit is held in the transporter, not placed.
			if(vo.rowPosition < 0 || vo.colPosition < 0) {
				GameManager.AddToTransporter(vo);
				return null;
			}

			UnitVO coreData = GameManager.GetUnitCoreData(vo.unitId);
			UnitObject newUnit = (UnitObject)coreData.CreatePrefab();
			if(newUnit == null) {
				Debugger.Error("MapManager::AddUnit - Cannot instantiate Unit '" + coreData.name + "'!");
				return null;
			}
			
			newUnit.SetCoreData(coreData);
			newUnit.SetPlayerData(vo);
			
			AddGridObject(newUnit, bUpdateTileMap);
			FocusOnObject(newUnit, true);

			if(bUpdateAlert) {
				GameManager.UpdateAlertMode();
			}
			
			// Action-point recharge restarts after the unit joins the grid.
			newUnit.RestartActionPointRecharge();

			return newUnit;
		}

		public static void Update() {
			// Object thinking runs every 0.1 s and only after server time has synced. AI routines
			// run at the slower calculateTimeAI interval.
			if(Time.time >= nextObjectThink && GameManager.IsServerTimeSynced()) {
				HashSet<GridObject> all = GridObject.thinkers;
				foreach(GridObject gridObject in all) {
					if(gridObject == null) {
						continue;
					}

					// A thinker whose GameObject was destroyed is dropped from the thinking set.
					if(gridObject.gameObject == null) {
						gridObject.StopThinking();
						continue;
					}

					gridObject.OnUpdate();
				}

				if(Time.time >= nextCalculateAI) {
					foreach(GridObject gridObject in all) {
						UnitObject unit = gridObject as UnitObject;
						if(unit == null || unit.routine == null) {
							continue;
						}

						// Dead units and units with no routine are skipped.
						if(!unit.IsDead()) {
							unit.routine.Perform();
						}
					}

					nextCalculateAI = Time.time + GameSettings.Read.calculateTimeAI;
				}

				nextObjectThink = Time.time + 0.1f;
			}

			if(autoLockMarker != null) {
				autoLockMarker.transform.Rotate(Vector3.up, 32 * Time.deltaTime);
			}

			if(hasMapData) {
				bool hasShield = HasShield();
				// Compares with the last frame's state, so the event fires only on changes.
				if(didLastHaveShield != hasShield) {
					didLastHaveShield = hasShield;
					EventManager.OnScenarioEvent(EventManager.SHIELD_STATUS_CHANGED, hasShield);

					// The shield-expired message appears only on your own map, and only when the
					// shield state has really changed since the last time it was seen.
					if(IsLocalPlayersMap()) {
						if(hasShield != _lastLocalMapShieldState) {
							if(hasShield) {
								GameManager.UI.RemoveScreenMessage(ScreenMessageType.SHIELD);
							} else {
								GameManager.UI.SetScreenMessage(ScreenMessageType.SHIELD, L.S("uiMessageShieldExpired"), 60, true);
							}
						}
						_lastLocalMapShieldState = hasShield;
					}
				}

				if(!IsLocalPlayersMap() && !IsVisitOnly()) {
					// An invasion or any deployed local unit stops the pulse. The first frame
					// after pulsing sets alpha back to 0.8.
					if(ThisMap.HasLocalInvader() || GetLocalUnitCount() > 0) {
						if(wasAttackZonePulsing) {
							SetAttackZoneAlpha(0.8f);
							wasAttackZonePulsing = false;
						}
					} else {
						// Attack zones pulse until the local player invades or deploys a unit.
						// After that they hold steady at 0.8 alpha.
						SetAttackZoneAlpha(Mathf.Abs(Mathf.Sin(Time.time)));
						wasAttackZonePulsing = true;
					}
				}
			}

			GridObject selObject = SelectionManager.Selected;
			// The selection marker follows a moving traveller every frame.
			if(selection != null && selObject != null && selObject is TravellingObject) {
				selection.transform.position = selObject.GetWorldPos();
			}
		}
	}
}
