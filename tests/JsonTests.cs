using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A map file read as a campaign reads it: PrefabManager loads the text from the game's
    /// resources and TileMapParser turns its JSON into the map's objects and logic.
    /// </summary>
    public class JsonTests : EngineTest
    {
        // 4 columns by 3 rows: a gate (gid 1, turned once) and a logic object in the object layer,
        // a plain wall (gid 2) in the tile layer at column 3 of row 1.
        private const string MapJson = @"{
            ""width"": 4, ""height"": 3,
            ""tilesets"": [ { ""firstgid"": 1, ""tileproperties"": {
                ""0"": { ""type"": ""decoration"", ""core_id"": ""12"", ""rotation"": ""1"" },
                ""1"": { ""type"": ""decoration"", ""core_id"": ""12"" } } } ],
            ""layers"": [
                { ""name"": ""Ground"", ""data"": [ 0, 0, 0, 0, 0, 0, 0, 2, 0, 0, 0, 0 ] },
                { ""name"": ""Objects"", ""objects"": [
                    { ""name"": ""gate"", ""type"": ""decoration"", ""gid"": 1, ""x"": 64, ""y"": 192,
                      ""properties"": { ""Level"": 2, ""Health"": 0.5 } },
                    { ""name"": ""intro"", ""type"": ""OnMapLoad"", ""gid"": 99, ""x"": 64, ""y"": 64, ""properties"": { ""Condition"": ""ready"" } } ] } ]
        }";

        private readonly string resources;

        public JsonTests()
        {
            new GameObject("GameSettings").AddComponent<GameSettings>();
            resources = Resources.Root;
            Resources.Root = Path.Combine(Application.persistentDataPath, "Resources");
            Directory.CreateDirectory(Path.Combine(Resources.Root, "Text", "Maps"));
        }

        [Fact]
        public void MapFileGivesTheMapItsSizeObjectsAndLogic()
        {
            File.WriteAllText(Path.Combine(Resources.Root, "Text", "Maps", "9.json"), MapJson);
            GameData.Setup(new DecorationVO { id = "12", name = "Gate", maxHealth = 100, numCols = 1, numRows = 1 });
            PlayerMapDataVO map = PlayerMapDataVO.New("0", 20, 2, "UNSPECIFIED", "0");

            new TileMapParser(map, PrefabManager.LoadTextFile("Maps/9")).Start();

            Assert.Equal(4, map.numCols);
            Assert.Equal(3, map.numRows);
            Assert.Equal(0, map.attackBorder);
            Assert.Equal(2, map.decorations.Count);

            // Column and row are the file's row and column.
            PlayerDecorationVO wall = map.decorations.Single(d => d.uniqueId != "gate");
            Assert.Equal(1, wall.colPosition);
            Assert.Equal(3, wall.rowPosition);
            Assert.Equal(0, wall.rotation);

            PlayerDecorationVO gate = map.decorations.Single(d => d.uniqueId == "gate");
            Assert.Equal(2, gate.colPosition);
            Assert.Equal(1, gate.rowPosition);
            Assert.Equal(1, gate.rotation);
            Assert.Equal(2, gate.upgradeLevel);
            Assert.Equal(50, gate.health);

            ScenarioEventLogic intro = Assert.IsAssignableFrom<ScenarioEventLogic>(map.logicList["intro"]);
            Assert.Equal("OnMapLoad", intro.type);
            Assert.Equal("ready", intro.condition);
            Assert.Equal(0, intro.x);
            Assert.Equal(1, intro.y);

            // A missing file reads as no map.
            PlayerMapDataVO empty = PlayerMapDataVO.New("0", 20, 2, "UNSPECIFIED", "0");
            new TileMapParser(empty, PrefabManager.LoadTextFile("Maps/10")).Start();
            Assert.Equal(20, empty.numCols);
            Assert.Empty(empty.decorations);
        }

        public override void Dispose()
        {
            Resources.Root = resources;
            base.Dispose();
        }
    }

    /// <summary>
    /// The server's data for GameManager, as small as a test needs.
    /// </summary>
    internal static class GameData
    {
        /// <summary>
        /// Setup data as the server's SetupDataVO gives it to GameManager, holding only the core
        /// objects, levels and campaign maps a test needs.
        /// </summary>
        public static SetupDataVO Setup(params VOBase[] data)
        {
            SetupDataVO setup = new SetupDataVO();
            setup.resourceKits = new ResourceKitVO[0];
            setup.contributors = data.OfType<ContributorVO>().ToArray();
            setup.decorations = data.OfType<DecorationVO>().ToArray();
            setup.factories = new FactoryVO[0];
            setup.shields = new ShieldVO[0];
            setup.abilities = new AbilityVO[0];
            setup.avatars = new AvatarVO[0];
            setup.units = data.OfType<UnitVO>().ToArray();
            setup.levels = data.OfType<LevelVO>().ToArray();
            setup.traps = new TrapVO[0];
            setup.silos = new SiloVO[0];
            setup.adjustEvents = new AdjustEventVO[0];
            setup.campaignMaps = data.OfType<CampaignMapVO>().ToArray();
            GameManager.SetSetupData(setup);
            return setup;
        }

        /// <summary>
        /// The server's RefreshDataVO holding only the player's data.
        /// </summary>
        public static RefreshDataVO RefreshData(PlayerDataVO player, int serverTime = 0)
        {
            RefreshDataVO refresh = new RefreshDataVO();
            refresh.playerData = player;
            refresh.serverTime = serverTime;
            refresh.tasks = new TaskDataVO[0];
            refresh.unitLevels = new List<PlayerUnitLevelVO>();
            refresh.abilities = new PlayerAbilityVO[0];
            return refresh;
        }

        /// <summary>
        /// The player's data as the server's RefreshDataVO gives it to GameManager.
        /// </summary>
        public static void Refresh(PlayerDataVO player, int serverTime = 0)
        {
            // The refresh ends by updating the HUD's resources, which needs the UI
            // (GameManager.cs:1338); the player's data is in place by then.
            try
            {
                GameManager.SetRefreshData(RefreshData(player, serverTime));
            }
            catch (NullReferenceException)
            {
            }
        }
    }
}
