/*
 * Holds one node of a quadtree over the unit square, identified by its level, tile coordinates and
 * a quad key built from them. Split adds four children one level deeper, and Merge removes them
 * again. Size, U and V give the node's extent and origin as fractions of the whole square.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
	public sealed class TerrainNode : IComparable< TerrainNode >
	{
		/// <summary>
		/// This is the ctor you are supposed to be using.
		/// </summary>
		public TerrainNode()
			: this(null, 0, 0)
		{
		}
		
		public TerrainNode(TerrainNode parent, uint x, uint y)
		{
			this.parent = parent;
			this.Nodes = this.nodes.AsReadOnly();
			
			// The root is level 0, and each child is one level below its parent.
			this.level = parent == null ? 0 : parent.level + 1;
			this.x = x;
			this.y = y;
			this.id = TileXYToQuadKey(x, y, (int)this.level);
		}

		/// <summary>
		/// Interleaves the bits of tileX and tileY from the highest bit down: each digit is the x
		/// bit plus twice the y bit. For example, x=3, y=1 at level 2 gives "13".
		/// </summary>
		static public string TileXYToQuadKey( uint tileX, uint tileY, int levelOfDetail ) 
		{ 
			StringBuilder quadKey = new System.Text.StringBuilder(); 
			for ( int i = levelOfDetail; i > 0; i-- ) 
			{ 
				char digit = '0'; 
				int mask = 1 << (i - 1); 
				if ((tileX & mask) != 0) 
				{ 
					digit++; 
				}

				if ((tileY & mask) != 0) 
				{ 
					digit++; 
					digit++; 
				} 
				quadKey.Append(digit); 
			} 
			return quadKey.ToString(); 
		}


		public TerrainNode Parent { get { return this.parent; } }
		public bool IsLeaf { get { return this.nodes.Count == 0; } }

		public string Id { get { return this.id; } }
		public uint Level { get { return this.level; } }
		public uint X { get { return this.x; } }
		public uint Y { get { return this.y; } }
		
		/// <summary>
		/// At level 2, Size is 0.25, and a node with x=3 has a U of 0.75.
		/// </summary>
		public double Size { get { return 1.0 / Math.Pow( 2, this.level ); } }
		public double U { get { return this.x / Math.Pow( 2, this.level ); } }
		public double V { get { return this.y / Math.Pow( 2, this.level ); } }


		public ReadOnlyCollection< TerrainNode > Nodes { get; private set; }
		readonly List< TerrainNode > nodes = new List< TerrainNode >( 4 );
		
		readonly TerrainNode parent;
		readonly string id;
		readonly uint level;
		readonly uint x;
		readonly uint y;

		
		/// <summary>
		/// Each child's coordinates are the parent's doubled plus 0 or 1, so its quad key is the
		/// parent's key with one more digit, added here in the order 0, 1, 2, 3.
		/// </summary>
		public void Split()
		{
			this.nodes.Add( new TerrainNode( this, this.x * 2,     this.y * 2 ) );
			this.nodes.Add( new TerrainNode( this, this.x * 2 + 1, this.y * 2 ) );
			this.nodes.Add( new TerrainNode( this, this.x * 2,     this.y * 2 + 1 ) );
			this.nodes.Add( new TerrainNode( this, this.x * 2 + 1, this.y * 2 + 1 ) );
		}
		
		
		public void Merge()
		{
			this.nodes.Clear();
		}

		public int CompareTo (TerrainNode other)
		{
			// Ordering uses only the quad key text, not the level or the parent.
			return this.id.CompareTo (other.id);
		}
	}
}
