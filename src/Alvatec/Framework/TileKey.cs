/*
 * A value key for one tile, made of face, level and x,y. Equality and the hash use all four
 * fields, which lets it key the sampler's lock dictionary. CompareTo orders by level, then row y,
 * then column x, then face.
 */
using System;
using System.Runtime.CompilerServices;

namespace Alvatec.Framework
{
	/// <summary>
	/// Used to represent a given x,y,level of a tileset.
	/// </summary>
    public struct TileKey : IEquatable<TileKey>, IComparable<TileKey>
    {
        #region Vars

        public int Face;
	    public int Level;
	    public int X;
	    public int Y;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TileKey"/> struct.
        /// </summary>
        /// <param name="level">The z position.</param>
        /// <param name="x">The x position.</param>
        /// <param name="y">The y position.</param>
        public TileKey(int face, int level, int x, int y)
	    {
            this.Face = face;
            this.Level = level;
	        this.X = x;
	        this.Y = y;
	    }

        /// <summary>
        /// Leaves Face at 0, so this key equals a four-argument key built with face 0.
        /// </summary>
        public TileKey(int level, int x, int y)
        {
            this.Face = 0;
            this.Level = level;
            this.X = x;
            this.Y = y;
        }
        #endregion
             
        #region Implementation
          

        public bool Equals(TileKey other)
        {
            return (Face == other.Face) && (Level == other.Level) && (X == other.X) && (Y == other.Y);
        }

        /// <summary>
        /// Level is compared first, so all tiles of a lower level sort before any tile of a higher
        /// one; face only breaks ties.
        /// </summary>
        public int CompareTo(TileKey other)
        {
            if (Level != other.Level)
                return Level.CompareTo(other.Level);
            if (Y != other.Y)
                return Y.CompareTo(other.Y);
            if (X != other.X)
                return X.CompareTo(other.X);
            return Face.CompareTo(other.Face);
        }

        /// <summary>
        /// Folds Face, Level, X and Y in that order, multiplying by 13 from a seed of 27. For (0,
        /// 1, 2, 3) the steps give 351, 4564, 59334 and 771345. Large values wrap in the default
        /// unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 27;
            hash = (13 * hash) + Face;
            hash = (13 * hash) + Level;
            hash = (13 * hash) + X;
            hash = (13 * hash) + Y;
            return hash;
        }

        public override bool Equals(object obj)
        {
            return Equals((TileKey)obj);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", Face, Level, X, Y);
        }

        #endregion
    }
}
