/*
 * Builds a PlayerMapDataVO holding scalars, a list, a dictionary, an array of value objects, a
 * list of units and an avatar with a string array, saves it to a file, loads it back and checks
 * that each kind of field came back. As an EngineTest, each test starts from an emptied scene.
 */
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.vo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The map that a scenario saves between its visits (PlayerMapDataVO.Save / Load through a
    /// file), written and read back by VOBase with every kind of field it holds.
    /// </summary>
    public class ValueObjectTests : EngineTest
    {
        public ValueObjectTests()
        {
            // This runs after EngineTest's constructor has emptied the scene, so each test starts
            // with exactly one GameSettings object.
            new GameObject("GameSettings").AddComponent<GameSettings>();
        }

        [Fact]
        public void SavedMapLoadsBackWithEveryKindOfField()
        {
            // The asserts read "Outpost" back as name and 20 as numCols.
            PlayerMapDataVO map = PlayerMapDataVO.New("map7", 20, 2, "Outpost", "p1");
            map.zoom = 1.25f;
            map.trainingMap = true;
            map.invasionRemoveQueue.Add("p9");
            map.lootableResources = new Dictionary<string, int> { { "coins", 120 } };
            map.allianceStats = new[] { new AllianceDataVO { allianceId = 4, rank = "gold", friendlyFire = true } };
            PlayerUnitVO unit = new PlayerUnitVO();
            unit.id = "u1";
            unit.colPosition = 5;
            map.units.Add(unit);
            PlayerAvatarVO avatar = new PlayerAvatarVO();
            avatar.avatarItems = new[] { "weapon:1", "armor:2" };
            map.avatar = avatar;

            map.Save("outpost.bin");
            // The same file name is used, so the checks below see what the file held, not the
            // object in memory.
            PlayerMapDataVO loaded = PlayerMapDataVO.Load("outpost.bin");

            Assert.Equal("Outpost", loaded.name);
            Assert.Equal(20, loaded.numCols);
            Assert.Equal(1.25f, loaded.zoom);
            Assert.True(loaded.trainingMap);
            Assert.Equal(new List<string> { "p9" }, loaded.invasionRemoveQueue);
            Assert.Equal(120, loaded.lootableResources["coins"]);
            AllianceDataVO alliance = Assert.Single(loaded.allianceStats);
            Assert.Equal("gold", alliance.rank);
            Assert.True(alliance.friendlyFire);
            // Assert.Single also checks that the unit was read back exactly once.
            Assert.Equal(5, Assert.Single(loaded.units).colPosition);
            Assert.Equal(new[] { "weapon:1", "armor:2" }, loaded.avatar.avatarItems);
            // Lists the file did not hold are made empty by Load.
            Assert.Empty(loaded.silos);
        }
    }
}
