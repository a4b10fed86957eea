/*
 * Vertex layout of position, normal and texture coordinate for XNA-style rendering. The
 * declaration's byte offsets 0, 12 and 24 follow from two 12-byte Vector3 fields, giving 32 bytes
 * per vertex.
 */
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public struct PavementVertex : IVertexType
    {
		public Vector3 Position;
        public Vector3 Normal;
		public Vector2 TextureCoordinate;

		public PavementVertex
		(
			Vector3 position,
		    Vector3 normal,
			Vector2 textureCoordinate
		)
		{
			this.Position = position;
		    this.Normal = normal;
			this.TextureCoordinate = textureCoordinate;
		}

		/// <summary>
		/// The explicit interface member returns the single shared static declaration, so the field
		/// order above must match its offsets.
		/// </summary>
		VertexDeclaration IVertexType.VertexDeclaration => PavementVertex.VertexDeclaration;

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
			new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
		);
    }

}
