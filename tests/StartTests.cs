using System;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The two scenes as the host makes them, and their frames. The game's UI root
    /// (InterfaceController) comes from a prefab, which is not there: GameController.Start stops at
    /// its first line, GameManager.UI.ShowLoadingScreen (GameController.cs:52), before it adds the
    /// connectors and calls server.Initialize.
    /// </summary>
    public class StartTests : EngineTest
    {
        [Fact]
        public void TheGameSceneSetsUpItsSettingsSchemaAndLanguageThenStopsAtTheLoadingScreen()
        {
            ExceptionLog exceptions = RunFrames(delegate { Scene.CreateGame(true, "http://127.0.0.1:1"); });

            // GameSettings.Read is the scene's, with what the scene sets.
            Assert.Same(GameObject.Find("GameSettings").GetComponent<GameSettings>(), GameSettings.Read);
            Assert.True(GameSettings.Read.releaseMode);
            Assert.Equal("http://127.0.0.1:1/server/", GameSettings.Broker.GetServerUrl());

            // Initializer: the schema, its UI and the language files (engine, then schema).
            Assert.IsType<ModernWarsSchema>(GameManager.Schema);
            Assert.IsType<ModernWarsUI>(GameManager.UI);
            Assert.Equal("english", LangManager.Language);
            Assert.Equal("Connecting...", L.S("gameConnecting"));
            Assert.Equal("Commander", L.S("commanderName"));

            // GameController.Start stops at the loading screen: no connector, no login.
            Assert.Contains(exceptions, e => e.Contains("InterfaceController.get_Loading()") && e.Contains("GameController.Start()"));
            Assert.Null(GameObject.Find("GameController").GetComponent<SFS2XConnector>());
        }

        [Fact]
        public void TheViewerSceneRunsItsFramesWithTheCameraOrbitingTheViewer()
        {
            ExceptionLog exceptions = RunFrames(Scene.CreateViewer);

            Assert.Empty(exceptions);
            // CameraOrbit eases out to its distance from its target, the viewer.
            Vector3 camera = GameObject.Find("MainCamera").transform.position;
            Vector3 viewer = GameObject.Find("UnitViewer").transform.position;
            Assert.Equal(5f, (camera - viewer).magnitude, 3);
        }

        /// <summary>Makes the scene and runs two seconds of frames, keeping the exceptions logged.</summary>
        private static ExceptionLog RunFrames(Action createScene)
        {
            using (ExceptionLog exceptions = new ExceptionLog())
            {
                createScene();
                EngineLoop.Run(2f);
                return exceptions;
            }
        }
    }
}
