/*
 * Vertex layout pairing a 2D position with a packed color: the Vector2 fills bytes 0 to 7, so the
 * 4 byte Color starts at offset 8, giving 12 bytes per vertex.
 */
namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

	public struct VertexPosition2Color : IVertexType
	{
		public Vector2 Position;

		public Color Color;

		#region IVertexType Members

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

		#endregion

		public VertexPosition2Color(Vector2 position, Color color)
		{
			this.Position = position;
			this.Color = color;
		}

		/// <summary>
		/// Vertices built from a position alone are white.
		/// </summary>
		public VertexPosition2Color(Vector2 position)
			: this(position, Color.White)
		{
		}

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
            new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
            new VertexElement(8, VertexElementFormat.Color, VertexElementUsage.Color, 0)
        );
	}
}
