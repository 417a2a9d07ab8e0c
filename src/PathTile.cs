/*
 * Holds one grid tile's terrain flag and its search state for PathFinder: the cost so far, a
 * heuristic estimate and the index of the tile it was reached from. Total, their sum, orders the
 * open set, and equality on coordinates lets the heap find a tile.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AStar
{
    public class PathTile : IEquatable<PathTile>
    {
        public int X;
        public int Y;

        public PathFinder pathFinder;

        public bool walkable;
        public float cost;
        public float heurestic;
        /// <summary>
        /// A value of -1 after Reset means no predecessor, which ends GetPath's walk back.
        /// </summary>
        public int previous;

        public float Total
        {
            get
            {
                return heurestic + cost;
            }
        }

        //constructor
        public PathTile(PathFinder pathFinder, bool walkable, float cost, float heurestic)
        {
            this.pathFinder = pathFinder;

            this.walkable = walkable;
            this.cost = cost;
            this.heurestic = heurestic;
        }

        public Texture2D Texture
        {
            get
            {
                if (walkable)
                    return pathFinder.grassTexture;
                else
                    return pathFinder.forrestTexture;
            }
        }

        public int GetIndex()
        {
            return Y * pathFinder.Width + X;
        }

        /// <summary>
        /// Compares only X and Y; the heap's list lookup uses it to check whether a tile is already
        /// open.
        /// </summary>
        public bool Equals(PathTile other)
        {
            if (this.X == other.X && this.Y == other.Y)
                return true;
            else
                return false;
        }

        public void Reset()
        {
            cost = 0;
            heurestic = 0;
            previous = -1;
        }
    }
}
