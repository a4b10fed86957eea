/*
 * Vertex layout with a 2D position, a color and one texture coordinate. Offsets follow field
 * order: position at 0 taking 8 bytes, color at 8 taking 4 bytes and the texture coordinate at 12,
 * for 20 bytes per vertex; reordering the fields means changing the offsets too.
 */
namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

	public struct VertexPosition2ColorTexture : IVertexType
	{        
        public Vector2 Position;

        public Color Color;

		public Vector2 TextureCoordinate;

        #region IVertexType Members

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }

        #endregion

		public VertexPosition2ColorTexture(Vector2 position, Color color, Vector2 textureCoordinate)
		{
			this.Position = position;
			this.Color = color;
			this.TextureCoordinate = textureCoordinate;
		}

		/// <summary>
		/// The texture coordinate defaults to (0, 0), and the position-only form below also
		/// defaults the color to white.
		/// </summary>
		public VertexPosition2ColorTexture(Vector2 position, Color color)
			: this(position, color, Vector2.Zero)
		{
		}

		public VertexPosition2ColorTexture(Vector2 position)
			: this(position, Color.White, Vector2.Zero)
		{
		}

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
			new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
			new VertexElement(8, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
            ); 
	}
}
