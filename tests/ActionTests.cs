using System;
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.vo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Actions played on a campaign map, where the scenario has loaded the local server: each goes
    /// from ActionManager's request through SFS2XConnector and LocalServer back to ActionManager's
    /// handler. The UI root is not there, so the scenario's map load stops at its first UI call,
    /// after LocalServer.Load, and no map object can take its player data (GridObject.SetPlayerData
    /// makes a health bar through the UI): what needs a map object is not reached here.
    /// </summary>
    public class ActionTests : EngineTest
    {
        private const string PlayerId = "7";

        private readonly List<ActionVO> sent = new List<ActionVO>();
        private readonly SingleplayerCampaign campaign = new SingleplayerCampaign();

        public ActionTests()
        {
            // The scene: settings, the UI schema and the controller whose Update and FixedUpdate
            // tick the game's timers.
            new GameObject("GameSettings").AddComponent<GameSettings>();
            new GameObject("Initializer").AddComponent<Initializer>();
            GameController controller = new GameObject("GameController").AddComponent<GameController>();
            EngineLoop.Step();

            // GameController.Start stops at its first line (the loading screen); of its next lines
            // these are the ones an action needs: the connector and ActionManager's link to it.
            controller.server = controller.gameObject.AddComponent<SFS2XConnector>();
            ActionManager.SetGameController(controller);

            // What the server sends before a map: setup data (a unit with no coin cost: paying
            // coins stops at the HUD's coin counter), the player's id and refresh data.
            GameData.Setup(new UnitVO { id = "3", name = "Trooper" }, new LevelVO { level = 1, meatLimit = 1000 },
                new CampaignMapVO { id = "12", fileName = "1" });
            PlayerManager.SetLocalPlayerId(PlayerId);
            PlayerDataVO player = new PlayerDataVO { id = PlayerId, mapId = "70", level = 1 };
            Stops(() => GameManager.SetRefreshData(GameData.RefreshData(player)), "InterfaceController");

            // MapManager.LoadCampaignMap's callback: the campaign loads the local server, then its
            // map, which stops at PlayerMapDataVO.LoadMap's first line (CloseAllDialogs).
            campaign.SetCampaign("1");
            Stops(() => ScenarioManager.Load(campaign), "InterfaceController");
            Assert.True(LocalServer.IsLoaded());

            EventManager.event_SendActionVO += sent.Add;
        }

        public override void Dispose()
        {
            EventManager.event_SendActionVO -= sent.Add;
            ScenarioManager.Finish();
            base.Dispose();
        }

        [Fact]
        public void ResourcesGainedOnTheMapAreSentToTheGameServerUnlessRefused()
        {
            List<string> updates = new List<string>();
            Action<string, int> onUpdate = (type, amount) => updates.Add(type + " " + amount);
            EventManager.event_ResourceUpdated += onUpdate;
            try
            {
                // Meat has no HUD counter: a gain of coins, cash, wood, veg or xp stops at its
                // counter's tween (ResourceManager.TickResource, GameManager.UI).
                Assert.Equal(40, ResourceManager.AddResource("meat", 40));
                Assert.Equal(40, GameManager.PlayerData.meat);
                Assert.Contains("meat 40", updates);

                // Every two seconds the gains go to the game server, past the local server, as
                // the campaign map's update (the send then stops at SFS2XConnector's batcher,
                // which only the connection's start creates).
                Assert.True(EngineLoop.RunUntil(() => sent.Count > 0, 3600f, 0.25f));
                ActionVO update = Assert.Single(sent);
                Assert.Equal("updatecampaignmap", update.action);
                Assert.Equal("12", update.id);
                Assert.Equal(40, update.GetInt("meat"));

                LocalServer.FalseResources = true;
                Assert.Equal(0, ResourceManager.AddResource("meat", 25));
                Assert.Equal(40, GameManager.PlayerData.meat);
                EngineLoop.Run(3f, 0.25f);
                Assert.Single(sent);
            }
            finally
            {
                EventManager.event_ResourceUpdated -= onUpdate;
            }
        }

        [Fact]
        public void AUnitBoughtIsTrainedUnderTheIdTheLocalServerGivesIt()
        {
            List<VOBase> replies = new List<VOBase>();
            Action<string, bool, VOBase> onReply = (action, success, vo) =>
            {
                if (action == "buyobject" && success)
                {
                    replies.Add(vo);
                }
            };
            EventManager.event_ActionResponse += onReply;
            try
            {
                // The buy is sent; the request then stops at its scenario event, which needs the
                // map that the UI stop left unloaded.
                Stops(() => ActionManager.DoRequestTrainNewUnit(GameManager.GetUnitCoreData("3"), false), "ScenarioManager");
                ActionVO buy = Assert.Single(sent);
                Assert.Equal("buyobject", buy.action);

                Assert.True(EngineLoop.RunUntil(() => replies.Count > 0, 1f));
                NewObjectVO bought = Assert.IsType<NewObjectVO>(Assert.Single(replies));
                Assert.NotEqual(buy.id, bought.id);
                PlayerUnitVO unit = GameManager.GetTrainingUnits().Find(u => u.id == bought.id);
                Assert.NotNull(unit);
                Assert.Equal("3", unit.unitId);
                Assert.Equal(PlayerId, unit.playerId);
                Assert.False(GameManager.GetWaitingToTrain().ContainsKey(int.Parse(buy.id)));
            }
            finally
            {
                EventManager.event_ActionResponse -= onReply;
            }
        }
    }
}
