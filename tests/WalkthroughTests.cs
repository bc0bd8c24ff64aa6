using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using MiniJSON;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The walkthrough built from the WalkthroughVO the server sends (read by VOFactory): its stages
    /// laid end to end, the player's stage picked from the stored progress, and a logic-only stage
    /// merged into the map of the stage before it. (Moving through the stages sends the progress to
    /// the server first: without a connection that stops at ActionManager.Requests.cs:66.)
    /// </summary>
    public class WalkthroughTests : EngineTest
    {
        private const string BaseMap = "{\"width\":4,\"height\":4,\"tilesets\":[],\"layers\":["
            + "{\"name\":\"Ground\",\"data\":[]},{\"name\":\"MapLogic\",\"objects\":[]}]}";
        private const string HintLogic = "{\"name\":\"MapLogic\",\"objects\":[{\"name\":\"hint\"}]}";

        public WalkthroughTests()
        {
            new GameObject("GameSettings").AddComponent<GameSettings>();
            GameData.Setup();
        }

        [Fact]
        public void PlayerResumesAtTheStartOfTheStageTheirProgressIsIn()
        {
            WalkthroughVO data = Resume(5);
            Assert.Equal(new[] { 0, 3, 7 }, System.Array.ConvertAll(data.stages, s => s.relativeMinProgress));
            Assert.Equal(new[] { 3, 7, 9 }, System.Array.ConvertAll(data.stages, s => s.relativeMaxProgress));
            Assert.Equal(9, Walkthrough.LastStage);
            Assert.Equal(3, data.currentProgress);
            Assert.False(Walkthrough.IsComplete);
            Assert.True(Walkthrough.IsWalkthroughBaseAvailable);
            Assert.Equal("Tap the gate", data.GetLang("hint"));

            // The logic-only stage now carries the whole map with its own logic layer.
            Dictionary<string, object> map = (Dictionary<string, object>)Json.Deserialize(data.stages[1].walkthroughData);
            Assert.Equal(4L, map["width"]);
            List<object> layers = (List<object>)map["layers"];
            Assert.Equal(2, layers.Count);
            Assert.Equal("Ground", ((Dictionary<string, object>)layers[0])["name"]);
            List<object> logic = (List<object>)((Dictionary<string, object>)layers[1])["objects"];
            Assert.Equal("hint", ((Dictionary<string, object>)Assert.Single(logic))["name"]);
            Assert.Equal(BaseMap, data.GetMapData("base"));

            WalkthroughVO last = Resume(8);
            Assert.Equal(7, last.currentProgress);
            Assert.False(Walkthrough.IsWalkthroughBaseAvailable);
        }

        /// <summary>
        /// A player at that progress receives the walkthrough: two stages on the "base" map (the
        /// second only logic), then one on the "camp" map.
        /// </summary>
        private static WalkthroughVO Resume(int progress)
        {
            PlayerDataVO player = new PlayerDataVO();
            player.walkthroughProgress = progress;
            GameData.Refresh(player);

            SFSArray stages = new SFSArray();
            stages.AddSFSObject(Stage("base", 3, false, BaseMap));
            stages.AddSFSObject(Stage("base", 4, true, HintLogic));
            stages.AddSFSObject(Stage("camp", 2, false, BaseMap));
            SFSObject lang = new SFSObject();
            lang.PutUtfString("hint", "Tap the gate");
            SFSObject message = new SFSObject();
            message.PutUtfString("_explicitType", "com.raldaRex.dv8.vo.WalkthroughVO");
            message.PutSFSArray("stages", stages);
            message.PutSFSObject("lang", lang);

            WalkthroughVO data = Assert.IsType<WalkthroughVO>(VOFactory.FromSFSObject(message));
            new Walkthrough(data);
            return data;
        }

        private static SFSObject Stage(string map, int steps, bool logicOnly, string json)
        {
            SFSObject stage = new SFSObject();
            stage.PutUtfString("_explicitType", "com.raldaRex.dv8.vo.WalkthroughStageVO");
            stage.PutUtfString("name", "stage_" + map);
            stage.PutUtfString("mapLookupId", map);
            stage.PutInt("maxProgress", steps);
            stage.PutBool("isLogicOnly", logicOnly);
            stage.PutUtfString("walkthroughData", json);
            return stage;
        }
    }
}
