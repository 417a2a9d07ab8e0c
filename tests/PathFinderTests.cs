using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace AStar.Tests
{
    // Game1 opens a window and a graphics device, so the class shares one game; xunit runs its tests one at a time.
    public class PathFinderTests
    {
        static readonly Game1 game = new Game1();
        readonly PathFinder pathFinder = new PathFinder(game, 32);

        public PathFinderTests()
        {
            game.RunOneFrame();
            pathFinder.Initialize();
        }

        private void OpenGrid()
        {
            foreach (PathTile pathTile in pathFinder.pathTiles)
                pathTile.walkable = true;
        }

        // Every step goes to a walkable neighbour; a diagonal one only when allowed.
        private void AssertSteps(int[] path, bool allowDiagonal)
        {
            for (int i = 1; i < path.Length; i++)
            {
                Vector2 step = pathFinder.IndextoXY(path[i]) - pathFinder.IndextoXY(path[i - 1]);
                Assert.True(pathFinder.pathTiles[path[i]].walkable);
                Assert.Equal(1, Math.Max(Math.Abs(step.X), Math.Abs(step.Y)));
                Assert.True(allowDiagonal || step.X == 0 || step.Y == 0);
            }
        }

        [Fact]
        public void StartDrawsAFrameAndFindsThePathFromTheCorner()
        {
            // The constructor ran the frame: Initialize, content, Update and Draw.
            Assert.NotNull(game.font12);

            Assert.Equal(20 * 20, pathFinder.pathTiles.Length);
            Assert.Equal(399, pathFinder.pathTiles[399].GetIndex());
            int[] path = pathFinder.pathBlue;
            Assert.Equal(pathFinder.XYtoIndex(10, 8), path[0]);
            Assert.Equal(0, path[path.Length - 1]);
            AssertSteps(path, true);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StraightPathGoesRoundAWall(bool useHeap)
        {
            OpenGrid();
            for (int y = 0; y < 20; y++)
                pathFinder.pathTiles[pathFinder.XYtoIndex(5, y)].walkable = y == 5;
            pathFinder.useHeap = useHeap;

            int[] path = pathFinder.GetPath(new Vector2(0, 0), new Vector2(9, 0), false);

            // 5 right and 5 down to the gap at (5,5), then 4 right and 5 up: 19 steps, 20 tiles.
            Assert.Equal(20, path.Length);
            Assert.Contains(pathFinder.XYtoIndex(5, 5), path);
            AssertSteps(path, false);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DiagonalPathCutsAcrossAnOpenGrid(bool useHeap)
        {
            OpenGrid();
            pathFinder.useHeap = useHeap;

            int[] path = pathFinder.GetPath(new Vector2(0, 0), new Vector2(10, 8), true);

            // 8 diagonal steps and 2 straight ones, where straight steps alone take 18.
            Assert.Equal(11, path.Length);
            AssertSteps(path, true);

            // Round a wall at (1,1)..(1,3) some tiles are first reached the long way; the cheaper
            // route found later must replace it, giving the 6 steps down the left edge.
            for (int y = 1; y <= 3; y++)
                pathFinder.pathTiles[pathFinder.XYtoIndex(1, y)].walkable = false;
            path = pathFinder.GetPath(new Vector2(0, 0), new Vector2(3, 6), true);
            Assert.Equal(7, path.Length);
            AssertSteps(path, true);
        }

        [Fact]
        public void ForestOrWalledOffEndsGiveNoPath()
        {
            OpenGrid();
            int end = pathFinder.XYtoIndex(3, 3);

            pathFinder.pathTiles[end].walkable = false;
            Assert.Equal(new[] { end, 0 }, pathFinder.GetPath(new Vector2(0, 0), new Vector2(3, 3), true));
            pathFinder.pathTiles[end].walkable = true;
            pathFinder.pathTiles[0].walkable = false;
            Assert.Equal(new[] { end, 0 }, pathFinder.GetPath(new Vector2(0, 0), new Vector2(3, 3), true));

            // A wall down column 10 cuts the grid in two; neither edge may wrap onto the next row.
            pathFinder.pathTiles[0].walkable = true;
            for (int y = 0; y < 20; y++)
                pathFinder.pathTiles[pathFinder.XYtoIndex(10, y)].walkable = false;
            int right = pathFinder.XYtoIndex(15, 0);
            Assert.Equal(new[] { right, 0 }, pathFinder.GetPath(new Vector2(0, 0), new Vector2(15, 0), true));
            Assert.Equal(new[] { 0, right }, pathFinder.GetPath(new Vector2(15, 0), new Vector2(0, 0), true));
        }
    }

    public class HeapTests
    {
        [Fact]
        public void PopsLowestTotalFirstAndMatchesByCoordinates()
        {
            Heap<PathTile> heap = new Heap<PathTile>();
            float[] totals = { 5, 3, 8, 1, 9, 2, 7, 4, 6, 0 };
            for (int i = 0; i < totals.Length; i++)
                heap.Push(new PathTile(null, true, totals[i], 0) { X = i });

            Assert.True(heap.Contains(new PathTile(null, false, 99, 0) { X = 3 }));
            Assert.False(heap.Contains(new PathTile(null, true, 1, 0) { X = 3, Y = 1 }));

            for (int total = 0; total < totals.Length; total++)
                Assert.Equal(total, heap.Pop().Total);
            Assert.Throws<InvalidOperationException>(() => heap.Root);
        }
    }
}
