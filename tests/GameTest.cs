using com.raldaRex.dv8.game;
using GameServerStandIn;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Base of the tests that act as the player: each boots the start as host/ does (the broker
    /// stand-in on a free port, the first scene, its frames) to the loaded base, and keeps the
    /// exceptions that the engine logs.
    /// </summary>
    public abstract class GameTest : EngineTest
    {
        private readonly Broker broker = Broker.Start(0);
        protected readonly ExceptionLog Exceptions = new ExceptionLog();

        public override void Dispose()
        {
            Exceptions.Dispose();
            broker.Stop();
            base.Dispose();
        }

        /// <summary>Boots the start and runs its frames until the base has loaded and the loading screen has closed.</summary>
        protected void Boot(bool releaseMode = true)
        {
            Scene.CreateGame(releaseMode, broker.Url);
            bool loaded = EngineLoop.RunUntil(() => MapManager.HasMapData() && !GameManager.UI.IsLoadingScreen(), 20f);
            Assert.True(loaded, "The base did not load. " + string.Join(System.Environment.NewLine, Exceptions));
            EngineLoop.Run(0.5f);
            Assert.Empty(Exceptions);
        }

        /// <summary>Quits and boots the start again, as a new start of the app on the same device.</summary>
        protected void Restart(bool releaseMode = true)
        {
            EngineLoop.Reset();
            ForgetDestroyedHandlers();
            Boot(releaseMode);
        }
    }
}
