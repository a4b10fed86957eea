namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

	/// <summary>
	/// A terrain grid vertex: position, normal and one texture coordinate, 32 bytes.
	/// </summary>
	public struct TerrainVertex : IVertexType
	{
		public Vector3 Position;

		public Vector3 Normal;

		public Vector2 TextureCoordinate;

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

		public TerrainVertex(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
		{
			this.Position = position;
			this.Normal = normal;
			this.TextureCoordinate = textureCoordinate;
		}

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
			new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
            );
	}
}
