using System;
using System.Collections.Generic;
using System.Linq;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Base of the tests that put map objects on MapManager's grid: the scene's settings, a map of
    /// 12 x 12 tiles, and the objects taken off the map again at the end.
    /// </summary>
    public abstract class MapTest : EngineTest
    {
        protected MapTest()
        {
            new GameObject("GameSettings").AddComponent<GameSettings>();
            MapManager.MapParent = new GameObject("Map");
            MapManager.SetupMapTiles(12, 12);
        }

        /// <summary>
        /// A map object as its prefab's root would be, given core and player data as the map load
        /// gives them (the server's column, row and rotation), then added to the map.
        /// </summary>
        protected static GridObject Place(string id, int cols, int rows, int col, int row, int rotation = 0)
        {
            DecorationVO core = new DecorationVO();
            core.id = "1";
            core.name = "Block";
            core.numCols = cols;
            core.numRows = rows;
            core.maxHealth = 100;

            PlayerGridObjectVO data = new PlayerGridObjectVO();
            data.id = id;
            data.uniqueId = id;
            data.health = 100;
            data.colPosition = col;
            data.rowPosition = row;
            data.rotation = rotation;

            GridObject gridObject = new GameObject(id).AddComponent<GridObject>();
            gridObject.SetCoreData(core);
            gridObject.SetPlayerData(data);
            MapManager.AddGridObjectManual(gridObject);
            return gridObject;
        }

        public override void Dispose()
        {
            // MapManager drops the object from its lists before GridObject.RemoveFromScene hides
            // the object's tooltip, which needs the UI (GridObject.cs:397).
            foreach (GridObject gridObject in MapManager.GetGridObjects().ToArray())
            {
                try
                {
                    MapManager.RemoveFromScene(gridObject, false);
                }
                catch (NullReferenceException)
                {
                }
            }
            MapManager.ClearMapTiles();
            base.Dispose();
        }
    }

    /// <summary>
    /// GameUtil's grid and rectangle maths through GridObject and MapManager: an object placed on a
    /// cell and read back from its world position and from the map's tiles.
    /// </summary>
    public class GridTests : MapTest
    {
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void RotatedObjectCoversTheTilesFromItsServerCell(int rotation)
        {
            GridObject bunker = Place("bunker", 3, 2, 4, 5, rotation);

            int width = rotation % 2 == 0 ? 3 : 2;
            int height = rotation % 2 == 0 ? 2 : 3;
            Assert.Equal(new Rect(4, 5, width, height), bunker.GetRotatedRect());

            ColumnRow server = bunker.GetColRow(true);
            Assert.Equal(4, server.column);
            Assert.Equal(5, server.row);
            Assert.Equal(bunker.GetPos(), new Vector2(bunker.GetCol(), bunker.GetRow()));

            List<Vector2i> expected = new List<Vector2i>();
            for (int x = 4; x < 4 + width; x++)
            {
                for (int y = 5; y < 5 + height; y++)
                {
                    expected.Add(new Vector2i(x, y));
                }
            }
            Assert.Equal(expected.OrderBy(t => t.x * 100 + t.y), bunker.GetTileList().OrderBy(t => t.x * 100 + t.y));

            for (int x = 3; x <= 4 + width; x++)
            {
                for (int y = 4; y <= 5 + height; y++)
                {
                    bool inside = expected.Contains(new Vector2i(x, y));
                    List<GridObject> onTile = MapManager.GetObjectsAtPos(x, y);
                    Assert.Equal(inside, onTile != null && onTile.Contains(bunker));
                    Assert.Equal(inside, MapManager.GetObjectsAtPos(x, y, true).Contains(bunker));
                }
            }
        }

        [Fact]
        public void PlacementMustFitTheGameAreaAndMissOtherObjectsAndBlockedTiles()
        {
            // 12 x 12 tiles with a border of 3: the game area is tiles 3 to 8.
            Place("bunker", 2, 2, 4, 4);
            GridObject depot = Place("depot", 2, 1, 7, 7);

            Assert.True(MapManager.CanMoveToPosition(depot, new Vector2(7, 7)));
            Assert.True(MapManager.CanMoveToPosition(depot, new Vector2(6, 4)));
            Assert.False(MapManager.CanMoveToPosition(depot, new Vector2(5, 5)));

            MapManager.AddBlockedArea(8, 7);
            Assert.False(MapManager.CanMoveToPosition(depot, new Vector2(7, 7)));

            depot.SetMapPosition(new Vector2(8, 3));
            Assert.False(MapManager.CanMoveToPosition(depot, new Vector2(8, 3)));
        }

        [Fact]
        public void MovedObjectLeavesItsOldTilesAndOverlapsOnlyWhatItShares()
        {
            GridObject bunker = Place("bunker", 2, 2, 2, 2);
            GridObject tower = Place("tower", 1, 1, 4, 2);
            GridObject crate = Place("crate", 1, 1, 3, 3);

            Assert.False(bunker.IsOnSameTile(tower));
            Assert.True(bunker.IsOnSameTile(crate));

            bunker.SetMapPosition(new Vector2(7, 8));

            Assert.Equal(7, bunker.PlayerData.colPosition);
            Assert.Equal(8, bunker.PlayerData.rowPosition);
            Assert.Equal(new Vector3(7, 0, 8), bunker.transform.position);
            Assert.Empty(MapManager.GetObjectsAtPos(2, 2));
            Assert.Equal(new[] { crate }, MapManager.GetObjectsAtPos(3, 3));
            Assert.Equal(new[] { bunker }, MapManager.GetObjectsAtPos(8, 9));
            Assert.False(bunker.IsOnSameTile(crate));

            // Tiles past the map's edge hold nothing.
            Assert.Null(MapManager.GetObjectsAtPos(12, 0));
            Assert.Null(MapManager.GetObjectsAtPos(-1, 5));
        }
    }
}
