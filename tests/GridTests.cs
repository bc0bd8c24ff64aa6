using System;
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
}
