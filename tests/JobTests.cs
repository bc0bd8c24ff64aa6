using System;
using com.raldaRex.dv8.game;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player's jobs on the loaded base, as the start reaches it.
    /// </summary>
    public class JobTests : GameTest
    {
        [Fact]
        public void SettingsChangedAsTheSettingsDialogChangesThemComeBackAtTheNextStart()
        {
            Boot();
            Assert.Equal(0.6f, SettingsManager.GetFloat(SettingsManager.SOUND_MUSIC));
            Assert.False(SettingsManager.GetBool(SettingsManager.SELECT_BY_TILE));

            SettingsManager.GetSetting<FloatSetting>(SettingsManager.SOUND_MUSIC).SetValue(0f);
            SettingsManager.Save();
            SettingsManager.GetSetting<BoolSetting>(SettingsManager.SELECT_BY_TILE).SetValue(true);
            SettingsManager.Save();

            Restart();
            Assert.Equal(0f, SettingsManager.GetFloat(SettingsManager.SOUND_MUSIC));
            Assert.True(SettingsManager.GetBool(SettingsManager.SELECT_BY_TILE));
            Assert.Equal(1f, SettingsManager.GetFloat(SettingsManager.SOUND_EFFECTS));
        }

        [Fact]
        public void ConsoleLinesTypedInADevelopmentBuildDoTheirWorkAndAnswerInTheWindow()
        {
            Boot(false);
            Scene.NewConsoleLines();
            Scene.TypeIntoConsole("prefset -k level -v 5 -t int");
            Scene.TypeIntoConsole("map -n home -p 3 -m 4");
            Scene.TypeIntoConsole("bogus");
            EngineLoop.Step();

            Assert.Equal(5, PlayerPrefs.GetInt("level"));
            Assert.Equal("3", PlayerPrefs.GetString("PlayerIdhome"));
            Assert.Equal("4", PlayerPrefs.GetString("MapIdhome"));
            List<string> lines = Scene.NewConsoleLines();
            Assert.Equal("> prefset -k level -v 5 -t int", lines[0]);
            Assert.Contains("> bogus", lines);
            Assert.Equal("No command 'bogus' was found!", lines[lines.Count - 1]);
            Assert.Empty(Exceptions);
        }
    }
}
