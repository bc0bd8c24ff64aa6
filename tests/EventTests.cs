using System;
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// EventManager's resource event raised on ResourceManager's path. Its subscriber in the game is
    /// the HUD (MainHUD.OnResourceUpdated), which comes with the UI's prefab and cannot be made here
    /// (MainHUD.Awake stops at MainHUD.cs:244 before it subscribes), so the test subscribes where the
    /// HUD would.
    /// </summary>
    public class EventTests : EngineTest
    {
        [Fact]
        public void ResourceChangeReachesSubscribersWithTheAmountActuallyAdded()
        {
            new GameObject("GameSettings").AddComponent<GameSettings>();
            LevelVO level = new LevelVO();
            level.level = 3;
            level.coinsLimit = 500;
            GameData.Setup(level);
            PlayerDataVO player = new PlayerDataVO();
            player.level = 3;
            player.coins = 450;
            GameData.Refresh(player);

            List<string> updates = new List<string>();
            Action<string, int> hud = (resource, amount) => updates.Add(resource + " " + amount);
            EventManager.event_ResourceUpdated += hud;
            try
            {
                // The resource effect shown after the event needs the UI (ResourceManager.cs:180).
                Assert.Throws<NullReferenceException>(() => ResourceManager.AddCoins(100));
                ResourceManager.SetResource("wood", -5);
            }
            finally
            {
                EventManager.event_ResourceUpdated -= hud;
            }

            // Setting a total raises the event with no amount; adding raises it again with the
            // amount that fitted under the level's limit.
            Assert.Equal(new[] { "coins 0", "coins 50", "wood 0" }, updates);
            Assert.Equal(500, ResourceManager.GetCoins());
            Assert.Equal(0, ResourceManager.GetHardware());
        }
    }
}
