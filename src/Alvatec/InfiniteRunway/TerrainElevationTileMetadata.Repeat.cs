namespace Alvatec.InfiniteRunway
{
    /// <summary>The minimum and maximum elevation of a terrain elevation tile's pixel data</summary>
    public struct TerrainElevationTileMetadata
    {
        /// <summary>The minimum elevation. Every pixel in this tile has a height equal or greater than this value.</summary>
        public float MinElevation;

        /// <summary>The maximum elevation. Every pixel in this tile has a height equal or less than this value.</summary>
        public float MaxElevation;
    }

}
