/*
 * Elevation range of a tile; a default struct has both bounds at 0.
 */
namespace Alvatec.InfiniteRunway
{
	public struct TerrainElevationTileMetadata
	{
        public float MinElevation;
        public float MaxElevation;
    }
}
