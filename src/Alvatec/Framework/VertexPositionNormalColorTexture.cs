/*
 * Vertex layout with a 3D position, a normal, a color and a texture coordinate. Offsets add up the
 * field sizes in order: 12 bytes of position, the normal from 12, the 4 byte color from 24 and the
 * texture coordinate from 28, for 36 bytes per vertex.
 */
namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

	public struct VertexPositionNormalColorTexture : IVertexType
	{
		public Vector3 Position;

		public Vector3 Normal;

		public Color Color;

		public Vector2 TextureCoordinate;

		#region IVertexType Members

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

		#endregion

		public VertexPositionNormalColorTexture(Vector3 position, Vector3 normal, Color color, Vector2 textureCoordinate)
		{
			this.Position = position;
			this.Normal = normal;
			this.Color = color;
			this.TextureCoordinate = textureCoordinate;
		}

		/// <summary>
		/// Each shorter constructor fills the rest with defaults: texture origin (0, 0), white, and
		/// for the position-only form a normal along positive Z.
		/// </summary>
		public VertexPositionNormalColorTexture(Vector3 position, Vector3 normal, Color color)
			: this(position, normal, color, Vector2.Zero)
		{
		}

		public VertexPositionNormalColorTexture(Vector3 position, Vector3 normal)
			: this(position, normal, Color.White, Vector2.Zero)
		{
		}

		public VertexPositionNormalColorTexture(Vector3 position)
			: this(position, Vector3.UnitZ, Color.White, Vector2.Zero)
		{
		}

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
        );
	}
}
