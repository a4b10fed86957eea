/*
 * Vertex layout with a 2D position and one texture coordinate, both Vector2, so the coordinate
 * starts at offset 8 and each vertex takes 16 bytes.
 */
namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

	public struct VertexPosition2Texture : IVertexType
	{
		public Vector2 Position;

		public Vector2 TextureCoordinate;
        
		#region IVertexType Members

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

		#endregion

		public VertexPosition2Texture(Vector2 position, Vector2 textureCoordinate)
		{
			this.Position = position;
			this.TextureCoordinate = textureCoordinate;
		}

		/// <summary>
		/// Without a coordinate the vertex maps to the texture origin (0, 0).
		/// </summary>
		public VertexPosition2Texture(Vector2 position)
			: this(position, Vector2.Zero)
		{
		}

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
			new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
            new VertexElement(8, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
        );
	}
}
