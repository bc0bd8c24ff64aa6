using System;
using com.raldaRex.dv8.game;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player's jobs that do work of their own on the start as it stands: the start joined
    /// (StartJoin) with the broker stand-in, its login run to the stop before SmartFox connects
    /// (see BrokerTests). No game-server data reaches the game, and every dialog, the HUD and the
    /// console window come with the UI's prefab, so each job is entered at the code that its
    /// dialog's button calls. The other jobs stop at their first step, at the UI or at data that
    /// only the game server sends.
    /// </summary>
    public class JobTests : EngineTest
    {
        private readonly Broker broker = Broker.Start(0);

        public override void Dispose()
        {
            broker.Stop();
            base.Dispose();
        }

        [Fact]
        public void SettingsChangedAsTheSettingsDialogChangesThemComeBackAtTheNextStart()
        {
            Start(true);
            Assert.Equal(0.6f, SettingsManager.GetFloat(SettingsManager.SOUND_MUSIC));
            Assert.False(SettingsManager.GetBool(SettingsManager.SELECT_BY_TILE));

            // What the dialog's toggles do after their button (DialogSettings.ToggleSetting); the
            // dialog itself does not open (ModernWarsUI.cs:529).
            SettingsManager.GetSetting<FloatSetting>(SettingsManager.SOUND_MUSIC).SetValue(0f);
            SettingsManager.Save();
            SettingsManager.GetSetting<BoolSetting>(SettingsManager.SELECT_BY_TILE).SetValue(true);
            SettingsManager.Save();

            EngineLoop.Reset();
            Start(true);
            Assert.Equal(0f, SettingsManager.GetFloat(SettingsManager.SOUND_MUSIC));
            Assert.True(SettingsManager.GetBool(SettingsManager.SELECT_BY_TILE));
            Assert.Equal(1f, SettingsManager.GetFloat(SettingsManager.SOUND_EFFECTS));
        }

        [Fact]
        public void ConsoleCommandsOfADevelopmentBuildDoTheirWorkBeforeTheirConsoleLine()
        {
            Start(false);
            Resolution screen = Screen.currentResolution;
            try
            {
                // The lines as the console window hands them to CmdManager (ConsoleWindow.cs:114).
                Reports("prefset -k level -v 5 -t int");
                Reports("prefset -k zoom -v 2.5 -t float");
                Reports("prefset --key name --value Rex");
                Reports("map -n home -p 3 -m 4");
                Reports("setres -r 800x600");
                Assert.Equal(5, PlayerPrefs.GetInt("level"));
                Assert.Equal(2.5f, PlayerPrefs.GetFloat("zoom"));
                Assert.Equal("Rex", PlayerPrefs.GetString("name"));
                Assert.Equal("3", PlayerPrefs.GetString("PlayerIdhome"));
                Assert.Equal("4", PlayerPrefs.GetString("MapIdhome"));
                Assert.Equal(800, Screen.currentResolution.width);
                Assert.Equal(600, Screen.currentResolution.height);

                // Without --exit, debugpos reports nothing: it runs to its end.
                CmdManager.Evaluate("debugpos");
                Assert.True(SelectionManager.debugPos);
            }
            finally
            {
                Screen.SetResolution(screen.width, screen.height, true);
                SelectionManager.debugPos = false;
            }
        }

        /// <summary>Boots the start, joined, and runs it until its login stops at the connection.</summary>
        private void Start(bool releaseMode)
        {
            Assert.NotNull(StartJoin.Boot(broker.Url, releaseMode));
        }

        /// <summary>A console line whose command ends by writing to the console window, which is not there.</summary>
        private static void Reports(string line)
        {
            NullReferenceException stop = Assert.Throws<NullReferenceException>(() => CmdManager.Evaluate(line));
            Assert.Equal("get_Console", stop.TargetSite.Name);
        }
    }
}
