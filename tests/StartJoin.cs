using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using Host;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// The start as host/ runs it, joined where it stops: GameController.Start stops at its
    /// loading screen (GameController.cs:52), so its lines after the loading text run here as it
    /// runs them, up to server.Initialize (the broker login) and the resolution it sets last.
    /// </summary>
    public static class StartJoin
    {
        /// <summary>
        /// Boots the start, joined, and runs its frames (5 seconds at most) until its login stops at
        /// the connection (see BrokerTests); gives that stop as logged, or null.
        /// </summary>
        public static string Boot(string brokerUrl, bool releaseMode = true)
        {
            using (ExceptionLog exceptions = new ExceptionLog())
            {
                Join(brokerUrl, releaseMode);
                EngineLoop.RunUntil(() => exceptions.Exists(IsConnectionStop), 5f);
                return exceptions.Find(IsConnectionStop);
            }
        }

        private static bool IsConnectionStop(string exception)
        {
            return exception.Contains("SFS2XConnector.Connect(");
        }

        private static void Join(string brokerUrl, bool releaseMode)
        {
            Scene.CreateGame(releaseMode, brokerUrl);
            EngineLoop.Step();

            GameController controller = Object.FindObjectOfType<GameController>();
            controller.server = controller.gameObject.AddComponent<SFS2XConnector>();
            controller.broker = controller.gameObject.AddComponent<BrokerConnector>();
            controller.broker.server = controller.server;
            controller.server.broker = controller.broker;
            ActionManager.SetGameController(controller);
            GameManager.SetGameController(controller);

            Application.targetFrameRate = GameSettings.Read.androidFrameRate;
            QualitySettings.vSyncCount = (int)GameSettings.Read.androidVSyncCount;
            RenderSettings.fog = false;
            Time.fixedDeltaTime = GameSettings.Read.fixedDeltaTime;
            PrefabManager.NewPool("GameLogic");
            // The scene holds no FPSDisplay or PingDisplay for a release build to destroy.
            GameManager.Initialise();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            PurchaseManager.Init();

            controller.server.Initialize();
            GameSettings.Read.resolutionDownScaling.SetResolution(GameManager.Camera.camera);
        }
    }
}
