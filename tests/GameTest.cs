using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using GameServerStandIn;
using Host;
using UnityEngine;
using UnityEngine.UI;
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

        protected GameTest()
        {
            // A new start meets a new game server, which reads its data files afresh.
            GameServer.Instance = new GameServer();
        }

        public override void Dispose()
        {
            Exceptions.Dispose();
            broker.Stop();
            base.Dispose();
        }

        /// <summary>Boots the start and runs its frames until the base (or, with walkthroughDebug, the
        /// walkthrough's map) has loaded and the loading screen has closed.</summary>
        protected void Boot(bool releaseMode = true, bool walkthroughDebug = false)
        {
            ForgetLastStart();
            Scene.CreateGame(releaseMode, broker.Url, walkthroughDebug);
            bool loaded = EngineLoop.RunUntil(() => MapManager.HasMapData() && !GameManager.UI.IsLoadingScreen(), 20f);
            Assert.True(loaded, "The base did not load. " + string.Join(System.Environment.NewLine, Exceptions));
            EngineLoop.Run(0.5f);
            Assert.Empty(Exceptions);
        }

        /// <summary>
        /// What a new process holds none of yet: setup data (so the start asks for it again), the
        /// territory and clan services (whose events hold the last start's dialogs), a pending repair
        /// dialog (whose timer went with the last start), a training queue, a walkthrough, a map and
        /// its room.
        /// </summary>
        private static void ForgetLastStart()
        {
            typeof(GameManager).GetField("setupData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(GameManager).GetField("_territoryControl", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(GameManager).GetField("showRepairTimer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(GameManager).GetField("_clanService", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(Walkthrough).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(MapManager).GetField("thisMapData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(MapManager).GetField("_isTerritoryMap", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            ActionManager.roomPlayerId = null;
            ActionManager.roomMapId = null;
            GameManager.ClearTrainingQueue();
        }

        /// <summary>A player's tap on a button: the handler that UIManager.SetOnClick registered for it.</summary>
        protected static void Tap(Button button)
        {
            UIManager.InvokeOnClick(button);
            EngineLoop.Step();
        }

        /// <summary>
        /// A player's tap on the map: a finger down and up at the screen point of a tile, a quarter
        /// into it, where both the grid's rounding (tile c from c - 0.5) and the objects' rectangles
        /// (from c to c + 1) place it.
        /// </summary>
        protected static void TapTile(int col, int row)
        {
            Vector2 screen = ScreenPoint(col + 0.25f, row + 0.25f);
            EasyTouch.FingerDown(screen);
            EngineLoop.Step();
            EasyTouch.FingerUp(screen);
            EngineLoop.Step();
        }

        /// <summary>The screen point of a place on the map's grid.</summary>
        protected static Vector2 ScreenPoint(float x, float y)
        {
            return Touchscreen.ScreenPoint(x, y);
        }

        /// <summary>The text that a dialog shows at that path.</summary>
        protected static string Text(Component dialog, string path)
        {
            return dialog.transform.Find(path).GetComponent<Text>().text;
        }

        /// <summary>The map's objects as the player sees them, each its kind and tile, in order.</summary>
        protected static IEnumerable<string> MapObjects()
        {
            return MapManager.GetGridObjects().Select(o => o.GetType().Name + " " + o.GetCol() + "," + o.GetRow()).OrderBy(o => o);
        }

        /// <summary>Quits and boots the start again, as a new start of the app on the same device.</summary>
        protected void Restart(bool releaseMode = true)
        {
            ForgetLastScene();
            Boot(releaseMode);
        }
    }
}
