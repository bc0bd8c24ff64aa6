using System;
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.net.request;
using com.raldaRex.dv8.vo;
using GameServerStandIn;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game server stand-in as the game talks to it. SFS2XConnector's own conversation does not
    /// run (its Connect stops at the loading screen, see BrokerTests), so the test sends the game's
    /// requests to a SmartFox as SFS2XConnector sends them, and reads each reply with SfsResponse
    /// as its ProcessResponse does, into the game's value objects.
    /// </summary>
    public class GameServerTests : EngineTest
    {
        private const string UserId = "1001";
        private const string Token = "token";

        private readonly SmartFox sfs = new SmartFox();
        private readonly List<BaseEvent> events = new List<BaseEvent>();

        public GameServerTests()
        {
            // VOFactory reads the settings; the schema's UI is where the handlers stop.
            new GameObject("GameSettings").AddComponent<GameSettings>();
            new GameObject("Initializer").AddComponent<Initializer>();

            GameServer.Instance = new GameServer();
            sfs.AddEventListener(SFSEvent.LOGIN, events.Add);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, events.Add);
            sfs.Connect("127.0.0.1", 9933);
            sfs.Send(new LoginRequest(UserId, Token, "Game"));
            sfs.ProcessEvents();
        }

        [Fact]
        public void TheStartConversationAnswersEachRequestWithWhatItsHandlerWaitsFor()
        {
            // The login, then "zone.join", on which SFS2XConnector asks for the player id.
            Assert.Equal(2, events.Count);
            Assert.Equal(SFSEvent.LOGIN, events[0].Type);
            Assert.Equal("zone.join", events[1].Params["cmd"]);

            PlayerIdVO id = Ask<PlayerIdVO>(new RequestGetPlayerId(UserId).GetRequest());
            SetupDataVO setup = Ask<SetupDataVO>(new RequestGetSetupData(UserId).GetRequest());
            Assert.Equal(id.setupDataLastUpdate, setup.lastUpdate);
            int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.InRange(Ask<ServerSettingsVO>(new RequestGetServerSettings().GetRequest()).serverTime, now - 5, now + 5);
            RefreshDataVO refresh = Ask<RefreshDataVO>(new RequestGetRefreshData(id.playerId, UserId, Token).GetRequest());
            Assert.Equal(id.playerId, refresh.playerData.id);
            Assert.InRange(refresh.serverTime, now - 5, now + 5);
            TakeStartData(id, setup, refresh);

            // Joining the base room, then the recall whose RecallVO makes the game ask for the base.
            Assert.Equal("base.join", Assert.Single(Send(new RequestJoinRoom(id.playerId, refresh.playerData.mapId).GetRequest())).Params["cmd"]);
            RecallVO recall = Ask<RecallVO>(Actions(new ActionVO("unit", ServerAction.RECALL_ALL_UNITS, id.playerId, GameManager.GetTime())));
            Assert.Equal(id.playerId, recall.playerId);
            PlayerMapDataVO map = Ask<PlayerMapDataVO>(new RequestGetMapData(id.playerId, refresh.playerData.mapId).GetRequest());
            Assert.Equal(refresh.playerData.mapId, map.id);
            Assert.Equal(id.playerId, map.playerId);
            map.InitializeLists();
            Assert.All(map.factories, factory => Assert.NotNull(GameManager.GetCoreDataByType("factory", factory.factoryId)));
            Assert.All(map.units, unit => Assert.NotNull(GameManager.GetUnitCoreData(unit.unitId)));

            ShopDataVO shop = Ask<ShopDataVO>(new RequestGetShopData(id.playerId, map.id, UserId, Token).GetRequest());
            Assert.Equal(map.units.Count, shop.GetCount("unit"));
            BaseEvent time = Assert.Single(Send(new RequestGetTimeData(new TimeSyncVO(), id.playerId, UserId, Token).GetRequest()));
            Assert.Equal("timedata", time.Params["cmd"]);
            Assert.InRange(((ISFSObject)time.Params["params"]).GetLong("time"), now - 5, now + 5);
            Assert.NotEmpty(Ask<NewsStoriesVO>(new RequestGetNewsStories().GetRequest()).newsStories);
        }

        [Fact]
        public void ActionsGetTheirRepliesFromTheDataAndPurchaseVerificationsAreRefused()
        {
            PlayerIdVO id = Ask<PlayerIdVO>(new RequestGetPlayerId(UserId).GetRequest());
            TakeStartData(id, Ask<SetupDataVO>(new RequestGetSetupData(UserId).GetRequest()),
                Ask<RefreshDataVO>(new RequestGetRefreshData(id.playerId, UserId, Token).GetRequest()));
            int time = GameManager.GetTime();

            // A turret bought (as DoRequestBuildNewObject sends it) gets its id.
            ActionVO buy = new ActionVO("contributor", ServerAction.BUY_OBJECT, "7", time);
            buy.AddValue("coreObjectId", "1");
            buy.AddValue("colPosition", 10);
            buy.AddValue("rowPosition", 12);
            buy.AddValue("rotation", 0);
            buy.AddValue("processed", true);
            NewObjectVO turret = Ask<NewObjectVO>(Actions(buy));
            Assert.Equal("7", turret.tempId);
            Assert.NotEqual(string.Empty, turret.id);
            Assert.Equal("1", turret.coreId);
            Assert.Equal(10, turret.col);
            Assert.Equal(1, turret.level);

            // Its upgrade finishes with the next level of the setup data.
            ActionVO finish = new ActionVO("contributor", ServerAction.FINISH_UPGRADE, turret.id, time);
            finish.AddValue("cost", 0);
            UpgradeVO upgrade = Ask<UpgradeVO>(Actions(finish));
            Assert.Equal(turret.id, upgrade.objectId);
            Assert.Equal(2, upgrade.levelData.level);
            Assert.Equal(1000, upgrade.levelData.health);
            Assert.True(upgrade.canUpgrade);

            // The base's trooper hits it with its attack on buildings, from the same data.
            ActionVO attack = new ActionVO("unit", ServerAction.ATTACK, "4", time);
            attack.AddValue("attackerId", "4");
            attack.AddValue("attackerType", "unit");
            attack.AddValue("targetId", turret.id);
            attack.AddValue("targetType", "contributor");
            AttackTargetVO hit = Assert.Single(Ask<AttackVO>(Actions(attack)).targets);
            Assert.Equal(turret.id, hit.targetId);
            Assert.Equal(10, hit.damage);
            Assert.Equal(990, hit.health);

            // An action with no reply of its own comes back as it went.
            ActionVO move = new ActionVO("contributor", ServerAction.MOVE, turret.id, time);
            move.AddValue("colPosition", 11);
            ActionVO echoed = Assert.Single(Ask<ActionRequestVO>(Actions(move)).actions);
            Assert.Equal(ServerAction.MOVE, echoed.action);
            Assert.Equal(11, echoed.GetInt("colPosition"));

            ActionVO verify = new ActionVO("purchase", ServerAction.VERIFY_TRANSACTION, "order1", time);
            verify.AddValue("productId", "cash1");
            verify.AddValue("success", true);
            VerifyPurchaseVO refused = Ask<VerifyPurchaseVO>(Actions(verify));
            Assert.False(refused.success);
            Assert.Equal("cash1", refused.productId);
        }

        /// <summary>
        /// What the handlers of the start do with the player id, the setup and the refresh data.
        /// SetRefreshData keeps the data, then stops at the HUD's resources.
        /// </summary>
        private static void TakeStartData(PlayerIdVO id, SetupDataVO setup, RefreshDataVO refresh)
        {
            PlayerManager.SetLocalPlayerId(id.playerId);
            GameManager.SetSetupData(setup);
            Stops(() => GameManager.SetRefreshData(refresh), "InterfaceController");
            Assert.Same(refresh, GameManager.RefreshData);
        }

        /// <summary>An action sent as SFS2XConnector's batcher sends it.</summary>
        private static ExtensionRequest Actions(ActionVO action)
        {
            ActionRequestVO request = new ActionRequestVO();
            request.AddAction(action);
            return request.GetRequest();
        }

        private List<BaseEvent> Send(ExtensionRequest request)
        {
            events.Clear();
            sfs.Send(request);
            sfs.ProcessEvents();
            return new List<BaseEvent>(events);
        }

        /// <summary>The one "transmit" reply to the request, as its value object.</summary>
        private T Ask<T>(ExtensionRequest request) where T : IVOIn
        {
            BaseEvent reply = Assert.Single(Send(request));
            SfsResponse response = new SfsResponse((string)reply.Params["cmd"], (ISFSObject)reply.Params["params"]);
            Assert.True(response.success);
            return Assert.IsType<T>(Assert.Single(response.voList));
        }
    }
}
