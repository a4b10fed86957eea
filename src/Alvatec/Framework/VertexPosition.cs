/*
 * Vertex layout holding only a 3D position: one Vector3 element at byte offset 0, 12 bytes per
 * vertex, exposed both as a static declaration and through IVertexType.
 */
namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

	public struct VertexPosition : IVertexType
	{
		public Vector3 Position;

		#region IVertexType Members

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

		#endregion

		public VertexPosition(Vector3 position)
		{
			this.Position = position;
		}

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
		(
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0)
			);
	}
}
