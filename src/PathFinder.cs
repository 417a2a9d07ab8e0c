/*
 * Holds the tile grid, runs an A*-style search over it and draws the grid with the found path.
 * Initialize loads textures, fills pathTiles with a fixed-seed mix of grass and forest and runs a
 * first GetPath, so it must come before GetPath or Draw. GetPath clears every tile's search state
 * and expands tiles through the Heap or a plain list as the open set, ordered by cost plus a
 * scaled straight-line heuristic. It then follows previous links from the end back to the start,
 * returning tile indices end first, which Draw relies on to place the end and start markers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AStar
{
    public class PathFinder
    {
        //variables
        private Game1 game;

        /// <summary>
        /// Row-major grid: tile (x, y) lives at y * Width + x.
        /// </summary>
        public PathTile[] pathTiles;

        public int gridSize;
        /// <summary>
        /// Tile index arrays ordered end first and start last; pathBlue holds the latest search
        /// result, and each array is drawn as an overlay.
        /// </summary>
        public int[] pathRed = new int[0];
        public int[] pathBlue = new int[0];
        public int milliseconds;

        public Texture2D grassTexture { get; private set; }
        public Texture2D forrestTexture { get; private set; }
        public Texture2D flagTexture { get; private set; }
        public Texture2D startTexture { get; private set; }
        public Texture2D endTexture { get; private set; }

        /// <summary>
        /// Counts whole tiles only: 640 pixels and 32-pixel tiles give 20, and 650 pixels would
        /// also give (650 - 10) / 32 = 20.
        /// </summary>
        public int Width { get { return (int)(game.gameSize.X - game.gameSize.X % gridSize) / gridSize; } }
        public int Height { get { return (int)(game.gameSize.Y - game.gameSize.Y % gridSize) / gridSize; } }

        /// <summary>
        /// useHeap picks the heap or the list open set in GetPath; drawInfo turns on the per-tile
        /// Total labels.
        /// </summary>
        public bool useHeap = true;
        public bool drawInfo = true;

        /// <summary>
        /// Every step adds 10 to cost, diagonal or not, while the heuristic weights straight-line
        /// tile distance by 9.
        /// </summary>
        public float oneTileWalkCost = 10f;
        public float oneTileHeurCost = 9f;

        //constructor
        public PathFinder(Game1 game, int gridSize)
        {
            this.game = game;
            this.gridSize = gridSize;

            // A zero tile size would make Width and Height divide by zero.
            if (gridSize <= 0)
                throw (new Exception("GridSize can't be smaller than or equal to 0"));
        }

        //methods
        public void Initialize()
        {
            grassTexture = game.Content.Load<Texture2D>("media/grass");
            forrestTexture = game.Content.Load<Texture2D>("media/forrest");
            flagTexture = game.Content.Load<Texture2D>("media/flag");

            startTexture = game.Content.Load<Texture2D>("media/start");
            endTexture = game.Content.Load<Texture2D>("media/end");

            //set all pathtiles

            Random randValue = new Random(50);

            pathTiles = new PathTile[Width*Height];

            for (int i = 0; i < (pathTiles.Length); i++)
            {
                //x en y correct in localmap zetten
                pathTiles[i] = new PathTile(this, true, 0, 0);
                // Tiles start walkable with zero cost; each keeps its own column and row so
                // GetIndex can map it back to its slot.
                pathTiles[i].X = (int)IndextoXY(i).X;
                pathTiles[i].Y = (int)IndextoXY(i).Y;

                // Seed 50 gives the same layout on every run; tiles that draw below 25 out of 0 to
                // 99, about a quarter, become forest.
                if (randValue.Next(0, 100) < 25)
                    pathTiles[i].walkable = false;
            }

            // Tile (0,0) is forced walkable so the first search, which starts there, doesn't take
            // the early return for a forest start.
            pathTiles[0].walkable = true;

            // This search uses the heap because useHeap starts true.
            pathBlue = GetPath(new Vector2(0, 0), new Vector2(10, 8), true);
        }

        public int XYtoIndex(int x, int y)
        {
            return (y * Width) + x;
        }

        public Vector2 IndextoXY(int index)
        {
            Vector2 vector = new Vector2();

            // This is the inverse of XYtoIndex: with Width 20, index 45 gives X = 45 % 20 = 5 and
            // Y = (45 - 5) / 20 = 2.
            vector.X = index % Width;
            vector.Y = (index - vector.X) / Width;

            return vector;
        }

        public int[] GetPath(Vector2 start, Vector2 end, bool allowDiagonal)
        {
            DateTime time = DateTime.Now;

            // Every tile's cost, heuristic and previous link are cleared first, so links from an
            // earlier search can't leak into the walk back from the end.
            foreach (PathTile pathTile in pathTiles)
                pathTile.Reset();

            // Positions are truncated to whole tiles with no range check, so an index outside
            // pathTiles throws on the walkable test below.
            int startIndex = XYtoIndex((int)start.X, (int)start.Y);
            int endIndex = XYtoIndex((int)end.X, (int)end.Y);

            // If either end is forest, no search runs and the two-element array is returned, end
            // first like a found path, so the draw code still marks both endpoints.
            if (!pathTiles[startIndex].walkable || !pathTiles[endIndex].walkable)
            {
                return new[] { endIndex, startIndex };
            }

            int currentNode = -1;

            if (useHeap) //A* HEAP
            {
                Heap<PathTile> open = new Heap<PathTile>();
                List<int> closed = new List<int>();

                open.Push(pathTiles[startIndex]);

                // Each round pops the tile at the heap's root, closes it, and opens or improves
                // its walkable neighbours. The loop stops when the end tile is popped or nothing
                // is left open.
                while (open.Count != 0)
                {
                    currentNode = open.Pop().GetIndex();


                    if (currentNode == endIndex)
                    {
                        closed.Add(currentNode);
                        break;
                    }

                    closed.Add(currentNode);

                    int[] nodes = GetAdjacentNodes(currentNode, allowDiagonal);

                    for (int i = 0; i < nodes.Length; i++)
                    {
                        int node = nodes[i];

                        // A tile still in the open heap that is reached more cheaply gets the
                        // lower cost and the new previous link below.
                        if (!open.Contains(pathTiles[node]) && !closed.Contains(node))
                        {
                            // A newly opened tile gets its parent's cost plus one step and a
                            // heuristic of straight-line distance times 9; a tile 3 columns and 4
                            // rows from the end gets 5 * 9 = 45.
                            pathTiles[node].cost = pathTiles[currentNode].cost + oneTileWalkCost;
                            pathTiles[node].heurestic = GetDistanceEuler(node, endIndex) * oneTileHeurCost;

                            pathTiles[node].previous = currentNode;

                            //OPEN -> heap PUSH
                            open.Push(pathTiles[node]);
                        }
                        else if (pathTiles[currentNode].cost + oneTileWalkCost < pathTiles[node].cost && open.Contains(pathTiles[node]))
                        {
                            pathTiles[node].cost = pathTiles[currentNode].cost + oneTileWalkCost;
                            pathTiles[node].previous = currentNode;

                            // The lowered cost changes this tile's Total while it sits in the
                            // heap, so the heap is reordered.
                            open.Update();
                        }
                    }
                }
            }
            else //A* LIST
            {
                List<int> open = new List<int>();
                List<int> closed = new List<int>();

                open.Add(startIndex);

                while (open.Count != 0)
                {
                    // GetLowestTotal scans the whole open list for the lowest Total.
                    currentNode = GetLowestTotal(open);

                    if (currentNode == endIndex)
                    {
                        closed.Add(currentNode);
                        // The end tile leaves the open list before the break, so the reset loop
                        // after the search keeps its previous link.
                        open.Remove(currentNode);

                        break;
                    }

                    closed.Add(currentNode);
                    open.Remove(currentNode);

                    int[] nodes = GetAdjacentNodes(currentNode, allowDiagonal);

                    foreach (int node in nodes)
                    {
                        if (!open.Contains(node) && !closed.Contains(node))
                        {
                            open.Add(node);
                            pathTiles[node].cost = pathTiles[currentNode].cost + oneTileWalkCost;
                            pathTiles[node].heurestic = GetDistanceEuler(node, endIndex) * oneTileHeurCost;

                            pathTiles[node].previous = currentNode;
                        }
                        else if (pathTiles[currentNode].cost + oneTileWalkCost < pathTiles[node].cost && open.Contains(node))
                        {
                            pathTiles[node].cost = pathTiles[currentNode].cost + oneTileWalkCost;
                            pathTiles[node].previous = currentNode;
                        }
                    }
                }

                // Tiles left open lose their cost, heuristic and link, so Draw labels tiles that
                // were reached but never expanded with 0.
                foreach (int i in open)
                    pathTiles[i].Reset();
            }

            List<int> path = new List<int>();

            currentNode = endIndex;

            // If the end was never reached its link is still -1, so the result is just [end,
            // start]. If start equals end the loop is skipped and the result is [start].
            while (currentNode != startIndex && currentNode != -1)
            {
                path.Add(currentNode);
                currentNode = pathTiles[currentNode].previous;
            }
            path.Add(startIndex);

            // TotalMilliseconds counts whole seconds too, so a search taking 1.2 s shows 1200.
            milliseconds = (int)(DateTime.Now - time).TotalMilliseconds;
            return path.ToArray();
        }

        private float GetDistanceEuler(int index1, int index2)
        {
            Vector2 vector1 = IndextoXY(index1);
            Vector2 vector2 = IndextoXY(index2);

            return (float)Math.Sqrt(Math.Pow((vector1.X - vector2.X), 2) + Math.Pow((vector1.Y - vector2.Y), 2));
        }

        private float GetManhattanDistance(int index1, int index2)
        {
            Vector2 vector1 = IndextoXY(index1);
            Vector2 vector2 = IndextoXY(index2);

            return Math.Abs(vector1.X - vector2.X) + Math.Abs(vector1.Y - vector2.Y);
        }

        /// <summary>
        /// Strict less-than keeps the first tile in list order on ties; an empty list gives -1.
        /// </summary>
        private int GetLowestTotal(List<int> open)
        {
            int lowest = -1;
            float lowest_total = float.MaxValue;

            foreach (int i in open)
            {
                if (pathTiles[i].Total < lowest_total)
                {
                    lowest_total = pathTiles[i].Total;
                    lowest = i;
                }
            }

            return lowest;
        }

        private int[] GetAdjacentNodes(int currentNode, bool allowDiagonal)
        {
            List<int> nodes = new List<int>();

            // The column tests stop sideways steps from wrapping into the neighbouring row: with
            // Width 20, tile 19 sits in column 19, and 19 + 1 = 20 would be column 0 of the next
            // row.
            bool notLeftSide = (currentNode % Width != 0);
            bool notRightSide = (currentNode % Width != Width - 1);

            // Up and down are added unchecked; any past the top or bottom row are dropped by the
            // range filter below.
            nodes.Add(currentNode + Width);
            nodes.Add(currentNode - Width);

            if (notRightSide)
            {
                if (allowDiagonal)
                {
                    nodes.Add(currentNode - Width + 1);
                    nodes.Add(currentNode + Width + 1);
                }

                nodes.Add(currentNode + 1);
            }

            if (notLeftSide)
            {
                if (allowDiagonal)
                {
                    nodes.Add(currentNode - Width - 1);
                    nodes.Add(currentNode + Width - 1);
                }

                nodes.Add(currentNode - 1);
            }

            List<int> walkableNodes = new List<int>();

            foreach (int i in nodes)
            {
                // Only indices inside the grid that are on grass are returned.
                if (i >= 0 && i < (Width * Height))
                {
                    if (pathTiles[i].walkable)
                    {
                        walkableNodes.Add(i);
                    }
                }
            }

            return walkableNodes.ToArray();
        }

        public void Draw(GameTime gameTime)
        {
            game.spriteBatch.Begin();
            for (int i = 0; i < (Width * Height); i++)
            {
                // Each tile is drawn at its column and row times gridSize pixels, with its Total
                // written at the top-left corner when drawInfo is set.
                Vector2 vector = IndextoXY(i) *gridSize;

                game.spriteBatch.Draw(pathTiles[i].Texture, new Rectangle((int)vector.X, (int)vector.Y, gridSize, gridSize), Color.White);

                if (drawInfo && pathTiles[i].walkable)
                {
                    game.spriteBatch.DrawString(game.font12, pathTiles[i].Total.ToString(), vector, Color.White);
                }
            }

            for (int i = 0; i < pathBlue.Length; i++)
            {
                Vector2 vector = IndextoXY(pathBlue[i]) * gridSize;

                Texture2D texture = flagTexture;

                // Index 0 is the end and the last index is the start, matching GetPath's order,
                // and tiles in between get a flag; a one-tile path shows only the end marker.
                if (i == 0)
                    texture = endTexture;
                else if (i == pathBlue.Length-1)
                    texture = startTexture;

                // Blue at half alpha tints these markers to set them apart from the red set drawn
                // after them.
                game.spriteBatch.Draw(texture, new Rectangle((int)vector.X, (int)vector.Y, gridSize, gridSize), new Color(0, 0, 255, 128));
            }

            for (int i = 0; i < pathRed.Length; i++)
            {
                Vector2 vector = IndextoXY(pathRed[i]) * gridSize;

                Texture2D texture = flagTexture;

                if (i == 0)
                    texture = endTexture;
                else if (i == pathRed.Length - 1)
                    texture = startTexture;

                game.spriteBatch.Draw(texture, new Rectangle((int)vector.X, (int)vector.Y, gridSize, gridSize), new Color(255, 255, 255, 128));
            }

            game.spriteBatch.End();
        }
    }
}
