/*
 * Builds terrain mesh tiles from elevation tiles. Each load fetches a grid of elevations, maps its
 * samples onto the sphere through cube-face UVs, and stores vertex positions and normals in a
 * frame local to the tile. The constructor builds one triangle index list that every tile shares,
 * and fills bounded buffer pools that Load borrows and gives back. The sample grid reaches
 * tileBorderSize samples past the tile on each side, and the UV spacing in Load allows for this.
 * Load also fills the tile metadata with a bounding box in the local frame and the transforms
 * between that frame and world space.
 */
using System;
using System.Collections.Concurrent;
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Terrain geometry (vertices and indices) tile sampler.
    /// </summary>
    public class TerrainGeometryTileSampler : Alvatec.Framework.TileSampler<Alvatec.Framework.TerrainVertex, Alvatec.Framework.TerrainVertex, Alvatec.Framework.TerrainTileMetadata>
    {
        /// <summary>
        /// Number of additional rows and columns around the border of the tile.
        /// </summary>
        private int tileBorderSize;
        /// <summary>
        /// The pool of per-tile elevation buffers.
        /// </summary>
        private BlockingCollection<float[]> elevationBufferPool;
        /// <summary>
        /// The pool of per-tile uv buffers.
        /// </summary>
        private BlockingCollection<double[]> uvBufferPool;
        /// <summary>
        /// The pool of per-tile normal buffers.
        /// </summary>
        private BlockingCollection<Alvatec.Framework.Vector3D[]> normalBufferPool;
        /// <summary>
        /// The per-tile indices.
        /// </summary>
        private ushort[] tileIndices;
        /// <summary>
        /// The terrain elevation tile sampler.
        /// </summary>
        private TerrainElevationTileSampler terrainElevationTileSampler;
        /// <summary>
        /// Initializes a new instance of the <see cref="Alvatec.InfiniteRunway.TerrainGeometryTileSampler"/> class.
        /// </summary>
        /// <param name="tileSize">Size of each tile.</param>
        /// <param name="tileCacheCapacity">The tile cache capacity.</param>
        /// <param name="terrainElevationTileSampler">Terrain elevation tile fetcher.</param>
        public TerrainGeometryTileSampler(int tileSize, int tileCacheCapacity, TerrainElevationTileSampler terrainElevationTileSampler) : base(tileSize, tileCacheCapacity, 1, terrainElevationTileSampler.MaxDegreeOfParallelism)
        {
            // Two extra samples on each side. Load splits the tile span into TileSize - 1 - 2 *
            // tileBorderSize intervals, so TileSize 21 gives 16 intervals across the tile itself.
            tileBorderSize = 2;
            MaximumLevel = terrainElevationTileSampler.MaximumLevel;
            // Each pool is bounded at MaxDegreeOfParallelism and filled with that many buffers. At
            // most that many Load calls can hold buffers at once, and further calls block in Take
            // until a buffer is returned.
            elevationBufferPool = new BlockingCollection<float[]>(MaxDegreeOfParallelism);
            uvBufferPool = new BlockingCollection<double[]>(MaxDegreeOfParallelism);
            normalBufferPool = new BlockingCollection<Alvatec.Framework.Vector3D[]>(MaxDegreeOfParallelism);
            for (int i = 0; i < MaxDegreeOfParallelism; i++)
            {
                elevationBufferPool.Add(new float[tileSize * tileSize]);
                // Two doubles per sample, interleaved as u then v.
                uvBufferPool.Add(new double[tileSize * tileSize * 2]);
                normalBufferPool.Add(new Alvatec.Framework.Vector3D[tileSize * tileSize]);
            }
            int indexRowAndColumns = tileSize;
            int innerRowAndColumns = tileSize - 1;
            // Each grid cell holds two triangles of three indices, so TileSize 4 gives 3 x 3 cells
            // and 54 indices. Indices are ushort, so every vertex index must stay below 65536,
            // which means TileSize can be at most 256.
            tileIndices = new ushort[innerRowAndColumns * innerRowAndColumns * 6];
            int indexOffset = 0;
            int indexer = 0;
            int c = 0;
            int r = 0;
            for (r = 0; r < innerRowAndColumns; r++)
            {
                for (c = 0; c < innerRowAndColumns; c++)
                {
                    // indexer is the vertex at row r, column c (r * TileSize + c). The cell splits
                    // into triangles (this, next row, next column) and (next column, next row,
                    // diagonal), where the next row is indexRowAndColumns further on.
                    tileIndices[indexOffset++] = (ushort)(indexer);
                    tileIndices[indexOffset++] = (ushort)(indexer + indexRowAndColumns);
                    tileIndices[indexOffset++] = (ushort)(indexer + 1);
                    tileIndices[indexOffset++] = (ushort)(indexer + 1);
                    tileIndices[indexOffset++] = (ushort)(indexer + indexRowAndColumns);
                    tileIndices[indexOffset++] = (ushort)(indexer + indexRowAndColumns + 1);
                    indexer++;
                }
                // Skips the last vertex of the row, which starts no cell, so indexer lands on the
                // first vertex of the next row.
                indexer++;
            }
            this.terrainElevationTileSampler = terrainElevationTileSampler;
        }

        /// <summary>
        /// Loads the specified tile.
        /// </summary>
        /// <returns><c>true</c>, if load was successful, <c>else</c> false.</returns>
        /// <param name="tileKey">The tile key.</param>
        /// <param name="tileData">The tile data buffer.</param>
        /// <param name="tileMetadata">The tile metadata.</param>
        protected override bool Load(Alvatec.Framework.TileKey tileKey, Alvatec.Framework.TerrainVertex[] tileData, ref Alvatec.Framework.TerrainTileMetadata tileMetadata)
        {
            // Take blocks while the pool is empty. The finally block returns all three buffers on
            // every exit, including the early false return and exceptions; without it the pools
            // would drain and later loads would block.
            float[] elevationData = elevationBufferPool.Take();
            double[] uvData = uvBufferPool.Take();
            Framework.Vector3D[] normalsData = normalBufferPool.Take();
            try
            {
                TerrainElevationTileMetadata elevationTileMetadata = default(TerrainElevationTileMetadata);
                if (!terrainElevationTileSampler.Fetch(tileKey, elevationData, out elevationTileMetadata))
                    return false;
                int nPts = TileSize * TileSize;
                // Width of one tile in face UV at this level, e.g. level 3 gives 1/8 = 0.125.
                double tileSizeUV = 1.0 / (1 << tileKey.Level);
                int sampleSize = TileSize;
                // UV step between samples. faceU and faceV start tileBorderSize steps before the
                // tile corner, so samples tileBorderSize through TileSize - 1 - tileBorderSize
                // cover the tile itself.
                double sampleSizeUV = tileSizeUV / (sampleSize - 1 - 2 * tileBorderSize);
                double faceU = tileKey.X * tileSizeUV - sampleSizeUV * tileBorderSize;
                double faceV = tileKey.Y * tileSizeUV - sampleSizeUV * tileBorderSize;

                // The local origin sits at the midpoint of the tile's elevation range. It lies
                // along the surface normal taken at faceU and faceV plus half a tile.
                double midElevation = (elevationTileMetadata.MinElevation + elevationTileMetadata.MaxElevation) * 0.5;
                Alvatec.Framework.Vector3D origin = Alvatec.Framework.Vector3D.Zero;
                Alvatec.Framework.Vector3D normal = Alvatec.Framework.Vector3D.Zero;
                Alvatec.Framework.Geodesy.CubefaceToNormal(tileKey.Face, faceU + tileSizeUV * 0.5, faceV + tileSizeUV * 0.5, out normal);
                Alvatec.Framework.Geodesy.NormalToWorld(Alvatec.Framework.Ellipsoid.Default, ref normal, midElevation, out origin);
                Alvatec.Framework.Vector3D north = Alvatec.Framework.Vector3D.UnitZ;
                if (tileKey.Face >= 4) // The + and - Y faces are aligned on the North- South meridian
                    north = Alvatec.Framework.Vector3D.UnitY;
                // east is perpendicular to both the normal and the reference north. Recomputing
                // north as normal x east then makes all three axes mutually perpendicular.
                Alvatec.Framework.Vector3D east = Alvatec.Framework.Vector3D.Cross(north, normal);
                Alvatec.Framework.Vector3D.Normalize(ref east, out east);
                Alvatec.Framework.Vector3D.Cross(ref normal, ref east, out north);
                // The rows give local X = east, Y = up (normal) and Z = negated north, with the
                // origin as the translation in the fourth row. The inverse maps world points into
                // this frame.
                Alvatec.Framework.MatrixD localToWorldTransform = new Alvatec.Framework.MatrixD(
                    east.X, east.Y, east.Z, 0,
                    normal.X, normal.Y, normal.Z, 0,
                    -north.X, -north.Y, -north.Z, 0,
                    origin.X, origin.Y, origin.Z, 1);
                Alvatec.Framework.MatrixD worldToLocalTransform = Alvatec.Framework.MatrixD.Invert(localToWorldTransform);

                // Generate the UV buffer

                for (int index = 0; index < nPts; index++)
                {
                    // Column and row come from the flat index. With sampleSize 21, index 22 is
                    // column 1, row 1.
                    uvData[index * 2] = faceU + (index % sampleSize) * sampleSizeUV;
                    uvData[index * 2 + 1] = faceV + (index / sampleSize) * sampleSizeUV;
                }

                // Converts every interleaved UV pair into a direction on the sphere for this face.
                Alvatec.Framework.Geodesy.CubefaceToNormal(tileKey.Face, uvData, normalsData);

                // Update the position buffer with the transformed cube sphere positions

                Alvatec.Framework.Ellipsoid ellipsoid = Alvatec.Framework.Ellipsoid.Default;
                // The bounds start inverted so the first vertex sets both corners. They are
                // gathered in the local frame.
                Alvatec.Framework.Vector3D bbMin = new Alvatec.Framework.Vector3D(float.MaxValue);
                Alvatec.Framework.Vector3D bbMax = new Alvatec.Framework.Vector3D(float.MinValue);

                for (int index = 0; index < tileData.Length; index++)
                {
                    normal = normalsData[index];
                    Alvatec.Framework.Geodesy.NormalToWorld(ellipsoid, ref normal, elevationData[index], out origin);
                    // Positions move into the tile frame before conversion to single precision.
                    // The stored floats are then offsets from a nearby origin rather than large
                    // world coordinates.
                    Alvatec.Framework.Vector3D.Transform(ref origin, ref worldToLocalTransform, out origin);
                    origin.ToVector3(ref tileData[index].Position);
                    Alvatec.Framework.Vector3D.Min(ref origin, ref bbMin, out bbMin);
                    Alvatec.Framework.Vector3D.Max(ref origin, ref bbMax, out bbMax);
                }

                // Compute the per-vertex normal by averaging surrounding triangles

                for (int index = 0; index < tileData.Length; index++)
                {
                    // The loop below only adds to the normals, so each one must start at zero on
                    // every load.
                    tileData[index].Normal = Microsoft.Xna.Framework.Vector3.Zero;
                }

                for (int index = 0; index < tileIndices.Length; index += 3)
                {
                    ushort i0 = tileIndices[index];
                    ushort i1 = tileIndices[index + 1];
                    ushort i2 = tileIndices[index + 2];

                    Microsoft.Xna.Framework.Vector3 edge0 = tileData[i0].Position;
                    Microsoft.Xna.Framework.Vector3 edge1 = tileData[i1].Position;
                    Microsoft.Xna.Framework.Vector3 edge2 = tileData[i2].Position;
                    Microsoft.Xna.Framework.Vector3.Subtract(ref edge1, ref edge0, out edge1);
                    Microsoft.Xna.Framework.Vector3.Subtract(ref edge2, ref edge0, out edge2);
                    // The cross product of the two edges is not normalized, so larger triangles
                    // carry more weight in each vertex's sum.
                    Microsoft.Xna.Framework.Vector3.Cross(ref edge1, ref edge2, out edge0);

                    tileData[i0].Normal += edge0;
                    tileData[i1].Normal += edge0;
                    tileData[i2].Normal += edge0;
                }

                for (int index = 0; index < tileData.Length; index++)
                {
                    // Negating reverses the direction implied by the triangle winding, and the sum
                    // is then scaled to unit length.
                    tileData[index].Normal *= -1;
                    tileData[index].Normal.Normalize();
                }

                // The bounding box is in the local frame, not world space; LocalToWorld maps it
                // back.
                tileMetadata = new Alvatec.Framework.TerrainTileMetadata
                {
                    BoundingBox = new Alvatec.Framework.BoundingBoxD(bbMin, bbMax),
                    LocalToWorld = localToWorldTransform,
                    WorldToLocal = worldToLocalTransform,
                    MinElevation = elevationTileMetadata.MinElevation,
                    MaxElevation = elevationTileMetadata.MaxElevation
                };
                return true;
            }
            finally
            {
                uvBufferPool.Add(uvData);
                elevationBufferPool.Add(elevationData);
                normalBufferPool.Add(normalsData);
            }
        }
    }
}
