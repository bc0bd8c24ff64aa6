// The start: the root objects of the game's first scene and of the unit viewer scene, made with the game's own components as the engine would load them.
using com.raldaRex.dv8;
using UnityEngine;

namespace Host
{
    public static class Scene
    {
        /// <summary>
        /// The first scene: GameSettings (with what the scene sets), Initializer, StartGUI,
        /// GameController, and "Control" with EasyTouch, the MainCamera (CameraController, its clone
        /// camera as child 0) and TouchInputController.
        /// </summary>
        public static void CreateGame(bool releaseMode, string brokerUrl)
        {
            GameSettings settings = new GameObject("GameSettings").AddComponent<GameSettings>();
            settings.brokerConfig.url = brokerUrl;
            settings.releaseMode = releaseMode;

            new GameObject("Initializer").AddComponent<Initializer>();
            StartGUI startGUI = new GameObject("StartGUI").AddComponent<StartGUI>();
            GameController controller = new GameObject("GameController").AddComponent<GameController>();
            controller.startGUI = startGUI;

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

            control.AddComponent<TouchInputController>().camera = cameraController;
        }

        /// <summary>
        /// The unit viewer scene of 002_part: UnitViewer with the Rotator that its Awake reads and
        /// the InstantiateFromList it uses, and a MainCamera orbiting it with CameraOrbit.
        /// </summary>
        public static void CreateViewer()
        {
            GameObject viewer = new GameObject("UnitViewer");
            viewer.AddComponent<Rotator>();
            InstantiateFromList units = viewer.AddComponent<InstantiateFromList>();
            viewer.AddComponent<UnitViewer>().instantiator = units;

            GameObject mainCamera = new GameObject("MainCamera");
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<CameraOrbit>().cameraTarget = viewer.transform;
        }

        /// <summary>A line typed into the console window, as typing into its input field would.</summary>
        public static void TypeIntoConsole(string line)
        {
            ConsoleWindow console = InterfaceController.Instance == null ? null : InterfaceController.Console;
            if (console == null)
            {
                System.Console.WriteLine("There is no console window to type into: it comes with the interface.");
                return;
            }
            console.input.text = line;
            console.input.onEndEdit.Invoke(line);
        }
    }
}
