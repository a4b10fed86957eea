/*
 * Renders level-of-detail globe terrain as a quadtree of tiles. Each Update walks tiles
 * breadth-first from one level-0 root per face, culls them against the horizon and the view
 * frustum, splits tiles whose projected cell size is too large, and collects the chosen tiles in
 * drawableTiles. Missing elevation and imagery tiles are requested on background tasks from the
 * two samplers. Their results wait in concurrent upload queues until Draw copies at most one of
 * each per call into fixed pools of vertex buffers and textures keyed by TileKey. Draw then turns
 * each drawable tile into a renderer call, borrowing an ancestor's imagery when the tile's own
 * texture is not ready. Callers set the camera position and view-projection before Update, and
 * call Draw after it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Only the tasks started in FetchGeometry, FetchImagery and the two worker methods run away
    /// from the calling thread, and they touch just the data object they were handed, a sampler and
    /// an upload queue; the pools, working sets, free queues and scratch vertex arrays are used
    /// only from Update and Draw, so those two must run on one thread.
    /// </summary>
    public class Terrain
    {
        // Index buffer and base vertex buffer used for all tiles (with the default triangle subdivision).
        // @formatter:off
        IndexBuffer tileIndexBuffer;
        private int tileBorderSize; // Number of vertices used for padding.
        private int tileEdgeVertexCount; // Number of vertices (not including padding) per edge.
        private int tileEdgeCellCount; // Number of cells (not including padding) per edge.
        private float tileEdgeCellSize; // (1/tileEdgeCellCount) precomputed for reuse.
        /// <summary>
        /// Grid vertices carrying only their (u, v) texture coordinates, running 0 to 1 across the
        /// tile; the skirt entries after the grid stay default. UploadGeometry restores texture
        /// coordinates from here because copying sampler vertices into tileVertices replaces them.
        /// </summary>
        TerrainVertex[] tileVerticesOriginal;
        /// <summary>
        /// Scratch array reused for every tile upload: tileEdgeVertexCount² grid vertices followed
        /// by four skirt rows of tileEdgeVertexCount each (bottom, top, left, right), matching the
        /// layout the shared index buffer expects.
        /// </summary>
        TerrainVertex[] tileVertices;
        private CompressedTerrainVertex[] compressedTileVertices;
        private UInt16[] tileIndices;

        private int maxLevel;
        private double[] tileSizes;

        // Tile fetching and caching.
        // The terrain keeps fixed pools of vertex buffers and textures that are reused for the visible tiles.
        // The pools ensure that tiles are not allocated and deallocated on every frame.
        private TileSampler<UInt32, UInt32> imagerySampler; // Interface to fetch imagery data.
        private TileSampler<TerrainVertex, TerrainVertex, TerrainTileMetadata> elevationSampler; // Interface to fetch elevation data.
        /// <summary>
        /// One texture per slot, TileCacheSize slots; imageryTileIndexPool maps a TileKey to a slot
        /// index, so a slot's contents belong to whichever key the pool currently gives it.
        /// </summary>
        ImageryTile[] imageryTileCache;
        LruIndexPool<TileKey> imageryTileIndexPool;
        /// <summary>
        /// Vertex buffer, bounds and local frame per slot, addressed through elevationTileIndexPool
        /// in the same way as the imagery slots.
        /// </summary>
        ElevationTile[] elevationTileCache;
        LruIndexPool<TileKey> elevationTileIndexPool;

        /// <summary>
        /// One level-0 key per face index, 0 to rootTileCount − 1; every walk in Update starts from
        /// these.
        /// </summary>
        TileKey[] rootTiles;
        private int rootTileCount;
        /// <summary>
        /// Observers told about each split in Update (LoadTiles), handed the final drawable list
        /// (AddVisibleTiles) and polled for IsReady.
        /// </summary>
        List<ITileCallback> tileCallbacks;

        private GraphicsDevice graphicsDevice;

        Vector3D cameraPosition;
        /// <summary>
        /// Height above the ellipsoid from SetCameraPosition; it is clamped at zero only for the
        /// horizon distance.
        /// </summary>
        double cameraAltitude;
        /// <summary>
        /// Straight-line distance from the camera to its horizon, used by the horizon culling in
        /// Update.
        /// </summary>
        double cameraDistanceToHorizon;

        /// <summary>
        /// World-space frustum rebuilt from view × projection by SetViewProjection; Intersects
        /// reads its planes.
        /// </summary>
        BoundingFrustumD frustum = new BoundingFrustumD(MatrixD.Identity);
        MatrixD world;
        MatrixD projection;
        MatrixD viewProjection;
        MatrixD cameraSpaceViewProjection;
        /// <summary>
        /// Keys whose fetch is in flight, between a Fetch call and the matching Upload; they stop
        /// the same tile from being requested twice while its request is pending.
        /// </summary>
        HashSet<TileKey> geometryWorkingSet = new HashSet<TileKey>();
        HashSet<TileKey> imageryWorkingSet = new HashSet<TileKey>();

        private BlockingCollection<GeometryData> geometryFetchQueue; // Holds all queued tiles that are yet to be fetched (blocking when queue is full).
        private Queue<GeometryData> geometryFreeQueue; // Holds all free (fetched and uploaded) tiles to be reused.
        private ConcurrentQueue<GeometryData> geometryUploadQueue; // Holds all queued tiles that are yet to be uploaded.
        /// <summary>
        /// Counts calls to FetchGeometry for uncached tiles during one Update, duplicates included;
        /// zero means every tile the walk asked for had geometry, which feeds IsReady.
        /// </summary>
        int missingGeometryTileCount;

        /// <summary>
        /// Breadth-first work queue for Update; tileContainmentQueue is filled in lockstep, so each
        /// dequeued key pairs with its parent's frustum result.
        /// </summary>
        private Queue<TileKey> tileUpdateQueue = new Queue<TileKey>(256);
        private Queue<ContainmentType> tileContainmentQueue = new Queue<ContainmentType>(256);
        /// <summary>
        /// Tiles chosen by the last Update walk; Draw and the callbacks read it.
        /// </summary>
        private List<TileKey> drawableTiles = new List<TileKey>(256);
        private bool updateDrawableTiles = true;

        /// <summary>
        /// Slot count of both tile caches, so at most this many elevation tiles and this many
        /// imagery textures are resident.
        /// </summary>
        private const int TileCacheSize = 384;
        private const int ImageryTextureSize = 256;
        /// <summary>
        /// DXT1 stores each 4×4 texel block in 8 bytes, half a byte per texel, which sets the size
        /// of ImageryData.Data.
        /// </summary>
        private const SurfaceFormat ImageryTextureFormat = SurfaceFormat.Dxt1;

        /// <summary>
        /// Reusable transfer object for one elevation fetch: a free-queue entry gets a key, a
        /// background task fills Data, Metadata and Valid, and UploadGeometry returns it to the
        /// free queue.
        /// </summary>
        class GeometryData
        {
            public TileKey TileKey;
            /// <summary>
            /// Holds the sampler's full TileSize × TileSize vertices, border included.
            /// </summary>
            public TerrainVertex[] Data;
            public TerrainTileMetadata Metadata;
            /// <summary>
            /// False when the sampler returned false or threw; such results are dropped without
            /// taking a cache slot.
            /// </summary>
            public bool Valid;
        }

        /// <summary>
        /// Resident elevation tile: a vertex buffer already filled, plus the bounds and frames that
        /// Update needs for culling and Draw needs for placement.
        /// </summary>
        struct ElevationTile
        {
            public DynamicVertexBuffer VertexBuffer;
            public BoundingBoxD BoundingBox;
            /// <summary>
            /// Local frame of the tile; BoundingBox is in this local space, which is why Update
            /// moves the camera into it and Intersects moves frustum planes into it.
            /// </summary>
            public MatrixD LocalToWorld;
            public MatrixD WorldToLocal;
            /// <summary>
            /// Start at float.MaxValue and float.MinValue, so an unfilled slot holds an empty range
            /// until its first upload.
            /// </summary>
            public float MinHeight;
            public float MaxHeight;
        }

        private BlockingCollection<ImageryData> imageryFetchQueue; // Holds all queued tiles that are yet to be fetched (blocking when queue is full).
        private Queue<ImageryData> imageryFreeQueue; // Holds all free (fetched and uploaded) tiles to be reused.
        private ConcurrentQueue<ImageryData> imageryUploadQueue; // Holds all queued tiles that are yet to be uploaded.

        /// <summary>
        /// Reusable transfer object for one imagery fetch, cycled between imageryFreeQueue, a
        /// background task and imageryUploadQueue.
        /// </summary>
        class ImageryData
        {
            public TileKey TileKey;
            /// <summary>
            /// DXT1 blocks for one tile, packed as uints.
            /// </summary>
            public uint[] Data;
            public bool Valid;
        }

        struct ImageryTile
        {
            public Texture2D Texture;
            /// <summary>
            /// Copy of the fetch result; a false slot keeps its key in the pool, but Draw treats it
            /// as absent and borrows an ancestor's texture.
            /// </summary>
            public bool Valid;
        }

        // @formatter:on

        public Terrain(GraphicsDevice graphicsDevice, TileSampler<TerrainVertex, TerrainVertex, TerrainTileMetadata> elevationSampler, TileSampler<UInt32, UInt32> imagerySampler, int rootTileCount)
        {
            this.graphicsDevice = graphicsDevice;
            tileCallbacks = new List<ITileCallback>();
            this.rootTileCount = rootTileCount;
            rootTiles = new TileKey[rootTileCount];
            for (int i = 0; i < rootTileCount; i++)
            {
                // Face i, level 0, X 0, Y 0, in the same argument order Update uses when it builds
                // child keys.
                rootTiles[i] = new TileKey(i, 0, 0, 0);
            }

            // Setting MaxLevel also rebuilds tileSizes, so 14 gives 15 entries from 1 down to
            // 1/16384.
            MaxLevel = 14;
            SplitDistanceFactor = 0.6;

            this.elevationSampler = elevationSampler;
            this.imagerySampler = imagerySampler;

            imageryUploadQueue = new ConcurrentQueue<ImageryData>();
            // Bounded capacity is MaxDegreeOfParallelism, and the loop below creates exactly that
            // many buffers, so at most that many imagery fetches taken from the free queue can be
            // outstanding at once.
            imageryFetchQueue = new BlockingCollection<ImageryData>(imagerySampler.MaxDegreeOfParallelism);
            imageryFreeQueue = new Queue<ImageryData>(imagerySampler.MaxDegreeOfParallelism);
            for (int i = 0; i < imageryFetchQueue.BoundedCapacity; i++)
            {
                ImageryData imageryData = new ImageryData();
                // A DXT1 tile takes TileSize² / 2 bytes, which is TileSize² / 8 four-byte uints; a
                // 256 tile needs 8192.
                imageryData.Data = new uint[this.imagerySampler.TileSize * this.imagerySampler.TileSize / 8];
                imageryFreeQueue.Enqueue(imageryData);
            }

            geometryUploadQueue = new ConcurrentQueue<GeometryData>();
            geometryFetchQueue = new BlockingCollection<GeometryData>(elevationSampler.MaxDegreeOfParallelism);
            geometryFreeQueue = new Queue<GeometryData>(elevationSampler.MaxDegreeOfParallelism);
            for (int i = 0; i < geometryFetchQueue.BoundedCapacity; i++)
            {
                GeometryData geometryData = new GeometryData();
                // Elevation results are uncompressed, one vertex per sample including the border.
                geometryData.Data = new TerrainVertex[this.elevationSampler.TileSize * this.elevationSampler.TileSize];
                geometryFreeQueue.Enqueue(geometryData);
            }

            tileBorderSize = 2;
            // For example, a sampler TileSize of 37 leaves 33 vertices per edge after dropping two
            // border vertices on each side, giving 32 cells per edge and a cell size of 1/32.
            tileEdgeVertexCount = this.elevationSampler.TileSize - 2 * tileBorderSize;
            tileEdgeCellCount = tileEdgeVertexCount - 1;
            tileEdgeCellSize = 1.0f / tileEdgeCellCount;

            // Six indices per grid cell plus, for each of the four edges, six indices per edge
            // cell; with 32 cells per edge that is 6144 + 768 = 6912. All vertex indices must fit
            // in 16 bits, so the grid plus skirts must stay under 65,536 vertices.
            tileIndices = new UInt16[tileEdgeCellCount * tileEdgeCellCount * 6 + tileEdgeCellCount * 24];
            int indexCount = 0;

            // Create common index buffer for all tiles with the default number of triangles.
            {
                // Generate grid quad indices.
                int vertexIndex = 0;
                // Each cell becomes two triangles built from its lower-left vertex, the vertex one
                // row further on, and their right-hand neighbours.
                for (int j = 0; j < tileEdgeCellCount; j++)
                {
                    for (int i = 0; i < tileEdgeCellCount; i++)
                    {
                        tileIndices[indexCount++] = (UInt16)(vertexIndex);
                        tileIndices[indexCount++] = (UInt16)(vertexIndex + tileEdgeVertexCount);
                        tileIndices[indexCount++] = (UInt16)(vertexIndex + 1);
                        tileIndices[indexCount++] = (UInt16)(vertexIndex + 1);
                        tileIndices[indexCount++] = (UInt16)(vertexIndex + tileEdgeVertexCount);
                        tileIndices[indexCount++] = (UInt16)(vertexIndex + tileEdgeVertexCount + 1);
                        vertexIndex++;
                    }

                    // Skips the last vertex of the row, which starts no cell, so vertexIndex lands
                    // on the next row's first vertex.
                    vertexIndex++;
                }
            }

            // Create padding vertex indices.
            {
                int skirtIndex;
                // Skirt vertices follow the grid: the bottom row first, then top, left and right,
                // each tileEdgeVertexCount long.
                skirtIndex = tileEdgeVertexCount * tileEdgeVertexCount;

                // Bottom edge
                for (int i = 0; i < tileEdgeCellCount; i++)
                {
                    tileIndices[indexCount++] = (UInt16)(i);
                    tileIndices[indexCount++] = (UInt16)(i + 1);
                    tileIndices[indexCount++] = (UInt16)(skirtIndex);
                    tileIndices[indexCount++] = (UInt16)(i + 1);
                    tileIndices[indexCount++] = (UInt16)(skirtIndex + 1);
                    tileIndices[indexCount++] = (UInt16)(skirtIndex);
                    skirtIndex++;
                }

                // Edges have one more vertex than cells, so this step moves past the edge's last
                // skirt vertex to the first of the next skirt row; the same happens before the
                // left and right edges.
                skirtIndex++;

                // Top edge
                for (int i = 0; i < tileEdgeCellCount; i++)
                {
                    tileIndices[indexCount++] = (UInt16)(skirtIndex);
                    tileIndices[indexCount++] = (UInt16)(skirtIndex + 1);
                    // tileEdgeCellCount × (tileEdgeCellCount + 1) equals (tileEdgeVertexCount − 1)
                    // × tileEdgeVertexCount, the first vertex of the top grid row.
                    tileIndices[indexCount++] = (UInt16)(i + tileEdgeCellCount * (tileEdgeCellCount + 1));
                    tileIndices[indexCount++] = (UInt16)(skirtIndex + 1);
                    tileIndices[indexCount++] = (UInt16)(i + 1 + tileEdgeCellCount * (tileEdgeCellCount + 1));
                    tileIndices[indexCount++] = (UInt16)(i + tileEdgeCellCount * (tileEdgeCellCount + 1));
                    skirtIndex++;
                }

                skirtIndex++;

                // Left edge
                for (int i = 0; i < tileEdgeCellCount; i++)
                {
                    tileIndices[indexCount++] = (UInt16)(skirtIndex + 1);
                    // Left-column grid vertices sit at multiples of tileEdgeVertexCount, written
                    // here as tileEdgeCellCount + 1.
                    tileIndices[indexCount++] = (UInt16)((i + 1) * (tileEdgeCellCount + 1));
                    tileIndices[indexCount++] = (UInt16)(skirtIndex);
                    tileIndices[indexCount++] = (UInt16)((i + 1) * (tileEdgeCellCount + 1));
                    tileIndices[indexCount++] = (UInt16)(i * (tileEdgeCellCount + 1));
                    tileIndices[indexCount++] = (UInt16)(skirtIndex);
                    skirtIndex++;
                }

                skirtIndex++;

                // Right edge
                for (int i = 0; i < tileEdgeCellCount; i++)
                {
                    // Right-column vertices are the last in each row, tileEdgeCellCount past the
                    // row start.
                    tileIndices[indexCount++] = (UInt16)(tileEdgeCellCount + (i + 1) * (tileEdgeCellCount + 1));
                    tileIndices[indexCount++] = (UInt16)(skirtIndex + 1);
                    tileIndices[indexCount++] = (UInt16)(tileEdgeCellCount + i * (tileEdgeCellCount + 1));
                    tileIndices[indexCount++] = (UInt16)(skirtIndex + 1);
                    tileIndices[indexCount++] = (UInt16)(skirtIndex);
                    tileIndices[indexCount++] = (UInt16)(tileEdgeCellCount + i * (tileEdgeCellCount + 1));
                    skirtIndex++;
                }
            }

            // One index buffer serves every tile, which works because every tile's vertex buffer
            // uses the same grid-then-skirt layout.
            tileIndexBuffer = new IndexBuffer(this.graphicsDevice, IndexElementSize.SixteenBits, indexCount, BufferUsage.None);
            tileIndexBuffer.SetData(tileIndices, 0, indexCount);

            int tileVertexCount = tileEdgeVertexCount * tileEdgeVertexCount;

            // tileEdgeVertexCount² grid vertices plus four skirt rows; 33 per edge gives 1089 +
            // 132 = 1221.
            tileVerticesOriginal = new TerrainVertex[tileVertexCount + tileEdgeVertexCount * 4];
            tileVertices = new TerrainVertex[tileVertexCount + tileEdgeVertexCount * 4];
            compressedTileVertices = new CompressedTerrainVertex[tileVertexCount + tileEdgeVertexCount * 4];

            // Populate with initial grid values.
            {
                int vertexIndex = 0;
                for (int j = 0; j < tileEdgeVertexCount; j++)
                {
                    // Texture coordinates run 0 to 1 across the grid; j = 32 on a 33-vertex edge
                    // gives v = 1.
                    double v = j * (1.0 / (tileEdgeVertexCount - 1));

                    for (int i = 0; i < tileEdgeVertexCount; i++)
                    {
                        double u = i * (1.0 / (tileEdgeVertexCount - 1));
                        tileVerticesOriginal[vertexIndex] = new TerrainVertex(Vector3.Zero, Vector3.Zero, new Vector2((float)u, (float)v));
                        tileVertices[vertexIndex] = new TerrainVertex(Vector3.Zero, Vector3.Zero, new Vector2((float)u, (float)v));
                        vertexIndex++;
                    }
                }
            }

            // Create vertices for the padding triangles.
            {
                int vertexIndex = 0;
                int skirtIndex = 0;
                // Skirt rows start right after the grid, at tileVertexCount.
                int offset = tileVertexCount;

                for (int i = 0; i < tileEdgeVertexCount; i++)
                {
                    // Set bottom edge vertex
                    {
                        vertexIndex = i;
                        skirtIndex = offset + i;
                        // Positions are still zero here, so these copies only seed the skirt
                        // entries; UploadGeometry overwrites them with lowered edge vertices.
                        tileVertices[skirtIndex] = tileVertices[vertexIndex];
                    }

                    // Set top edge vertex
                    {
                        vertexIndex = (tileEdgeVertexCount * (tileEdgeVertexCount - 1) + i);
                        skirtIndex = offset + tileEdgeVertexCount + i;
                        tileVertices[skirtIndex] = tileVertices[vertexIndex];
                    }

                    // Set left edge vertex
                    {
                        vertexIndex = i * tileEdgeVertexCount;
                        skirtIndex = offset + tileEdgeVertexCount * 2 + i;
                        tileVertices[skirtIndex] = tileVertices[vertexIndex];
                    }

                    // Set right edge vertex
                    {
                        vertexIndex = i * tileEdgeVertexCount + (tileEdgeVertexCount - 1);
                        skirtIndex = offset + tileEdgeVertexCount * 3 + i;
                        tileVertices[skirtIndex] = tileVertices[vertexIndex];
                    }
                }
            }

            // All textures are created up front, so the pool only overwrites them with SetData and
            // never allocates during frames.
            imageryTileCache = new ImageryTile[TileCacheSize];
            for (var i = 0; i < imageryTileCache.Length; i++)
            {
                imageryTileCache[i] = new ImageryTile
                {
                    Texture = new Texture2D(this.graphicsDevice, ImageryTextureSize, ImageryTextureSize, false, ImageryTextureFormat),
                    Valid = false
                };
            }
            imageryTileIndexPool = new LruIndexPool<TileKey>(imageryTileCache.Length);

            elevationTileCache = new ElevationTile[TileCacheSize];
            for (var i = 0; i < elevationTileCache.Length; i++)
            {
                elevationTileCache[i] = new ElevationTile
                {
                    VertexBuffer = new DynamicVertexBuffer(this.graphicsDevice, TerrainVertex.VertexDeclaration, tileVertices.Length, BufferUsage.WriteOnly),
                    MinHeight = float.MaxValue,
                    MaxHeight = float.MinValue
                };
            }
            elevationTileIndexPool = new LruIndexPool<TileKey>(elevationTileCache.Length);
        }

        public double SplitDistanceFactor
        {
            get; set;
        }

        public int MaxLevel
        {
            get => maxLevel;
            set
            {
                maxLevel = value;
                // Entry i is 1 / 2^i, so level 3 gives 0.125. MaxLevel should stay at 30 or below:
                // C# masks int shift counts to five bits, so 1 << 32 would be 1 again, and Update
                // uses the same shift.
                tileSizes = new double[maxLevel + 1];
                for (int i = 0; i < tileSizes.Length; i++)
                    tileSizes[i] = 1.0 / (1 << i);
            }
        }

        public void AddTileCallback(ITileCallback tileCallback)
        {
            tileCallbacks.Add(tileCallback);
        }

        public void RemoveTileCallBack(ITileCallback tileCallback)
        {
            tileCallbacks.Remove(tileCallback);
        }

        /// <summary>
        /// Moves a plane through a matrix by treating (normal, D) as a column vector and
        /// multiplying it by the matrix. Given a local-to-world matrix M, a local point p lies on
        /// the result exactly when p transformed by M lies on the original plane, so the result is
        /// the world plane expressed in local space.
        /// </summary>
        private static void TransformPlane(PlaneD plane, ref MatrixD inverseTransform, out PlaneD transformedPlane)
        {
            double x = plane.Normal.X;
            double y = plane.Normal.Y;
            double z = plane.Normal.Z;
            double d = plane.D;
            transformedPlane.Normal.X = x * inverseTransform.M11 + y * inverseTransform.M12 + z * inverseTransform.M13 + d * inverseTransform.M14;
            transformedPlane.Normal.Y = x * inverseTransform.M21 + y * inverseTransform.M22 + z * inverseTransform.M23 + d * inverseTransform.M24;
            transformedPlane.Normal.Z = x * inverseTransform.M31 + y * inverseTransform.M32 + z * inverseTransform.M33 + d * inverseTransform.M34;
            transformedPlane.D = x * inverseTransform.M41 + y * inverseTransform.M42 + z * inverseTransform.M43 + d * inverseTransform.M44;
        }

        /// <summary>
        /// Classifies a box in a tile's local space against the frustum's near, left, right, bottom
        /// and top planes, moving each plane into local space instead of moving the box out, so the
        /// box stays axis-aligned. The code treats the front side of a plane as outside: fully in
        /// front of any plane is Disjoint, fully behind all five is Contains, and anything else is
        /// Intersects. The far plane is not tested.
        /// </summary>
        ContainmentType Intersects(ref BoundingFrustumD frustum, ref BoundingBoxD localBoundingBox, ref MatrixD localToWorld)
        {
            PlaneD plane;

            // Near plane.
            TransformPlane(this.frustum.Near, ref localToWorld, out plane);
            var nearResult = localBoundingBox.Intersects(plane);
            if (nearResult == PlaneIntersectionType.Front)
            {
                return ContainmentType.Disjoint;
            }

            // Left plane.
            TransformPlane(this.frustum.Left, ref localToWorld, out plane);
            var leftResult = localBoundingBox.Intersects(plane);
            if (leftResult == PlaneIntersectionType.Front)
            {
                return ContainmentType.Disjoint;
            }

            // Right plane.
            TransformPlane(this.frustum.Right, ref localToWorld, out plane);
            var rightResult = localBoundingBox.Intersects(plane);
            if (rightResult == PlaneIntersectionType.Front)
            {
                return ContainmentType.Disjoint;
            }

            // Bottom plane.
            TransformPlane(this.frustum.Bottom, ref localToWorld, out plane);
            var bottomResult = localBoundingBox.Intersects(plane);
            if (bottomResult == PlaneIntersectionType.Front)
            {
                return ContainmentType.Disjoint;
            }

            // Top plane.
            TransformPlane(this.frustum.Top, ref localToWorld, out plane);
            var topResult = localBoundingBox.Intersects(plane);
            if (topResult == PlaneIntersectionType.Front)
            {
                return ContainmentType.Disjoint;
            }

            if (nearResult == PlaneIntersectionType.Back
                && leftResult == PlaneIntersectionType.Back
                && rightResult == PlaneIntersectionType.Back
                && bottomResult == PlaneIntersectionType.Back
                && topResult == PlaneIntersectionType.Back)
            {
                return ContainmentType.Contains;
            }

            return ContainmentType.Intersects;
        }

        /// <summary>
        /// Stores the world-space eye and derives the two altitude-based values that horizon
        /// culling in Update needs; call it before Update each frame.
        /// </summary>
        public void SetCameraPosition(Vector3D cameraPosition)
        {
            this.cameraPosition = cameraPosition;

            // Calculate the altitude.
            Vector3D cpp = Vector3D.Zero;
            Geodesy.WorldToNormal(Ellipsoid.Default, ref cameraPosition, out cpp, out cameraAltitude);

            // Calculate the distance to the horizon line.
            double cameraAltitudeBounded = Math.Max(cameraAltitude, 0);
            // Distance to the horizon of a sphere, √((R + h)² − R²) = √(2Rh + h²). With R =
            // 6,371,000 and h = 1000 this is about 112.9 km; at or below the surface it is 0.
            cameraDistanceToHorizon = Math.Sqrt(2 * Ellipsoid.Default.MeanRadius * cameraAltitudeBounded + cameraAltitudeBounded * cameraAltitudeBounded);
        }

        /// <summary>
        /// Builds the world-space frustum from view × projection; projection is kept because Update
        /// derives the vertical field of view from it.
        /// </summary>
        public void SetViewProjection(ref MatrixD view, ref MatrixD projection, ref MatrixD cameraSpaceViewProjection)
        {
            this.projection = projection;
            MatrixD.Multiply(ref view, ref projection, out viewProjection);
            frustum.Matrix = viewProjection;
            this.cameraSpaceViewProjection = cameraSpaceViewProjection;
        }

        private void StartGeometryFetchWorker()
        {
            Task.Factory.StartNew(() =>
            {
                Profiler.SetCurrentThreadName("Terrain geometry fetch worker");
                foreach (GeometryData geometryData in geometryFetchQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        geometryData.Valid = elevationSampler.Fetch(geometryData.TileKey, geometryData.Data, out geometryData.Metadata);
                    }
                    catch (Exception)
                    {
                        // Detailed exception logging is already taken care of in ElevationSampler.
                        geometryData.Valid = false;
                    }
                    finally
                    {
                        geometryUploadQueue.Enqueue(geometryData);
                    }
                }
            },
            TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Returns true only when the tile already has a geometry slot. Otherwise it counts the
        /// miss and, unless the tile is already in flight or no free buffer is left, hands a pooled
        /// buffer to a background task whose result UploadGeometry later consumes. With no free
        /// buffer nothing is queued, and the next Update asks again.
        /// </summary>
        private bool FetchGeometry(TileKey tileKey)
        {
            bool geometryCached = true;
            if (elevationTileIndexPool.IndexOf(tileKey) == -1)
            {
                missingGeometryTileCount++;
                if (!geometryWorkingSet.Contains(tileKey))
                {
                    GeometryData geometryData = null;
                    if (geometryFreeQueue.Count > 0)
                    {
                        geometryData = geometryFreeQueue.Dequeue();
                        geometryData.TileKey = tileKey;
                        // Marked in flight before the task starts, so a later call in the same
                        // walk does not request it again.
                        geometryWorkingSet.Add(tileKey);
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                geometryData.Valid = elevationSampler.Fetch(geometryData.TileKey, geometryData.Data, out geometryData.Metadata);
                            }
                            catch (Exception)
                            {
                                // Detailed exception logging is already taken care of in ElevationSampler.
                                geometryData.Valid = false;
                            }
                            finally
                            {
                                // Enqueued even on failure, so the buffer always returns to the
                                // free queue through UploadGeometry.
                                geometryUploadQueue.Enqueue(geometryData);
                            }
                        });
                    }
                }

                geometryCached = false;
            }

            return geometryCached;
        }

        /// <summary>
        /// Consumes at most one finished elevation fetch per call: it strips the sampler border,
        /// rebuilds texture coordinates and skirts in the shared tileVertices array, and copies
        /// that array into the tile's pooled vertex buffer. Invalid results take no slot, so the
        /// tile stays missing and FetchGeometry requests it again.
        /// </summary>
        private void UploadGeometry()
        {
            GeometryData geometryData = null;
            if (geometryUploadQueue.TryDequeue(out geometryData))
            {
                if (geometryData.Valid)
                {
                    // Load geometry into tile geometry
                    int tileEdgeVertexCount = this.tileEdgeVertexCount;
                    int tileVertexCount = tileEdgeVertexCount * tileEdgeVertexCount;

                    float minHeight = geometryData.Metadata.MinElevation;
                    float maxHeight = geometryData.Metadata.MaxElevation;

                    // Up direction of the tile in local space.
                    Vector3D up = geometryData.Metadata.LocalToWorld.Up;
                    // Up of the tile frame expressed in local space, the direction along which
                    // skirts are pushed down.
                    Vector3D.TransformNormal(ref up, ref geometryData.Metadata.WorldToLocal, out up);
                    Vector3 localUp = up.ToVector3();

                    {
                        int i;

                        // Remove the padding vertices from the supplied tile and adjust the vertex positions.
                        for (i = 0; i < tileEdgeVertexCount; i++)
                        {
                            // Row i of the usable grid starts tileBorderSize rows and columns into
                            // the sampler tile; with TileSize 37, row 0 starts at 37 × 2 + 2 = 76.
                            int tileSourceIndex = elevationSampler.TileSize * (i + tileBorderSize) + tileBorderSize;
                            Array.Copy(geometryData.Data, tileSourceIndex, tileVertices, i * tileEdgeVertexCount, tileEdgeVertexCount);
                        }

                        // The copy above brought in the sampler's texture coordinates, so the
                        // 0-to-1 grid coordinates are restored for every vertex.
                        for (i = 0; i < tileVertices.Length; i++)
                        {
                            tileVertices[i].TextureCoordinate = tileVerticesOriginal[i].TextureCoordinate;
                        }

                        // Create padding vertices around the edges of the tile.
                        {
                            int vertexIndex, skirtIndex;
                            // Skirt depth is a quarter of the tile's height range and at least
                            // 0.2: a range of 100 to 140 gives 10, and a flat tile gives 0.2.
                            float skirtHeight = Math.Max(0.8f, maxHeight - minHeight) * 0.25f;
                            for (i = 0; i < tileEdgeVertexCount; i++)
                            {
                                // Set bottom edge vertex
                                {
                                    vertexIndex = i;
                                    skirtIndex = tileVertexCount + i;
                                    // Each skirt vertex sits below its edge vertex with the same
                                    // normal and texture coordinate, so the strip hanging from the
                                    // edge is shaded like the edge itself.
                                    tileVertices[skirtIndex].Position = tileVertices[vertexIndex].Position - localUp * skirtHeight;
                                    tileVertices[skirtIndex].Normal = tileVertices[vertexIndex].Normal;
                                    tileVertices[skirtIndex].TextureCoordinate = tileVertices[vertexIndex].TextureCoordinate;
                                }

                                // Set top edge vertex
                                {
                                    vertexIndex = tileEdgeVertexCount * (tileEdgeVertexCount - 1) + i;
                                    skirtIndex = tileVertexCount + tileEdgeVertexCount + i;
                                    tileVertices[skirtIndex].Position = tileVertices[vertexIndex].Position - localUp * skirtHeight;
                                    tileVertices[skirtIndex].Normal = tileVertices[vertexIndex].Normal;
                                    tileVertices[skirtIndex].TextureCoordinate = tileVertices[vertexIndex].TextureCoordinate;
                                }

                                // Set left edge vertex
                                {
                                    vertexIndex = i * tileEdgeVertexCount;
                                    skirtIndex = tileVertexCount + tileEdgeVertexCount * 2 + i;
                                    tileVertices[skirtIndex].Position = tileVertices[vertexIndex].Position - localUp * skirtHeight;
                                    tileVertices[skirtIndex].Normal = tileVertices[vertexIndex].Normal;
                                    tileVertices[skirtIndex].TextureCoordinate = tileVertices[vertexIndex].TextureCoordinate;
                                }

                                // Set right edge vertex
                                {
                                    vertexIndex = i * tileEdgeVertexCount + (tileEdgeVertexCount - 1);
                                    skirtIndex = tileVertexCount + tileEdgeVertexCount * 3 + i;
                                    tileVertices[skirtIndex].Position = tileVertices[vertexIndex].Position - localUp * skirtHeight;
                                    tileVertices[skirtIndex].Normal = tileVertices[vertexIndex].Normal;
                                    tileVertices[skirtIndex].TextureCoordinate = tileVertices[vertexIndex].TextureCoordinate;
                                }
                            }
                        }
                    }

                    // Gets a slot for the key from elevationTileIndexPool; the slot's previous
                    // contents are overwritten below.
                    int index = elevationTileIndexPool.Get(geometryData.TileKey);
                    ref ElevationTile elevationTile = ref elevationTileCache[index];
                    elevationTile.BoundingBox = geometryData.Metadata.BoundingBox;
                    elevationTile.LocalToWorld = geometryData.Metadata.LocalToWorld;
                    elevationTile.WorldToLocal = geometryData.Metadata.WorldToLocal;
                    elevationTile.MinHeight = minHeight;
                    elevationTile.MaxHeight = maxHeight;
                    // Discard lets the driver hand back fresh storage instead of waiting for draws
                    // that still read the old contents.
                    elevationTile.VertexBuffer.SetData(tileVertices, 0, tileVertices.Length, SetDataOptions.Discard);
                }

                // Runs for valid and invalid results alike, freeing the buffer and allowing a
                // retry.
                geometryWorkingSet.Remove(geometryData.TileKey);
                geometryFreeQueue.Enqueue(geometryData);
            }
        }

        private void StartImageryFetchWorker()
        {
            Task.Factory.StartNew(() =>
            {
                Profiler.SetCurrentThreadName("Terrain imagery fetch worker");
                foreach (ImageryData imageryData in imageryFetchQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        imageryData.Valid = imagerySampler.Fetch(imageryData.TileKey, imageryData.Data);
                    }
                    catch (Exception)
                    {
                        // Detailed exception logging is already taken care of in TextureSampler
                        imageryData.Valid = false;
                    }
                    finally
                    {
                        imageryUploadQueue.Enqueue(imageryData);
                    }
                }
            },
            TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Same request pattern as FetchGeometry, for textures. Levels above the sampler's
        /// MaximumLevel report true without a request, and Draw uses an ancestor's texture for
        /// them. Imagery misses do not count toward IsReady.
        /// </summary>
        private bool FetchImagery(TileKey tileKey)
        {
            ImageryData imageryData;
            bool imageCached = true;
            if (tileKey.Level <= imagerySampler.MaximumLevel && imageryTileIndexPool.IndexOf(tileKey) == -1)
            {
                if (!imageryWorkingSet.Contains(tileKey))
                {
                    imageryData = null;
                    if (imageryFreeQueue.Count > 0)
                    {
                        imageryData = imageryFreeQueue.Dequeue();
                        imageryData.TileKey = tileKey;
                        // Cleared because the buffer may still carry the previous tile's result.
                        imageryData.Valid = false;
                        imageryWorkingSet.Add(tileKey);
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                imageryData.Valid = imagerySampler.Fetch(imageryData.TileKey, imageryData.Data);
                            }
                            catch (Exception)
                            {
                                // Detailed exception logging is already taken care of in TextureSampler
                                imageryData.Valid = false;
                            }
                            finally
                            {
                                imageryUploadQueue.Enqueue(imageryData);
                            }
                        });
                    }
                }

                imageCached = false;
            }

            return imageCached;
        }

        /// <summary>
        /// Consumes at most one finished imagery fetch per call. Unlike geometry, a failed fetch
        /// still takes a slot marked invalid, so FetchImagery treats the key as present and does
        /// not request it again while the pool keeps it; Draw falls back to an ancestor for that
        /// tile.
        /// </summary>
        private void UploadImagery()
        {
            ImageryData imageryData = null;
            if (imageryUploadQueue.TryDequeue(out imageryData))
            {
                int index = imageryTileIndexPool.Get(imageryData.TileKey);
                ref ImageryTile imageryTile = ref imageryTileCache[index];
                imageryTile.Valid = imageryData.Valid;
                if (imageryTile.Valid)
                {
                    imageryTile.Texture.SetData(imageryData.Data);
                }

                imageryFreeQueue.Enqueue(imageryData);
                imageryWorkingSet.Remove(imageryData.TileKey);
            }
        }

        #region PreDrawData

        /// <summary>
        /// Rebuilds drawableTiles by walking the quadtree breadth-first from the roots. A tile is
        /// kept if its box is within horizon range and not outside the frustum. It is split when
        /// its projected cell size exceeds 28 pixels and it is below MaxLevel, but only once all
        /// four children have geometry; otherwise the tile itself is drawn. Tiles without resident
        /// geometry are neither drawn nor split. Afterwards the callbacks get the list and IsReady
        /// is recomputed.
        /// </summary>
        public void Update()
        {
            missingGeometryTileCount = 0;

            if (updateDrawableTiles)
            {
                drawableTiles.Clear();

                bool rootsCached = true;
                for (int i = 0; i < rootTileCount; i++)
                {
                    // FetchImagery is only reached when the geometry is cached, because && stops
                    // at the first false.
                    rootsCached &= FetchGeometry(rootTiles[i]) && FetchImagery(rootTiles[i]);
                    tileUpdateQueue.Enqueue(rootTiles[i]);
                    tileContainmentQueue.Enqueue(ContainmentType.Intersects);
                }

                // If any root lacks geometry or imagery, the walk is dropped and nothing is drawn
                // this frame.
                if (!rootsCached)
                {
                    tileUpdateQueue.Clear();
                    tileContainmentQueue.Clear();
                }

                // Calculate triangle size threshold.
                double fovY = 2 * Math.Atan(1.0 / projection.M22);
                var viewport = graphicsDevice.Viewport;
                // Pixels per world unit at distance 1: a 1080-pixel viewport with a 60° fovY gives
                // 1080 / (2 × tan 30°) ≈ 935.
                double viewConstant = viewport.Height / (2 * Math.Tan(fovY * 0.5));
                // 2π times the radius, divided by four faces and TileSize samples, estimates the
                // width of one level-0 cell; with R = 6,371,000 and TileSize 37 that is about 270
                // km.
                double cellScreenSizeHighThreshold = 6.283185307179586 * Ellipsoid.Default.MeanRadius / (elevationSampler.TileSize * 4);

                int tilesProcessedCount = 0;
                while (tileUpdateQueue.Count > 0 && tilesProcessedCount < elevationTileCache.Length)
                {
                    TileKey tileKey = tileUpdateQueue.Dequeue();
                    ContainmentType parentContainment = tileContainmentQueue.Dequeue();

                    // @formatter:off
                    BoundingBoxD boundingBox = default(BoundingBoxD);
                    MatrixD localToWorld = default(MatrixD);
                    MatrixD worldToLocal = default(MatrixD);
                    // @formatter:on
                    if (elevationTileIndexPool.Touch(tileKey, out int geometryTileIndex))
                    {
                        // @formatter:off
                        ElevationTile elevationTile=elevationTileCache[geometryTileIndex];
                        boundingBox = elevationTile.BoundingBox;
                        localToWorld = elevationTile.LocalToWorld;
                        worldToLocal = elevationTile.WorldToLocal;
                        // @formatter:on

                        imageryTileIndexPool.Touch(tileKey, out int textureTileIndex);

                        // Distance from the eye to the nearest point of the local box, 0 when the
                        // eye is inside it.
                        Vector3D localEye = Vector3D.Transform(cameraPosition, worldToLocal);
                        Vector3D closestPointLocal = Vector3D.Clamp(localEye, boundingBox.Min, boundingBox.Max);
                        Vector3D distance = localEye - closestPointLocal;
                        double distanceToTileBoundingBox = Math.Max(distance.Length(), 0);

                        // Tiles are treated as reaching 1km altitude for horizon culling. Prevents underwater tiles from culling when the camera is close to the ocean surface.
                        int tileAltitudeBounded = 1000;
                        // About 112.9 km with R = 6,371,000; a tile is kept while its box is
                        // nearer than the camera's horizon distance plus this.
                        double tileDistanceToHorizon = Math.Sqrt(2 * Ellipsoid.Default.MeanRadius * tileAltitudeBounded + tileAltitudeBounded * tileAltitudeBounded);

                        // Horizon culling.
                        if (distanceToTileBoundingBox < cameraDistanceToHorizon + tileDistanceToHorizon)
                        {
                            // Frustum culling
                            if (parentContainment == ContainmentType.Intersects)
                            {
                                // Only tested while the parent straddles; once a parent is fully
                                // inside, its children inherit Contains and skip the plane tests.
                                parentContainment = Intersects(ref frustum, ref boundingBox, ref localToWorld);
                            }

                            // Quad tree creation and SSE.
                            if (parentContainment != ContainmentType.Disjoint)
                            {
                                // Approximate on-screen size in pixels of one cell of this tile.
                                // The 270 km level-0 cell halves to about 264 m at level 10; at a
                                // distance of 5000 with viewConstant 935 that is 264 / 5000 × 935
                                // ≈ 49 pixels, above 28, so the tile splits. Inside the box the
                                // distance is 0 and the division gives infinity, which splits any
                                // tile below MaxLevel.
                                double cellScreenSize = cellScreenSizeHighThreshold / (1 << tileKey.Level) / distanceToTileBoundingBox * viewConstant;
                                int splitThreshold = 28;
                                if (cellScreenSize > splitThreshold && tileKey.Level < MaxLevel)
                                {
                                    // Split tile
                                    TileKey nwTileKey = new TileKey(tileKey.Face, tileKey.Level + 1, tileKey.X * 2, tileKey.Y * 2);
                                    // Child coordinates double the parent's, so X values 2x and 2x
                                    // + 1 and Y values 2y and 2y + 1 cover the parent.
                                    TileKey neTileKey = new TileKey(tileKey.Face, tileKey.Level + 1, tileKey.X * 2 + 1, tileKey.Y * 2);
                                    TileKey swTileKey = new TileKey(tileKey.Face, tileKey.Level + 1, tileKey.X * 2, tileKey.Y * 2 + 1);
                                    TileKey seTileKey = new TileKey(tileKey.Face, tileKey.Level + 1, tileKey.X * 2 + 1, tileKey.Y * 2 + 1);

                                    bool tilesCached = true;

                                    foreach (ITileCallback callback in tileCallbacks)
                                    {
                                        // The callback is called before the &&, so every callback
                                        // sees every split, even after an earlier one reported not
                                        // ready.
                                        tilesCached = callback.LoadTiles(nwTileKey, neTileKey, swTileKey, seTileKey) && tilesCached;
                                    }

                                    // FetchGeometry comes first in each &&, so all four children
                                    // are requested in the same pass.
                                    tilesCached = FetchGeometry(nwTileKey) && tilesCached;
                                    tilesCached = FetchGeometry(neTileKey) && tilesCached;
                                    tilesCached = FetchGeometry(swTileKey) && tilesCached;
                                    tilesCached = FetchGeometry(seTileKey) && tilesCached;

                                    // Children replace the parent only when all four have
                                    // geometry; their imagery is requested now, but they may be
                                    // drawn with an ancestor's texture until it arrives.
                                    if (tilesCached)
                                    {
                                        FetchImagery(nwTileKey);
                                        FetchImagery(neTileKey);
                                        FetchImagery(swTileKey);
                                        FetchImagery(seTileKey);

                                        tileUpdateQueue.Enqueue(nwTileKey);
                                        tileUpdateQueue.Enqueue(neTileKey);
                                        tileUpdateQueue.Enqueue(swTileKey);
                                        tileUpdateQueue.Enqueue(seTileKey);

                                        // One containment entry per child keeps the two queues
                                        // aligned.
                                        tileContainmentQueue.Enqueue(parentContainment);
                                        tileContainmentQueue.Enqueue(parentContainment);
                                        tileContainmentQueue.Enqueue(parentContainment);
                                        tileContainmentQueue.Enqueue(parentContainment);
                                    }
                                    else
                                    {
                                        // Keeps the coarser tile on screen while its children are
                                        // still loading.
                                        drawableTiles.Add(tileKey);
                                    }
                                }
                                else
                                {
                                    drawableTiles.Add(tileKey);
                                }
                            }
                        }
                    }
                }
            }

            foreach (ITileCallback callback in tileCallbacks)
            {
                callback.AddVisibleTiles(drawableTiles);
            }

            bool isTilesReady = true;
            foreach (ITileCallback callback in tileCallbacks)
            {
                isTilesReady &= callback.IsReady();
            }

            // True only when this Update found no missing geometry and every callback is ready;
            // missing imagery does not block it.
            IsReady = missingGeometryTileCount == 0 && isTilesReady;
        }

        /// <summary>
        /// Turns every drawable tile with resident geometry into a renderer call, walking
        /// drawableTiles backwards and writing each call at the tile's own list position. It then
        /// uploads at most one finished geometry tile and one imagery tile. Tiles with no valid
        /// imagery at their own or any ancestor level are skipped.
        /// </summary>
        public void Draw()
        {
            // Same grid-plus-skirt count as tileVertices.Length.
            int vertexCount = tileEdgeVertexCount * tileEdgeVertexCount + tileEdgeVertexCount * 4;
            // Triangle list, so three indices per primitive.
            int primitives = tileIndexBuffer.IndexCount / 3;
            for (int index = drawableTiles.Count - 1; index >= 0; index--)
            {
                TileKey tileKey = drawableTiles[index];
                // Tiles without a geometry slot are skipped.
                int elevationTileIndex = elevationTileIndexPool.IndexOf(tileKey);
                if (elevationTileIndex != -1)
                {
                    ElevationTile elevationTile = elevationTileCache[elevationTileIndex];

                    TileKey imageryTileKey = tileKey;
                    int imageryTileIndex = imageryTileIndexPool.IndexOf(tileKey);
                    bool imageryValid = imageryTileIndex != -1 && imageryTileCache[imageryTileIndex].Valid;
                    while (imageryTileKey.Level >= 0 && !imageryValid)
                    {
                        // Moves to the parent, one level up with X and Y halved, until a valid
                        // texture is found.
                        imageryTileKey = new TileKey(imageryTileKey.Face, imageryTileKey.Level - 1, imageryTileKey.X / 2, imageryTileKey.Y / 2);
                        imageryTileIndex = imageryTileIndexPool.IndexOf(imageryTileKey);
                        imageryValid = imageryTileIndex != -1 && imageryTileCache[imageryTileIndex].Valid;
                    }

                    if (imageryValid)
                    {
                        Texture2D texture = imageryTileCache[imageryTileIndex].Texture;

                        int border = 4;
                        // Fraction of the ancestor texture this tile covers, 1 / 2^(level
                        // difference). A level-5 tile at X 13 using its level-3 ancestor at X 3
                        // gives 0.25 and u = 13 × 0.25 − 3 = 0.25 before border scaling.
                        double radius = 1.0 / (1 << (tileKey.Level - imageryTileKey.Level));
                        // The usable area excludes a 4-texel border on each side, so positions are
                        // scaled by (size − 8) / size; with 256 texels, 0.25 becomes 0.2421875,
                        // and the offset below adds 4/256 to give 0.2578125.
                        double u = ((tileKey.X * radius - imageryTileKey.X) * ((double)(texture.Width - 2 * border) / texture.Width));
                        double v = ((tileKey.Y * radius - imageryTileKey.Y) * ((double)(texture.Width - 2 * border) / texture.Width));

                        var offset = u + (double)border / texture.Width;
                        var offset2 = v + (double)border / texture.Height;

                        // Normal albedo.
                        _ = InfiniteRunwayCore.Instance.Atmosphere.Configuration;

                        // TextureScale maps the tile's 0-to-1 coordinates onto its share of the
                        // inner area: 0.25 × 248/256 = 0.2421875 in the example above.
                        UberEffectMaterial material = new UberEffectMaterial
                        {
                            Albedo = texture.Handle,
                            AlbedoColor = Vector4.One,
                            TextureOffset = new Vector2((float)offset, (float)offset2),
                            TextureScale = new Vector2((float)(radius * (texture.Width - 2 * border) / texture.Width), (float)(radius * ((double)(texture.Height - 2 * border) / texture.Height))),
                            ReflectanceFactor = Renderer.reflectanceFactor
                        };

                        int materialIndex = Renderer.RegisterMaterial(ref material);

                        UberCallList list = Renderer.Push(Renderer.Type.Terrain, 1);

                        list.calls[index] = new UberCall
                        {
                            IndexBufferHandle = tileIndexBuffer.Handle,
                            VertexBufferHandle = elevationTile.VertexBuffer.Handle,
                            StartIndex = 0,
                            PrimitiveCount = primitives,
                            VertexCount = vertexCount,
                            VertexOffset = 0,
                            MaterialIndex = materialIndex,
                            UberEffectHandle = Renderer.UberEffectHandle,
                            PrimitiveIndex = -1 /*default*/
                        };

                        // store bounding box
                        var boundingBoxCenter = (elevationTile.BoundingBox.Min + elevationTile.BoundingBox.Max) / 2;
                        var boundingBoxSize = elevationTile.BoundingBox.Max - elevationTile.BoundingBox.Min;
                        list.centers[index] = boundingBoxCenter.ToVector3();
                        list.extends[index] = boundingBoxSize.ToVector3();

                        // The translation is made relative to the camera in double precision
                        // before conversion to a float matrix, so planet-scale coordinates do not
                        // lose precision in the float values.
                        world = elevationTile.LocalToWorld;
                        world.Translation -= cameraPosition;
                        list.meshToWorldMatrices[index] = world.ToMatrix();
                        list.positions[index] = elevationTile.LocalToWorld.Translation.ToVector3();
                    }
                }
            }

            // Uploads come after the calls, so a tile uploaded here is first picked up by the next
            // Update.
            UploadGeometry();
            UploadImagery();
        }

        /// <summary>
        /// Set by Update; false while the last walk found missing geometry or a callback was not
        /// ready.
        /// </summary>
        public bool IsReady
        {
            get; private set;
        }

        #endregion PreDrawData
    }
}
