/*
 * Holds a terrain tile's bounds, transforms in both directions between local and world space, and
 * its elevation range.
 */
using ProtoBuf;

namespace Alvatec.Framework
{
    public struct TerrainTileMetadata
    {
        public BoundingBoxD BoundingBox;
        public MatrixD LocalToWorld;
        public MatrixD WorldToLocal;
        public float MinElevation;
        public float MaxElevation;
    }
}
