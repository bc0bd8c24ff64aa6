// The start: the root objects of the game's first scene and of the unit viewer scene, made with the game's own components as the engine would load them.
using System.Collections.Generic;
using System.Linq;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using UnityEngine;

namespace Host
{
    public static class Scene
    {
        private static readonly HashSet<int> s_Shown = new HashSet<int>();
        private static IReadOnlyList<string> s_Screen = new string[0];

        /// <summary>
        /// The first scene: Initializer, GameSettings (with what the scene sets: the broker, the
        /// build, the services and the prefabs that it names), StartGUI, GameController (with the
        /// map's parent), and
        /// "Control" with EasyTouch, the MainCamera (CameraController with its audio prefab and its
        /// image filter, its clone camera as child 0) and TouchInputController. With walkthroughDebug
        /// the device logs in with the walkthrough account. The intro's objects (IntroScene) are not
        /// made, so the scene shows no intro.
        /// </summary>
        public static void CreateGame(bool releaseMode, string brokerUrl, bool walkthroughDebug = false)
        {
            GameSettings settings = NewSettings();
            settings.brokerConfig.url = brokerUrl;
            settings.releaseMode = releaseMode;
            settings.walkthroughDebug = walkthroughDebug;
            settings.showIntro = false;
            settings.activeServices.abilityService = true;
            settings.activeServices.territoryControlService = true;
            settings.activeServices.clanService = true;
            Wake(settings);

            StartGUI startGUI = new GameObject("StartGUI").AddComponent<StartGUI>();
            GameController controller = new GameObject("GameController").AddComponent<GameController>();
            controller.startGUI = startGUI;
            controller.mapParent = new GameObject("Map");

            GameObject control = new GameObject("Control");
            GameObject easyTouch = new GameObject("EasyTouch");
            easyTouch.transform.parent = control.transform;
            easyTouch.AddComponent<EasyTouch>();

            GameObject mainCamera = new GameObject("MainCamera");
            mainCamera.tag = "MainCamera";
            mainCamera.transform.parent = control.transform;
            mainCamera.AddComponent<Camera>();
            GameObject cloneCamera = new GameObject("CloneCamera");
            cloneCamera.transform.parent = mainCamera.transform;
            cloneCamera.AddComponent<Camera>();
            CameraController cameraController = mainCamera.AddComponent<CameraController>();
            cameraController.audioPrefab = Load<GameObject>("GameLogic/AudioListener");
            cameraController.cameraFilters = new[] { mainCamera.AddComponent<VintageImageEffects.ImageEffectBase>() };

            control.AddComponent<TouchInputController>().camera = cameraController;
        }

        /// <summary>
        /// The game's Initializer and GameSettings (with the prefabs that it names), asleep until
        /// Wake, once the scene has set the rest (GameSettings' Awake makes the interface). As a
        /// scene loads, its objects are all there before any wakes, and they wake by the scene's
        /// execution order: Initializer (the schema, the UI and the language) before GameSettings,
        /// which it finds by GameSettings.Read's scene search. So the two are made under an inactive
        /// object, woken together in that order, then made roots.
        /// </summary>
        private static GameSettings NewSettings()
        {
            GameObject loading = new GameObject("Loading");
            loading.SetActive(false);
            GameObject initializer = new GameObject("Initializer");
            initializer.transform.parent = loading.transform;
            initializer.AddComponent<Initializer>();
            GameObject settingsObject = new GameObject("GameSettings");
            settingsObject.transform.parent = loading.transform;
            GameSettings settings = settingsObject.AddComponent<GameSettings>();
            SetPrefabs(settings.prefabDefines);
            return settings;
        }

        /// <summary>Wakes what NewSettings made, in the scene's order, and makes them roots.</summary>
        private static void Wake(GameSettings settings)
        {
            GameObject loading = settings.transform.parent.gameObject;
            loading.SetActive(true);
            foreach (Transform woken in loading.transform.Cast<Transform>().ToList())
            {
                woken.parent = null;
            }
            Object.DestroyImmediate(loading);
        }

        /// <summary>The prefabs that the scene's GameSettings names.</summary>
        private static void SetPrefabs(PrefabConfig prefabs)
        {
            prefabs.interfaceController = Load<InterfaceController>("UI/InterfaceController");
            prefabs.areaOfEffect = Load<GameObject>("GameLogic/Markers/AreaOfEffect");
            prefabs.selectRadius = Load<GameObject>("GameLogic/Markers/SelectRadius");
            prefabs.mapPointer = Load<GameObject>("GameLogic/Markers/MapPointer");
            prefabs.queueWaypoint = Load<GameObject>("GameLogic/Markers/QueueWaypoint");
            prefabs.attackZone = Load<AttackZone>("GameLogic/HUD/AttackZone");
            prefabs.unitIndicator = Load<UnitIndicator>("GameLogic/HUD/UnitIndicator");
            prefabs.turretVisionTile = Load<GameObject>("GameLogic/HUD/TurretVisionTile");
            prefabs.placementDust = Load<GameObject>("GameLogic/Effects/PlacementDust");
            prefabs.crateObject = Load<CrateObject>("GameLogic/Crate");
            prefabs.territoryFlag = Load<TerritoryControlFlag>("GameLogic/TerritoryFlag");
            prefabs.abilities = new[] { new AbilityPrefabKV { abilityId = "1", prefab = Load<AbilityInfo>("GameLogic/Abilities/AirStrike") } };
        }

        private static T Load<T>(string path) where T : Object
        {
            return (T)Resources.Load(path, typeof(T));
        }

        /// <summary>
        /// The unit viewer scene: the game's GameSettings, which the game's unit prefabs
        /// read, with the prefabs that it names (the interface, whose HUD Initializer's ad controller
        /// reaches); Initializer, whose schema parachutes a unit in; UnitViewer with the Rotator that
        /// its Awake reads, the AudioSource that its Recharge and Reload buttons play and the
        /// InstantiateFromList it uses (the unit prefabs of the game's map, each new one replacing
        /// the last on the turntable); and a MainCamera orbiting it with CameraOrbit.
        /// </summary>
        public static void CreateViewer()
        {
            Wake(NewSettings());
            GameObject viewer = new GameObject("UnitViewer");
            viewer.AddComponent<Rotator>().rotation = new Vector3(0f, 20f, 0f);
            viewer.AddComponent<AudioSource>();
            InstantiateFromList units = viewer.AddComponent<InstantiateFromList>();
            units.prefab = new[] { Load<GameObject>("Units/Trooper/Trooper"), Load<GameObject>("Units/Tank/Tank") };
            units.parent = true;
            units.replace = true;
            viewer.AddComponent<UnitViewer>().instantiator = units;

            GameObject mainCamera = new GameObject("MainCamera");
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<CameraOrbit>().cameraTarget = viewer.transform;
        }

        /// <summary>The labels and boxes of the screen that differ from those the last call saw, in place.</summary>
        public static List<string> ChangedScreenTexts()
        {
            List<string> changed = new List<string>();
            IReadOnlyList<string> shown = GUIScreen.Shown;
            for (int i = 0; i < shown.Count; i++)
            {
                if (i >= s_Screen.Count || s_Screen[i] != shown[i])
                {
                    changed.Add(shown[i]);
                }
            }
            s_Screen = shown;
            return changed;
        }

        /// <summary>A line typed into the console window, as typing into its input field would; the
        /// window is opened first, as the three-finger tap of a development build opens it.</summary>
        public static void TypeIntoConsole(string line)
        {
            ConsoleWindow console = InterfaceController.Instance == null ? null : InterfaceController.Console;
            if (console == null)
            {
                System.Console.WriteLine("There is no console window to type into yet: it comes with the interface.");
                return;
            }
            if (!console.IsOpen())
            {
                GameManager.UI.ShowConsoleWindow(true);
            }
            console.input.text = line;
            console.input.onEndEdit.Invoke(line);
        }

        /// <summary>The lines that the console window has added since the last call, as the screen shows them.</summary>
        public static List<string> NewConsoleLines()
        {
            List<string> lines = new List<string>();
            ConsoleWindow console = InterfaceController.Instance == null ? null : InterfaceController.Console;
            if (console == null)
            {
                return lines;
            }
            foreach (ConsoleLog log in console.output.GetComponentsInChildren<ConsoleLog>(true))
            {
                if (s_Shown.Add(log.GetInstanceID()))
                {
                    lines.Add(log.text.text);
                }
            }
            return lines;
        }
    }
}
