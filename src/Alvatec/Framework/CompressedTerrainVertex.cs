namespace Alvatec.Framework
{
    /// <summary>
    /// Packed terrain vertex; Terrain only allocates an array of them.
    /// </summary>
    public struct CompressedTerrainVertex
    {
    }
}
