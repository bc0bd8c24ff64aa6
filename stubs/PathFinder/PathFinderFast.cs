// Stands in for the PathFinderFast A* path finder (namespace Algorithms): shortest paths on a byte grid.
using System;
using System.Collections.Generic;

namespace Algorithms
{
    public struct PathFinderPoint
    {
        public int X;
        public int Y;

        public PathFinderPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct PathFinderNode
    {
        public int X;
        public int Y;

        public PathFinderNode(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public interface IPathFinder
    {
        List<PathFinderNode> FindPath(PathFinderPoint start, PathFinderPoint end);
    }

    /// <summary>
    /// A* on grid[x, y] with the settings its callers rely on: a cell of value 0 blocks and any other
    /// value can be walked; moves go to the 8 neighbours, a straight step costing 1 and a diagonal
    /// one 1.5 (the costs the game adds up for a path), and a diagonal step is taken only when both
    /// cells beside it are open, so a path never cuts the corner of a blocked cell. The grid may have
    /// any size. FindPath gives the cells from the end back to the start, both included (a single
    /// cell when they are the same), or null when the end cannot be reached. The value of the start
    /// cell is not looked at.
    /// </summary>
    public class PathFinderFast : IPathFinder
    {
        private const int StraightCost = 10;
        private const int DiagonalCost = 15;

        private static readonly int[] StepX = { 1, 0, -1, 0, 1, -1, -1, 1 };
        private static readonly int[] StepY = { 0, 1, 0, -1, 1, 1, -1, -1 };

        private readonly byte[,] grid;
        private readonly int width;
        private readonly int height;

        public PathFinderFast(byte[,] grid)
        {
            this.grid = grid;
            width = grid.GetLength(0);
            height = grid.GetLength(1);
        }

        public List<PathFinderNode> FindPath(PathFinderPoint start, PathFinderPoint end)
        {
            int cells = width * height;
            int startIndex = start.X + start.Y * width;
            int endIndex = end.X + end.Y * width;

            int[] cost = new int[cells];
            int[] parent = new int[cells];
            bool[] closed = new bool[cells];
            Array.Fill(cost, int.MaxValue);

            PriorityQueue<int, int> open = new PriorityQueue<int, int>();
            cost[startIndex] = 0;
            parent[startIndex] = startIndex;
            open.Enqueue(startIndex, Estimate(start.X, start.Y, end));

            while (open.Count > 0)
            {
                int current = open.Dequeue();
                if (closed[current])
                {
                    continue;
                }
                if (current == endIndex)
                {
                    return Trace(parent, endIndex);
                }
                closed[current] = true;

                int x = current % width;
                int y = current / width;
                for (int direction = 0; direction < 8; direction++)
                {
                    int nextX = x + StepX[direction];
                    int nextY = y + StepY[direction];
                    if (!IsOpen(nextX, nextY))
                    {
                        continue;
                    }

                    bool diagonal = direction >= 4;
                    if (diagonal && (!IsOpen(nextX, y) || !IsOpen(x, nextY)))
                    {
                        continue;
                    }

                    int next = nextX + nextY * width;
                    int nextCost = cost[current] + (diagonal ? DiagonalCost : StraightCost);
                    if (closed[next] || nextCost >= cost[next])
                    {
                        continue;
                    }
                    cost[next] = nextCost;
                    parent[next] = current;
                    open.Enqueue(next, nextCost + Estimate(nextX, nextY, end));
                }
            }
            return null;
        }

        private bool IsOpen(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height && grid[x, y] != 0;
        }

        /// <summary>The cost of the cheapest way to the end on an open grid, so A* stays exact.</summary>
        private static int Estimate(int x, int y, PathFinderPoint end)
        {
            int dx = Math.Abs(x - end.X);
            int dy = Math.Abs(y - end.Y);
            return StraightCost * Math.Max(dx, dy) + (DiagonalCost - StraightCost) * Math.Min(dx, dy);
        }

        private List<PathFinderNode> Trace(int[] parent, int endIndex)
        {
            List<PathFinderNode> path = new List<PathFinderNode>();
            int index = endIndex;
            while (true)
            {
                path.Add(new PathFinderNode(index % width, index / width));
                if (parent[index] == index)
                {
                    return path;
                }
                index = parent[index];
            }
        }
    }
}
