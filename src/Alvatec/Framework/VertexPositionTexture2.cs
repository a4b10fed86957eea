/*
 * Vertex layout with a 3D position and two texture coordinate sets: position fills bytes 0 to 11,
 * set 0 starts at 12 and set 1 at 20, for 28 bytes per vertex. The usage index 0 or 1 in each
 * element is what tells the two coordinates apart in a shader.
 */
namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

	public struct VertexPositionTexture2 : IVertexType
	{
		public Vector3 Position;
        
        public Vector2 TextureCoordinate0;

		public Vector2 TextureCoordinate1;

		#region IVertexType Members

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

		#endregion

		public VertexPositionTexture2(Vector3 position, Vector2 textureCoordinate0, Vector2 textureCoordinate1)
		{
			this.Position = position;
			this.TextureCoordinate0 = textureCoordinate0;
			this.TextureCoordinate1 = textureCoordinate1;
		}

		/// <summary>
		/// Both coordinate sets default to (0, 0).
		/// </summary>
		public VertexPositionTexture2(Vector3 position)
			: this(position, Vector2.Zero, Vector2.Zero)
		{
		}

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(20, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1)
            ); 
	}
}
