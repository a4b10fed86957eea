/*
 * Vertex layout with only a 2D position: one Vector2 element at offset 0, 8 bytes per vertex, with
 * one declaration shared statically and through IVertexType.
 */
namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

	public struct VertexPosition2 : IVertexType
	{
		public Vector2 Position;

		#region IVertexType Members

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

		#endregion

		public VertexPosition2(Vector2 position)
		{
			this.Position = position;
		}

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
            new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0)
            );
    }
}
