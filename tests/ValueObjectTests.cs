using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.vo;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Value objects written to an SFSObject and read back by VOBase, as the map save of a scenario
    /// does (PlayerMapDataVO.Save / Load through a file) and as a server message arrives.
    /// </summary>
    public class ValueObjectTests : EngineTest
    {
        public ValueObjectTests()
        {
            new GameObject("GameSettings").AddComponent<GameSettings>();
        }

        [Fact]
        public void SavedMapLoadsBackWithEveryKindOfField()
        {
            PlayerMapDataVO map = PlayerMapDataVO.New("map7", 20, 2, "Outpost", "p1");
            map.zoom = 1.25f;
            map.trainingMap = true;
            map.isComplete = false;
            map.shieldTime = 3600;
            map.invasionRemoveQueue.Add("p9");
            map.lootableResources = new Dictionary<string, int> { { "coins", 120 }, { "wood", 45 } };
            map.allianceStats = new[] { new AllianceDataVO { allianceId = 4, rank = "gold", friendlyFire = true } };

            PlayerUnitVO unit = new PlayerUnitVO();
            unit.id = "u1";
            unit.colPosition = 5;
            unit.rowPosition = 6;
            unit.damageScale = 0.5f;
            unit.ignoreCover = true;
            map.units.Add(unit);

            PlayerAvatarVO avatar = new PlayerAvatarVO();
            avatar.avatarId = "3";
            avatar.avatarItems = new[] { "helmet", "boots" };
            avatar.factoryCollectionMultiplier = 1.5f;
            map.avatar = avatar;

            map.Save("outpost.bin");
            PlayerMapDataVO loaded = PlayerMapDataVO.Load("outpost.bin");

            Assert.Equal("map7", loaded.id);
            Assert.Equal("Outpost", loaded.name);
            Assert.Equal(20, loaded.numCols);
            Assert.Equal(2, loaded.attackBorder);
            Assert.Equal(1.25f, loaded.zoom);
            Assert.True(loaded.trainingMap);
            Assert.False(loaded.isComplete);
            Assert.True(loaded.roadFlash);
            Assert.Equal(3600, loaded.shieldTime);
            Assert.Equal(new List<string> { "p9" }, loaded.invasionRemoveQueue);
            Assert.Equal(120, loaded.lootableResources["coins"]);
            Assert.Equal(45, loaded.lootableResources["wood"]);

            AllianceDataVO alliance = Assert.Single(loaded.allianceStats);
            Assert.Equal(4, alliance.allianceId);
            Assert.Equal("gold", alliance.rank);
            Assert.True(alliance.friendlyFire);

            PlayerUnitVO loadedUnit = Assert.Single(loaded.units);
            Assert.Equal("u1", loadedUnit.id);
            Assert.Equal(5, loadedUnit.colPosition);
            Assert.Equal(6, loadedUnit.rowPosition);
            Assert.Equal(0.5f, loadedUnit.damageScale);
            Assert.True(loadedUnit.ignoreCover);

            Assert.Equal("3", loaded.avatar.avatarId);
            Assert.Equal(new[] { "helmet", "boots" }, loaded.avatar.avatarItems);
            Assert.Equal(1.5f, loaded.avatar.factoryCollectionMultiplier);

            // Lists the file did not hold are made empty by Load.
            Assert.Empty(loaded.silos);

            loaded.Clear("outpost.bin");
            Assert.Null(PlayerMapDataVO.Load("outpost.bin"));
        }

        [Fact]
        public void ServerMessageIsReadByItsExplicitTypeAndUnknownTypesGiveNull()
        {
            // The server writes the fields at the top level with "_explicitType", and its numbers
            // need not have the field's own type.
            SFSObject message = new SFSObject();
            message.PutUtfString("_explicitType", "com.raldaRex.dv8.vo.PlayerIdVO");
            message.PutLong("setupDataLastUpdate", 1700000000L);
            message.PutUtfString("playerId", "42");
            message.PutUtfString("notAField", "ignored");

            PlayerIdVO vo = Assert.IsType<PlayerIdVO>(VOFactory.FromSFSObject(message));
            Assert.Equal("42", vo.playerId);
            Assert.Equal(1700000000, vo.setupDataLastUpdate);

            SFSObject unknown = new SFSObject();
            unknown.PutUtfString("_explicitType", "com.raldaRex.dv8.vo.NoSuchVO");
            Assert.Null(VOFactory.FromSFSObject(unknown));
        }
    }
}
