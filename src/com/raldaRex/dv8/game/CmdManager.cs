/*
 * Builds and runs a text console whose commands live in one static table keyed by name. Initialise
 * registers the built-in commands, each as a ConsoleCommand that carries a CommandHandler delegate
 * plus help text and parameter names. Initialise must run before Evaluate can find any of them.
 * Evaluate takes a raw input line, looks up its first word and passes the remaining words to that
 * command, whose handler receives them as CommandArgs. The handlers work through the game
 * managers, PlayerPrefs and Unity's Screen, and many of them hide the console window once they
 * act.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using com.raldaRex.dv8.util;
using VintageImageEffects;

namespace com.raldaRex.dv8.game
{
	public static class CmdManager
	{
		/// <summary>
		/// Add, Evaluate, the help listing and the "test" handler all share this table; keys are
		/// the exact, case-sensitive first word typed.
		/// </summary>
		public static Dictionary<string, ConsoleCommand> commands = new Dictionary<string, ConsoleCommand>();
		
		/// <summary>
		/// Registering a name that already exists replaces the earlier command. Callers attach help
		/// text and parameters to the returned command.
		/// </summary>
		public static ConsoleCommand Add(string name, CommandHandler handler)
		{
			ConsoleCommand cc = new ConsoleCommand(name);
			cc.handler = handler;
			commands[name] = cc;
			return cc;
		}

		/// <summary>
		/// Input is split on single spaces, so "map -m p1.m2" becomes ["map","-m","p1.m2"]: "map"
		/// selects the command and it receives ["-m","p1.m2"]. An unknown first word only logs a
		/// warning.
		/// </summary>
		public static void Evaluate(string command)
		{
			var split = new List<string>(command.Split(' '));
			if (split.Count == 0)
			{
				GameManager.UI.ConsoleLog(ConsoleLogType.WARNING, "No command was specified!");
				return;
			}
			var first = split[0];
			if (commands.ContainsKey(first))
			{
				// Drops the command name so the command sees only its own arguments.
				split.RemoveAt(0);
				commands[first].Evaluate(split);
			}
			else
			{
				GameManager.UI.ConsoleLog(ConsoleLogType.WARNING, "No command '" + first + "' was found!");
			}
		}

		private static void HandleClear(ConsoleCommand cmd, CommandArgs args)
		{
			GameManager.UI.ClearConsole();
		}

		private static void HandleClose(ConsoleCommand cmd, CommandArgs args)
		{
			GameManager.UI.ShowConsoleWindow(false);
		}

		/// <summary>
		/// Prints a header, then lets every registered command print its own help, in dictionary
		/// enumeration order.
		/// </summary>
		private static void HandleCmds(ConsoleCommand cmd, CommandArgs args)
		{
			GameManager.UI.ConsoleAddLog("[Commands]", Color.cyan);
			foreach (var kv in commands)
			{
				kv.Value.PrintHelp();
			}
		}

		private static void HandleExit(ConsoleCommand cmd, CommandArgs args)
		{
			GameManager.Quit();
		}

		/// <summary>
		/// Each block below builds a handler, registers it, then attaches help and parameters to
		/// the returned command; the handlers run only later, when Evaluate dispatches to them.
		/// </summary>
		public static void Initialise()
		{
			ConsoleCommand cmdHelp = Add("help", HandleCmds);
			cmdHelp.helpString = "Show the available commands.";

			// Has two modes. With --name it stores a player/map pair under that name. Without it,
			// --mapid is first tried as a saved name, then as a "playerId.mapId" pair, and only
			// then is the map joined.
			CommandHandler cmdMapHandler = (ConsoleCommand cmd, CommandArgs args) =>
			{
				args.AddAlias("mapid", "m");
				args.AddAlias("name", "n");
				args.AddAlias("playerid", "p");

				string mapName = args.GetString("name", string.Empty);
				string playerId = args.GetString("playerid", string.Empty);
				string mapId = args.GetString("mapid", string.Empty);

				if (args.IsSet("name"))
				{
					// We're setting a player's reference to a map for console shorthands.
					if (!args.IsSet("playerid") || !args.IsSet("mapid"))
					{
						GameManager.UI.ConsoleAddLog("Both --playerid and --mapid need to be set for the 'map' command,", Color.yellow);
						GameManager.UI.ConsoleAddLog("will use playerId and mapId of the current map to save.", Color.yellow);
						// Use this map
						playerId = MapManager.GetMapPlayerId();
						mapId = MapManager.GetThisUniqueId();
					}

					// Keys are prefixed with the name, so saving as "home" writes "PlayerIdhome"
					// and "MapIdhome"; saving again under the same name overwrites both.
					PlayerPrefs.SetString("PlayerId" + mapName, playerId);
					PlayerPrefs.SetString("MapId" + mapName, mapId);
					PlayerPrefs.Save();

					GameManager.UI.ConsoleAddLog("The mapId '" + mapId + "' and playerId '" + playerId + "' has been saved as '" + mapName + "'", Color.cyan);
				}
				else
				{
					// We're looking to join a map, check to see if the name specified as mapid param exists.
					string reference_playerId = PlayerPrefs.GetString("PlayerId" + mapId);
					string reference_mapId = PlayerPrefs.GetString("MapId" + mapId);

					// PlayerPrefs.GetString returns an empty string for a missing key, so the
					// alias counts only when both stored values exist.
					if (!string.IsNullOrEmpty(reference_mapId) && !string.IsNullOrEmpty(reference_playerId))
					{
						// We found a map and playerId stored with this name! Join it.
						GameManager.UI.ConsoleAddLog("Found map with the alias of '" + mapId + "', joining now...", Color.green);
						playerId = reference_playerId;
						mapId = reference_mapId;
					}
					else
					{
						// We couldn't find a map saved under this reference name, maybe a valid map name then?
						bool attemptId = true;
						if (args.IsSet("mapid"))
						{
							string test_mapid = args.GetString("mapid", string.Empty);
							if (test_mapid.Contains("."))
							{
								// Only a single dot is accepted: "p1.m2" gives playerId "p1" and
								// mapId "m2", while "a.b.c" splits into three parts and is left
								// unused.
								string[] splitMapId = test_mapid.Split('.');
								if (splitMapId.Length == 2)
								{
									// We got a valid reference in format of [playerId].[mapId]
									attemptId = false;
									playerId = splitMapId[0];
									mapId = splitMapId[1];
								}
							}
						}

						// Before we attempt to do anything, check that we don't want to send them back to their map! (Without playerid or mapid set to be explicit)
						if (attemptId && !args.IsSet("playerid") || !args.IsSet("mapid"))
						{
							// Fallback: Join our map.
							string my_id = MapManager.GetMapPlayerId();
							string my_mapid = MapManager.GetThisUniqueId();

							// Because && binds before ||, this branch runs when --mapid is
							// missing, or when no dotted pair was parsed and --playerid is
							// missing. It prints this map's own reference in playerId.mapId form
							// and returns without joining.
							GameManager.UI.ConsoleAddLog("Both --playerid and --mapid need to be set for the 'map' command.", Color.red);
							GameManager.UI.ConsoleAddLog("Your --mapid reference for this current map is " + my_id + "." + my_mapid, Color.white);
							return;
						}

						GameManager.UI.ConsoleAddLog("Joining the map with the credentials specified now...", Color.cyan);
					}
				}

				GameManager.UI.ShowConsoleWindow(false);
				// Reached after saving a name, after finding an alias, or with explicit values;
				// the console is hidden before the join starts.
				ActionManager.StartJoinOtherMap(playerId, mapId, false, false);
				return;
			};
			ConsoleCommand cmdMap = Add("map", cmdMapHandler);
			cmdMap.AddParameter("--name -n", "name");
			cmdMap.AddParameter("--playerid -p", "playerId");
			cmdMap.AddParameter("--mapid -m", "mapId");
			cmdMap.AddHelpLine("Join a map by reference, or save a reference to disk.");

			ConsoleCommand cmdClose = Add("close", HandleClose);
			cmdClose.helpString = "Close the console.";

			ConsoleCommand cmdExit = Add("exit", HandleExit);
			cmdExit.helpString = "Exit the application.";

			// Shortcut to add all the ImageEffectBase filters into a list per index
			ImageEffectBase[] filterList = GameManager.Camera.cameraFilters;
			// Keeps at most one of the camera's filters enabled, chosen by --id.
			CommandHandler commandFilterHandler = (ConsoleCommand cmd, CommandArgs args) =>
			{
				args.AddAlias("id", "i");

				// Accepted ids run from 0 to filterList.Length inclusive; with 5 filters, -i 6 is
				// rejected and -i 5 is allowed.
				if (!args.IsSet("id") || (args.GetInt("id", 0) > filterList.Length || args.GetInt("id", 0) < 0))
				{
					GameManager.UI.ConsoleAddLog("--id needs to be set to a value between 0 and " + filterList.Length + "!", Color.red);
					return;
				}

				// Ids above 5 are clamped to 5 before matching.
				int filter = Mathf.Clamp(args.GetInt("id", 0), 0, 5);

				var array = GameManager.Camera.gameObject.GetComponentsInChildren<Component>(true);
				var arrayFX = new List<ImageEffectBase>();
				foreach (var c in array)
				{
					if (c is ImageEffectBase)
					{
						if (c.gameObject == GameManager.Camera.gameObject)
						{
							arrayFX.Add(c as ImageEffectBase);
						}
					}
				}

				// An empty filter list logs an error. This check comes after the id test, and with
				// an empty list that test accepts only id 0.
				if (filterList.Length == 0)
				{
					GameManager.UI.ConsoleAddLog("There are no ImageEffectBase components on the camera!", Color.red);
					return;
				}
				else
				{
					for (int i = 0; i < filterList.Length; i++)
					{
						var fx = filterList[i];
						// Comparing with i + 1 makes ids one-based: -i 2 enables filterList[1] and
						// turns off all the others, and -i 0 turns every filter off.
						if (i + 1 == filter)
						{
							fx.enabled = true;
						}
						else
						{
							fx.enabled = false;
						}
					}
				}

				GameManager.UI.ShowConsoleWindow(false);
				return;
			};

			ConsoleCommand cmdFilter = Add("filter", commandFilterHandler);
			cmdFilter.AddParameter("--id -i", "id");
			// The range shown in help uses the filter count as it was when Initialise ran.
			cmdFilter.AddHelpLine("Set the camera filter. Between 0 and " + filterList.Length + ".");

			// Kills this map's avatar
			CommandHandler commandKillAvatarHandler = (ConsoleCommand cmd, CommandArgs args) => {
				AvatarObject avatar = MapManager.GetAvatar();
				// Applies damage equal to the avatar's maximum health through the world-damage
				// path.
				avatar.TakeWorldDamage(avatar.GetMaxHealth());

				GameManager.UI.ShowConsoleWindow(false);
				return;
			};
			ConsoleCommand cmdKillAvatar = Add("killavatar", commandKillAvatarHandler);
			cmdKillAvatar.helpString = "Kill this map's avatar.";

			// Respawns this map's avatar
			CommandHandler commandRespawnHandler = (ConsoleCommand cmd, CommandArgs args) => {
				MapManager.GetAvatar().DoAvatarRespawn(false, false);
			};
			ConsoleCommand cmdRespawn = Add("respawn", commandRespawnHandler);
			cmdRespawn.helpString = "Respawn this map's avatar.";

			// Play an autosave file (Singleplayer only).
			CommandHandler commandPlayHandler = (ConsoleCommand cmd, CommandArgs args) =>
			{
				// After -f is aliased, the handler reads the argument under the long name "file".
				args.AddAlias("f", "file");

				if (!args.IsSet("file"))
				{
					GameManager.UI.ConsoleAddLog("You need to set a file (--file or -f) without .txt", Color.red);
					return;
				}

				string fileName = args.GetString("file", string.Empty);

				GameManager.UI.ShowConsoleWindow(false);
				// The name is passed without the .txt extension, as the error message above asks.
				MapManager.LoadCampaignMap(fileName);
				return;
			};
			ConsoleCommand cmdPlay = Add("play", commandPlayHandler);
			cmdPlay.AddHelpLine("Play a singleplayer map, use file name without .txt");
			cmdPlay.AddParameter("--file -f", "file");

			// Test to do something in the application.
			CommandHandler commandTestHandler = (ConsoleCommand cmd, CommandArgs args) => {
				GameManager.UI.ShowConsoleWindow(false);

				// Goes through the normal dispatcher, which works because every command is
				// registered before any handler runs. It resets AdvisorPostWalkthrough to 0 before
				// raising the scenario event.
				Evaluate("prefset -t int -k AdvisorPostWalkthrough -v 0");
				EventManager.OnScenarioEvent("AttackSummaryClosed", null);
			};
			ConsoleCommand cmdTest = Add("test", commandTestHandler);
			cmdTest.helpString = "Test the latest in-dev feature.";

			// Sets the updates per second of the server
			CommandHandler commandTimescaleHandler = (ConsoleCommand cmd, CommandArgs args) =>
			{
				args.AddAlias("time", "t");
				if (args.IsSet("t"))
				{
					// Reads -t through the alias registered above and writes the integer straight
					// into the server settings.
					SettingsManager.Server.timeSyncInterval = args.GetInt("t", 0);
					GameManager.UI.ConsoleAddLog("You have set the time sync interval to " + args.GetInt("t", 0), Color.yellow);
				}
				else
				{
					GameManager.UI.ConsoleAddLog("You didn't specify a time sync interval --time!", Color.red);
				}
			};
			ConsoleCommand cmdTimescale = Add("timescale", commandTimescaleHandler);
			cmdTimescale.AddParameter("--time -t", "time");

			// Shows the ability of a certain coreId at a given position.
			CommandHandler commandAbHandler = (ConsoleCommand cmd, CommandArgs args) => {
				// -a names the core ability, and -x and -y give the ground position, with -y
				// setting the z axis. The position defaults to 7,7, and no parameters are
				// registered on this command.
				vo.AbilityVO coreAbility = GameManager.GetAbilityCoreData(args.GetString("a", string.Empty));
				AbilityInfo abilityPrefab = null;

				int posX = 7;
				int posZ = 7;
				if (args.IsSet("x")) { posX = args.GetInt("x", 0); }
				if (args.IsSet("y")) { posZ = args.GetInt("y", 0); }

				// Try to find the prefab to load
				foreach(AbilityPrefabKV prefab in GameSettings.Prefabs.abilities)
				{
					// The loop does not stop at a match, so the last prefab with this id wins.
					if (prefab.abilityId == coreAbility.id)
					{
						abilityPrefab = prefab.prefab;
					}
				}

				// The ability is spawned at grid cell 7,7 first and then moved to the requested
				// position below.
				AbilityInfo ability = UnityEngine.Object.Instantiate(abilityPrefab, new ColumnRow(7, 7).ToVec3(0f), Quaternion.identity) as AbilityInfo;

				List<AttackInfo> attackInfoList = new List<AttackInfo>();
				AttackInfo info = new AttackInfo();
				attackInfoList.Add(info);

				ability.transform.position = new Vector3(posX, 0, posZ);
				ability.ability = coreAbility;
				ability.radius = coreAbility.radius;
				// With --remote the attacker id is "0"; otherwise it is the local player's id.
				ability.attackerId = args.IsSet("remote") ? "0" : PlayerManager.GetLocalPlayerId();
				ability.attackInfo = attackInfoList;
				ability.onAttackFinished = (AbilityInfo a, List<AttackInfo> b) => { };
				// OnSetUp is sent only after every field is set, so receivers see the finished
				// setup; objects with no receiver are skipped.
				ability.SendMessage("OnSetUp", SendMessageOptions.DontRequireReceiver);

				GameManager.UI.ShowConsoleWindow(false);
				return;
			};
			Add("ab", commandAbHandler);

			// Set a PlayerPref value.
			CommandHandler commandPrefsSetHandler = (ConsoleCommand cmd, CommandArgs args) => {
				args.AddAlias("name", "key", "k");
				args.AddAlias("value", "v");
				args.AddAlias("type", "t");

				// The type picks the PlayerPrefs setter: "prefset -t int -k Volume -v 3" stores
				// int 3. For "int" and "float" the value goes through Convert, which throws on
				// non-numeric text; any other type, or none, stores a string.
				string type = args.GetString("t", null);
				if (args.IsSet("k") && args.IsSet("v"))
				{
					string key = args.GetString("k", string.Empty);
					string value = args.GetString("v", string.Empty);

					if (type == "int")
					{
						PlayerPrefs.SetInt(key, Convert.ToInt32(value));
					}
					else if (type == "float")
					{
						PlayerPrefs.SetFloat(key, Convert.ToSingle(value));
					}
					else
					{
						PlayerPrefs.SetString(key, value);
					}
					// The echo shows the raw value text, whatever type it was stored as.
					GameManager.UI.ConsoleAddLog(string.Format("PlayerPrefs.{0} = {1}", key, value), Color.cyan);
				}
				else
				{
					GameManager.UI.ConsoleAddLog("You didn't specify a key --key or a value --value", Color.red);
				}

				return;
			};
			ConsoleCommand cmdPrefsSet = Add("prefset", commandPrefsSetHandler);

			// Request the territory control data.
			CommandHandler commandTerritoryListHandler = (ConsoleCommand cmd, CommandArgs args) => {
				ActionManager.DoRequestGetTerritoryList();
				GameManager.UI.ShowConsoleWindow(false);
			};
			ConsoleCommand cmdTerritoryList = Add("territorylist", commandTerritoryListHandler);
			cmdTerritoryList.helpString = "Retrieve Territory Control data";

			// Help and parameters for prefset are attached here, after territorylist; this works
			// because Add returned the same object that the table holds.
			cmdPrefsSet.helpString = "Set a value in PlayerPrefs";
			cmdPrefsSet.AddParameter("--key -k --name", "key");
			cmdPrefsSet.AddParameter("--value -v", "value");
			cmdPrefsSet.AddParameter("--type -t", "type");

			// Get a PlayerPref value.
			CommandHandler commandPrefGetHandler = (ConsoleCommand cmd, CommandArgs args) => {
				args.AddAlias("name", "key", "k");
				args.AddAlias("type", "t");

				// Unlike prefset, --type is required here; any type other than "int" or "float"
				// reads a string. Missing keys read back as 0 or as empty text from PlayerPrefs.
				if (args.IsSet("t"))
				{
					string type = args.GetString("t", string.Empty);
					if (args.IsSet("k"))
					{
						string key = args.GetString("k", string.Empty);
						string value = string.Empty;
						if (type == "int")
						{
							value = PlayerPrefs.GetInt(key).ToString();
						}
						else if (type == "float")
						{
							value = PlayerPrefs.GetFloat(key).ToString();
						}
						else
						{
							value = PlayerPrefs.GetString(key);
						}
						GameManager.UI.ConsoleAddLog(string.Format("PlayerPrefs.{0} = {1}", key, value), Color.cyan);
					}
					else
					{
						GameManager.UI.ConsoleAddLog("You didn't specify a key --key!", Color.red);
					}
				}
				else
				{
					GameManager.UI.ConsoleAddLog("You didn't specify a data type --type!", Color.red);
				}

				return;
			};
			ConsoleCommand cmdPrefGet = Add("prefget", commandPrefGetHandler);
			cmdPrefGet.helpString = "Retrieve a value from PlayerPrefs";
			cmdPrefGet.AddParameter("--key -k --name", "key");
			cmdPrefGet.AddParameter("--type -t", "type");

			// Get current resolution, and supported ones.
			CommandHandler commandResolutionGetHandler = (ConsoleCommand cmd, CommandArgs args) => {
				// Logs the current display resolution first, then every mode Unity reports as
				// supported, each in width x height form.
				Resolution res = Screen.currentResolution;
				GameManager.UI.ConsoleAddLog(string.Format("Current resolution: {0}x{1}", res.width, res.height), Color.white);
				GameManager.UI.ConsoleAddLog("Resolutions Supported:", Color.green);

				Resolution[] resolutions = Screen.resolutions;
				foreach (Resolution resolution in resolutions)
				{
					GameManager.UI.ConsoleLog(ConsoleLogType.INFO, string.Format("{0}x{1}", resolution.width, resolution.height));
				}
			};
			ConsoleCommand cmdResolutionGet = Add("getres", commandResolutionGetHandler);
			cmdResolutionGet.helpString = "Lists all supported resolutions on this device.";

			// Sets the resolution
			CommandHandler commandResolutionSetHandler = (ConsoleCommand cmd, CommandArgs args) =>
			{
				if (args.IsSet("r"))
				{
					string resolutionString = args.GetString("r", string.Empty);
					// Expects "WxH": "1280x720" gives w 1280 and h 720. Input that does not split
					// into exactly two parts is ignored, and non-numeric parts throw from Convert.
					// The resolution is always set full screen.
					string[] wh = resolutionString.Split("x".ToCharArray());

					if (wh.Length == 2)
					{
						int w = Convert.ToInt32(wh[0]);
						int h = Convert.ToInt32(wh[1]);

						// Set the resolution, and check the current resolution after a short delay.
						Screen.SetResolution(w, h, true);
						GameManager.UI.ConsoleAddLog(string.Format("Attemptong to set {0}x{1}", w, h), Color.green);
						// A one-shot timer reads the value back later, because Unity applies
						// SetResolution after the current frame.
						new Timer(0.00001f, 1, () =>
						{
							Resolution res = Screen.currentResolution;
							GameManager.UI.ConsoleAddLog(string.Format("New resolution: {0}x{1}", res.width, res.height), Color.white);
						}, TimerType.FIXED);
					}
				}
			};
			ConsoleCommand cmdResolutionSet = Add("setres", commandResolutionSetHandler);
			cmdResolutionSet.helpString = "Set rendering resolution -r WxH";

			// Spawns an ability effect prefab at a given position.
			CommandHandler commandAbilityHandler = (ConsoleCommand cmd, CommandArgs args) =>
			{
				// Without -a nothing happens. Unlike "ab", the prefab lookup stops at the first
				// match.
				args.AddAlias("id", "a");
				args.AddAlias("pos", "p");

				if (args.IsSet("a"))
				{
					string abilityId = args.GetString("a", string.Empty);
					AbilityInfo effectPrefab = null;
					foreach (AbilityPrefabKV prefab in GameSettings.Prefabs.abilities)
					{
						if (prefab.abilityId == abilityId)
						{
							effectPrefab = prefab.prefab;
							break;
						}
					}

					if (effectPrefab == null)
					{
						GameManager.UI.ConsoleAddLog("No effect prefab found for Ability " + abilityId, Color.red);
						return;
					}

					Vector3 position = Vector3.zero;
					if (args.IsSet("p"))
					{
						string positionString = args.GetString("p", string.Empty);
						// Coordinates come in x,z,y order: "3,4" gives (3, 0, 4) and "3,4,2" gives
						// (3, 2, 4); any missing part stays 0.
						string[] coords = positionString.Split(",".ToCharArray());
						int count = coords.Length;
						if (count > 0)
						{
							position.x = Convert.ToSingle(coords[0]);
							if (count > 1)
							{
								position.z = Convert.ToSingle(coords[1]);
								if (count > 2)
								{
									position.y = Convert.ToSingle(coords[2]);
								}
							}
						}
					}

					GameManager.UI.ShowConsoleWindow(false);
					UnityEngine.Object.Instantiate(effectPrefab, position, Quaternion.identity);
				}
			};
			ConsoleCommand cmdAbility = Add("ability", commandAbilityHandler);
			cmdAbility.helpString = "Show an ability effect -id coreId -pos x,z,y";
			cmdAbility.AddParameter("-id -a", "a");
			cmdAbility.AddParameter("-pos -p", "p");

			// Starts an encounter
			CommandHandler commandEncounterHandler = (ConsoleCommand cmd, CommandArgs args) => {
				// Sends the start-encounter request with true, then hides the console.
				ActionManager.DoRequestStartEncounter(true);
				GameManager.UI.ShowConsoleWindow(false);
			};
			ConsoleCommand cmdEncouter = Add("encounter", commandEncounterHandler);
			cmdEncouter.helpString = "Start an encounter";

			CommandHandler commandDisconnectHandler = (ConsoleCommand cmd, CommandArgs args) => {
				GameManager.UI.ShowConsoleWindow(false);
				// Shows the disconnect popup with a fixed test message.
				GameManager.UI.PopupDisconnect("Test from console command");
			};
			ConsoleCommand cmdDisconnect = Add("disconnect", commandDisconnectHandler);
			cmdDisconnect.helpString = "Disconnects from server";

			CommandHandler commandKillConnHandler = (ConsoleCommand cmd, CommandArgs args) => {
				GameManager.UI.ShowConsoleWindow(false);
				GameManager.Server.KillConnection();
			};
			ConsoleCommand cmdKillConn = Add("kill", commandKillConnHandler);
			cmdKillConn.helpString = "Kills server connection";

			// Show info about who you are and what you are connected to
			CommandHandler commandInfoHandler = (ConsoleCommand cmd, CommandArgs args) => {
				// Logs the user id, the local player id and the current map id on one line.
				string message = string.Format("UserId: {0}, PlayerId: {1}, Current map: {2}", GameManager.UserId, PlayerManager.GetLocalPlayerId(), MapManager.GetThisUniqueId());
				GameManager.UI.ConsoleLog(ConsoleLogType.INFO, message);
			};
			ConsoleCommand cmdInfo = Add("id", commandInfoHandler);
			cmdInfo.helpString = "Display user info";

			// Disables shield
			CommandHandler commandDisableShieldHandler = (ConsoleCommand cmd, CommandArgs args) =>
			{
				// Requests the shield off only on the local player's own map, and only when that
				// map has a shield.
				if (MapManager.IsLocalPlayersMap() && MapManager.HasShield(false))
				{
					ActionManager.DoRequestDisableShield(null);
				}
			};
			ConsoleCommand cmdDisableShield = Add("disable", commandDisableShieldHandler);
			cmdDisableShield.helpString = "Disable shield";

			// Simulate being kicked from an enemy player's base
			CommandHandler commandKickFromMapHandler = (ConsoleCommand cmd, CommandArgs args) =>
			{
				// Acts only when visiting another player's map outside alert mode: it shows the
				// kick popup, then returns to the local map.
				if (!MapManager.IsLocalPlayersMap() && !GameManager.IsAlertMode())
				{
					GameManager.UI.ShowConsoleWindow(false);
					GameManager.UI.ShowGenericPopup("@baseAlertKickTitle", "@baseAlertKick", "BASE_ALERT_KICK", false);
					GameManager.GoToLocalMap();
				}
			};
			ConsoleCommand cmdKickFromMap = Add("kickfrommap", commandKickFromMapHandler);
			cmdKickFromMap.helpString = "Simulates being kicked from an enemy player's map";

			// Go over building to check which pos it's actually at.
			CommandHandler commandDebugPosAt = (ConsoleCommand cmd, CommandArgs args) =>
			{
				// -e also closes the console; position debugging is switched on either way.
				args.AddAlias("e", "exit");
				if (args.IsSet("e"))
				{
					GameManager.UI.ShowConsoleWindow(false);
				}
				SelectionManager.debugPos = true;
			};
			ConsoleCommand cmdDebugPos = Add("debugpos", commandDebugPosAt);
			cmdDebugPos.helpString = "Tap a position on the map to log occupying objects";
		}
	}
}
