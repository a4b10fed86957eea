namespace Alvatec.Framework
{
    using Microsoft.Xna.Framework.Graphics.PackedVector;

	/// <summary>
	/// A TerrainVertex packed into half floats and bytes.
	/// </summary>
	public struct CompressedTerrainVertex
	{
		public HalfVector4 Position;

		public NormalizedByte4 Normal;

		public HalfVector2 TextureCoordinate;
	}
}
