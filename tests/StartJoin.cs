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
        public static GameController Boot(string brokerUrl, bool releaseMode = true)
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
            return controller;
        }
    }
}
