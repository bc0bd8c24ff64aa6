using System.Collections.Generic;
using System.Linq;
using Algorithms;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Paths on the map's movement grid: MapManager marks the tiles of objects a unit cannot walk
    /// on, PathFinderUtil finds the way round them and PathData keeps the steps and their cost.
    /// </summary>
    public class PathTests : MapTest
    {
        [Fact]
        public void PathGoesRoundABlockedCellWithoutCuttingItsCorners()
        {
            Place("rock", 1, 1, 3, 2);
            MapManager.UpdateMovementGrid();

            PathData path = PathFinderUtil.FindPath(new PathFinderPoint(1, 2), new PathFinderPoint(5, 2));

            // Round the rock: two diagonal steps (1.5 each) and two straight ones.
            Assert.Equal(5f, path.totalCost);
            Assert.Equal(4, path.path.Count);
            Assert.Equal(new Vector2(5, 2), path.path.Last().WorldToXY());
            Vector2 from = new Vector2(1, 2);
            foreach (Vector4 step in path.path)
            {
                Vector2 to = step.WorldToXY();
                Assert.NotEqual(new Vector2(3, 2), to);
                Assert.True(Mathf.Abs(to.x - from.x) <= 1 && Mathf.Abs(to.y - from.y) <= 1);
                bool diagonal = to.x != from.x && to.y != from.y;
                Assert.Equal(diagonal ? 1.5f : 1f, step.w);
                if (diagonal)
                {
                    Assert.NotEqual(new Vector2(3, 2), new Vector2(to.x, from.y));
                    Assert.NotEqual(new Vector2(3, 2), new Vector2(from.x, to.y));
                }
                from = to;
            }

            // The path as it is sent to the server reads back as the same tiles.
            List<Vector4> sent = PathFinderUtil.StringToList(path.GetPathString());
            Assert.Equal(path.path.Select(p => p.WorldToXY()), sent.Select(p => p.WorldToXY()));
        }

        [Fact]
        public void WalledInCellHasNoPathAndTheStartAloneIsNoMove()
        {
            for (int x = 5; x <= 7; x++)
            {
                for (int y = 5; y <= 7; y++)
                {
                    if (x != 6 || y != 6)
                    {
                        Place("wall" + x + y, 1, 1, x, y);
                    }
                }
            }
            MapManager.UpdateMovementGrid();

            PathData none = PathFinderUtil.FindPath(new PathFinderPoint(1, 1), new PathFinderPoint(6, 6));
            Assert.Empty(none.path);
            Assert.Equal(0f, none.totalCost);

            PathData stay = PathFinderUtil.FindPath(new PathFinderPoint(1, 1), new PathFinderPoint(1, 1));
            Assert.Empty(stay.path);
            Assert.Equal(string.Empty, stay.GetPathString());
        }
    }
}
