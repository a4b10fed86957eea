/*
 * Streams terrain tiles for rendering and builds BEPU collision meshes for the ground near tracked
 * positions, and answers asynchronous elevation queries at a latitude and longitude. Elevation
 * queries are pooled handles whose index selects a slot in parallel arrays; QueryElevation samples
 * a slot's cached tile, or queues RunElevationQuery on the thread pool to refill it and returns
 * false until it is Ready again. Physics tiles are built off-thread by FetchGroundMesh tasks into
 * bepuTileCache, using recycled buffers from groundPhysicsFreeQueue and tracked in
 * groundPhysicsWorkingSet while in flight. Update walks a quadtree from the six cube-face roots,
 * picks the tiles near the registered positions, removes meshes for tiles that left that set and
 * adds meshes for the new ones to the physics space. Callers set camera and view data, register
 * positions, then call Update before Draw each frame.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BEPUphysics.Collidables;
using BEPUphysics.DataStructures;
using BEPUphysics.MathExtensions;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics.BEPU;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Owns the tile cache, tile source and samplers built in the constructor; Update must run each
    /// frame to refresh the active physics tiles and IsReady that Draw and callers read.
    /// </summary>
    public class Planet
    {
        private TerrainElevationTileSampler elevationSampler;
        private TerrainGeometryTileSampler  geometryTileSampler;
        private TerrainImageryTileSampler   imageryTileSampler;

        /// <summary>
        /// Configured in the constructor for per-vertex colours with texturing and lighting turned
        /// off.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.BasicEffect debugEffect;
        private DebugRenderer                                debugRenderer;
        private GraphicsDevice                               graphicsDevice;

        /// <summary>
        /// Camera position and matrices are copies taken by SetCameraPosition and
        /// SetViewProjection; GetScreenSpaceLocation and the physics debug drawing read them.
        /// </summary>
        private Vector3D cameraPosition;
        private MatrixD  view;
        private MatrixD  projection;

        #region Elevation queries

        /// <summary>
        /// Pool capacity and length of every per-query array; a query's pool index picks its slot
        /// in each array and fits in the 16 index bits of a handle.
        /// </summary>
        private const int MaxElevationQueryCount     = 1024;
        /// <summary>
        /// Per-query elevation tile, allocated as TileSize × TileSize floats in
        /// CreateElevationQuery and set to null in DestroyElevationQuery, which RunElevationQuery
        /// checks before fetching.
        /// </summary>
        private float[][] elevationQueryTileData     = new float[MaxElevationQueryCount][];
        /// <summary>
        /// Interleaved pairs: element 2 * index holds the latitude and 2 * index + 1 the longitude,
        /// both in radians, written by QueryElevation and read by RunElevationQuery.
        /// </summary>
        private double[]  elevationQueryPositions    = new double[MaxElevationQueryCount * 2];
        /// <summary>
        /// Key of the tile whose samples sit in the matching elevationQueryTileData slot;
        /// QueryElevation compares against it to choose between sampling and refetching.
        /// </summary>
        private TileKey[] elevationQueryTileKey      = new TileKey[MaxElevationQueryCount];
        /// <summary>
        /// Lazily creates one 64 × 64 float buffer per thread that reads it.
        /// </summary>
        private ThreadLocal<float[]> scratchTileDataTLS = new ThreadLocal<float[]>(() => { return new float[64 * 64]; });
        /// <summary>
        /// Array elements start at zero, which is Ready, the first enum member, so a fresh slot can
        /// be queried straight away.
        /// </summary>
        private ElevationQueryStatus[] elevationQueryStatus = new ElevationQueryStatus[MaxElevationQueryCount];
        /// <summary>
        /// Assigned once in the constructor so each ThreadPool.QueueUserWorkItem call reuses the
        /// same delegate rather than converting the method group again.
        /// </summary>
        private WaitCallback elevationQueryCallback;

        /// <summary>
        /// Ready means the slot may be sampled or sent for a refill; Pending means a thread-pool
        /// fetch owns the slot and QueryElevation returns false without touching it.
        /// </summary>
        private enum ElevationQueryStatus
        {
            Ready,
            Pending
        }

        /// <summary>
        /// The handle packs the pool's version counter into the high 16 bits and the slot index
        /// into the low 16 bits.
        /// </summary>
        private interface IResource
        {
            int Handle { get; set; }
        }

        /// <summary>
        /// Hands out slot indices from a fixed set and stamps each rented element with a versioned
        /// handle, so a handle kept after Return no longer passes Validate.
        /// </summary>
        private class ResourcePool<T> where T : IResource
        {
            /// <summary>
            /// Every index from 0 to size - 1 starts free, queued in ascending order.
            /// </summary>
            public ResourcePool(int size)
            {
                resources = new T[size];
                resourceVersions = new int[size];
                freeResources = new Queue<int>(size);

                for (int i = 0; i < size; i++)
                {
                    freeResources.Enqueue(i);
                }
            }

            /// <summary>
            /// The free list is a FIFO, so a just-returned index goes to the back and is handed out
            /// again last. Example: index 5 at version 3 gives the handle (3 &lt;&lt; 16) | 5 =
            /// 196613. For a struct T such as ElevationQuery the caller receives a copy carrying
            /// that handle. Renting with no index free throws.
            /// </summary>
            public T Rent()
            {
                lock (resources)
                {
                    if (freeResources.Count > 0)
                    {
                        int resourceIndex = freeResources.Dequeue();
                        int resourceVersion = resourceVersions[resourceIndex];
                        resources[resourceIndex].Handle = (resourceVersion << 16) | resourceIndex;
                        return resources[resourceIndex];
                    }
                    else
                    {
                        throw new InvalidOperationException("Too many resources allocated. Ensure resources are properly destroyed" +
                        " or increase resource pool capacity.");
                    }
                }
            }

            /// <summary>
            /// Return does not check the handle itself; DestroyElevationQuery calls Validate before
            /// it. The index goes back on the free list and its version rises, so copies of the old
            /// handle fail later checks.
            /// </summary>
            public void Return(T resource)
            {
                lock (resources)
                {
                    int resourceIndex = GetIndex(resource);

                    // Bump the version to invalidate outstanding handles.
                    freeResources.Enqueue(resourceIndex);
                    resourceVersions[resourceIndex]++;
                }
            }

            /// <summary>
            /// Compares the handle's version bits with the slot's current version. Example: after
            /// index 5 is returned once its version goes from 3 to 4, so the old handle 196613
            /// still decodes to version 3 and this throws.
            /// </summary>
            public void Validate(T resource)
            {
                // Make sure the resource is valid.
                int resourceIndex = GetIndex(resource);
                if (GetVersion(resource) != resourceVersions[resourceIndex])
                {
                    throw new InvalidOperationException("Resource is invalid. Ensure it wasn't previously destroyed.");
                }
            }

            /// <summary>
            /// Low 16 bits of the handle: 196613 &amp; 0xFFFF = 5.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public int GetIndex(T resource)
            {
                return resource.Handle & 0xFFFF;
            }

            /// <summary>
            /// High 16 bits of the handle: 196613 &gt;&gt; 16 = 3.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public int GetVersion(T resource)
            {
                return (int)(resource.Handle & 0xFFFF0000) >> 16;
            }

            /// <summary>
            /// Indexed by slot; Rent writes the handle into the stored element before returning it.
            /// </summary>
            private T[] resources;
            /// <summary>
            /// Current version per slot, raised on every Return.
            /// </summary>
            private int[] resourceVersions;
            /// <summary>
            /// Indices not rented out; Rent and Return change it under the lock on the resources
            /// array.
            /// </summary>
            private Queue<int> freeResources;
        };

        /// <summary>
        /// Holds only the handle; every piece of query state lives in Planet's arrays at the
        /// handle's index.
        /// </summary>
        public struct ElevationQuery : IResource
        {
            public int Handle { get; set; }
        }

        private ResourcePool<ElevationQuery> elevationQueryPool = new ResourcePool<ElevationQuery>(MaxElevationQueryCount);

        /// <summary>
        /// Rents a slot, gives it a fresh tile buffer and resets its key to default, so the first
        /// QueryElevation normally sees a different key and queues a fetch. Throws once all 1024
        /// queries are out, and needs the elevation sampler the constructor creates.
        /// </summary>
        public ElevationQuery CreateElevationQuery()
        {
            var result          = elevationQueryPool.Rent();
            var resourceIndex   = elevationQueryPool.GetIndex(result);
            var tileSize        = elevationSampler.TileSize;

            elevationQueryTileData[resourceIndex] = new float[tileSize * tileSize];
            elevationQueryTileKey[resourceIndex]  = default(TileKey);

            return result;
        }

        /// <summary>
        /// Validating first makes a second destroy of the same handle throw, instead of putting the
        /// index on the free list twice.
        /// </summary>
        public void DestroyElevationQuery(ElevationQuery query)
        {
            elevationQueryPool.Validate(query);

            var resourceIndex = elevationQueryPool.GetIndex(query);

            // Trim out any memory allocations, there is no point holding memory for unused queries.
            elevationQueryTileData[resourceIndex] = null;

            elevationQueryPool.Return(query);
        }

        /// <summary>
        /// Non-blocking: returns true and writes elevationInMeters only when the slot is Ready and
        /// already holds the tile containing the point; otherwise it returns false and leaves the
        /// ref argument untouched, so callers poll with the same query until it succeeds.
        /// </summary>
        public bool QueryElevation(ElevationQuery query, double latitudeInRadians, double longitudeInRadians, ref float elevationInMeters)
        {
            elevationQueryPool.Validate(query);

            int index = elevationQueryPool.GetIndex(query);

            // Is the query ready?
            if (elevationQueryStatus[index] == ElevationQueryStatus.Ready)
            {
                // The point is located on the finest grid level; the face's u and v are scaled by
                // 2^maxLevel to get the tile column and row plus the fraction inside that tile.
                int maxLevel = Terrain.MaxLevel;

                Geodesy.LatlonToCubeface(latitudeInRadians, longitudeInRadians, out int face, out double u, out double v);

                // Example, if maxLevel were 3 the face splits 8 ways, so u = 0.6 gives us = 4.8,
                // tile column 4 and fracX = 0.8.
                double us = u * (1 << maxLevel);
                double vs = v * (1 << maxLevel);

                int sampleX = (int)us;
                int sampleY = (int)vs;

                TileKey tileKey             = new TileKey(face, maxLevel, sampleX, sampleY);
                TileKey existingQueryKey    = elevationQueryTileKey[index];
                
                double fracX = us - sampleX;
                double fracY = vs - sampleY;

                // The position is stored on every Ready call before the key test, so a fetch
                // queued below works from this exact point; while the slot is Pending this whole
                // block is skipped and the stored point stays fixed.
                elevationQueryPositions[index * 2 + 0 ] = latitudeInRadians;
                elevationQueryPositions[index * 2 + 1 ] = longitudeInRadians;

                // Is the query in our sample?
                if (!tileKey.Equals(existingQueryKey))
                {
                    // Kick off new sample evaluation.
                    elevationQueryStatus[index] = ElevationQueryStatus.Pending;
                    // Only the boxed slot index is passed; RunElevationQuery rebuilds the tile key
                    // from the stored latitude and longitude.
                    ThreadPool.QueueUserWorkItem(elevationQueryCallback, index);
                }
                else
                {
                    int border  = 2;
                    int size    = elevationSampler.TileSize;

                    // Get the floating point location in the tile.
                    double sampleRangeX = border + fracX * (size - 1 - 2 * border);
                    // Tiles carry a 2-sample border, and the interior spans size - 1 - 2 * border
                    // steps. With size 64 this is 59 steps, so fracX = 0.5 maps to 2 + 0.5 * 59 =
                    // 31.5.
                    double sampleRangeY = border + fracY * (size - 1 - 2 * border);

                    // Sample the tile.
                    {
                        var tiledata = elevationQueryTileData[index];

                        // The tile buffer is read as a size × size grid, and the fractional sample
                        // coordinates let SampleBicubic interpolate between samples.
                        elevationInMeters = TerrainElevationTileSampler.SampleBicubic(tiledata, size, size, sampleRangeX, sampleRangeY);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs on the thread pool for one slot. Fetch fills the slot's own buffer in place, and
        /// the key is updated only when it succeeds, so after a failure the key still differs and
        /// the next QueryElevation queues another attempt. Status goes back to Ready as the last
        /// step, after the buffer and key.
        /// </summary>
        private void RunElevationQuery(object state)
        {
            var index   = (int)state;
            // A null buffer means the query was destroyed while this work was queued, so the fetch
            // is skipped and only the status is reset.
            var tileData    = elevationQueryTileData[index];
            var latitude    = elevationQueryPositions[index * 2 + 0];
            var longitude   = elevationQueryPositions[index * 2 + 1];

            int maxLevel = Terrain.MaxLevel;

            Geodesy.LatlonToCubeface(latitude, longitude, out int face, out double u, out double v);

            double us = u * (1 << maxLevel);
            double vs = v * (1 << maxLevel);

            int sampleX = (int)us;
            int sampleY = (int)vs;

            TileKey tileKey = new TileKey(face, maxLevel, sampleX, sampleY);

            // Try to fetch from the cache, this will update the query key to our requested key.
            if (tileData != null && elevationSampler.Fetch(tileKey, tileData))
            {
                elevationQueryTileKey[index] = tileKey;
            }

            // Mark query as ready, until we have a new sample this will be the result.
            elevationQueryStatus[index] = ElevationQueryStatus.Ready;
        }

        #endregion

        /// <summary>
        /// Recycled per-request buffers; the number of entries created in the constructor limits
        /// how many tile builds can be in flight together.
        /// </summary>
        private ConcurrentQueue<GroundPhysicsWorkerData>    groundPhysicsFreeQueue;
        /// <summary>
        /// Consumed by the long-running task in StartGroundPhysicsWorker; its bounded capacity also
        /// sets how many buffer sets the constructor allocates.
        /// </summary>
        private BlockingCollection<GroundPhysicsWorkerData> groundPhysicsFetchQueue;
        /// <summary>
        /// Physics meshes detached from the space, filled by FreeMesh and drained by GetMesh, both
        /// called only from Update.
        /// </summary>
        private Queue<StaticMesh>                           meshCache       = new Queue<StaticMesh>();
        /// <summary>
        /// Used as a concurrent set of tile keys whose build is in flight; the value repeats the
        /// key.
        /// </summary>
        private ConcurrentDictionary<TileKey, TileKey>      groundPhysicsWorkingSet            = new ConcurrentDictionary<TileKey, TileKey>();
        /// <summary>
        /// Breadth-first work list for Update's quadtree walk; Update drains it to empty each time
        /// it runs.
        /// </summary>
        private Queue<TileKey>                              tileUpdateQueue                    = new Queue<TileKey>(256);
        /// <summary>
        /// World positions that keep nearby physics tiles active; filled between Updates and
        /// cleared at the end of each Update.
        /// </summary>
        private List<Vector3D>                              groundPhysicsUpdatePositions       = new List<Vector3D>();
        /// <summary>
        /// Active tiles from the previous Update, compared against activeTiles to find meshes to
        /// remove.
        /// </summary>
        private List<TileKey>                               previousActiveTiles = new List<TileKey>();
        private List<TileKey>                               activeTiles         = new List<TileKey>();
        /// <summary>
        /// The six level-0 cube-face tiles, created on the first Update.
        /// </summary>
        private TileKey[]                                   rootTiles;
        private int                                         rootTileCount;
        /// <summary>
        /// Counts FetchGroundMesh calls during one Update that found their tile missing or still
        /// building; any non-zero count keeps IsReady false.
        /// </summary>
        private int                                         updateCacheMissCount;
        /// <summary>
        /// Physics tile data keyed by tile; entries are written from the build tasks and read,
        /// updated and meshed from Update.
        /// </summary>
        private TileCache<BepuTile>                         bepuTileCache;
        /// <summary>
        /// Triangle index list shared by every physics tile mesh; it assumes TileSize × TileSize
        /// vertices in row-major order.
        /// </summary>
        private int[]                                       bepuTileIndices;
        /// <summary>
        /// Copy of the physics engine's origin transforms, compared each Update to spot an origin
        /// change that requires every mesh transform to be set again.
        /// </summary>
        private MatrixD                                     physicsOriginLocalToWorld;
        private MatrixD                                     physicsOriginWorldToLocal;

        public Terrain        Terrain   { get; private set; }
        public SqliteTileCache TileCache { get; private set; } 
        public TileSource      TileSource { get; private set; }
        public Ellipsoid       Ellipsoid { get; private set; }

        /// <summary>
        /// Starts a long-running task that blocks on the fetch queue and, for each request, fetches
        /// the tile's elevation, builds its vertices in a tile-local frame and writes the result to
        /// bepuTileCache. Each request's key leaves the working set and its buffers go back to the
        /// free queue whether the build succeeds or throws.
        /// </summary>
        private void StartGroundPhysicsWorker()
        {
            Task.Factory.StartNew
            (
                delegate()
                {
                    foreach (GroundPhysicsWorkerData request in groundPhysicsFetchQueue.GetConsumingEnumerable())
                    {
                        TerrainElevationTileMetadata metadata = new TerrainElevationTileMetadata();

                        try
                        {
                            // Fills ElevationBuffer and the metadata's minimum and maximum
                            // elevation; a false result leaves this tile unbuilt.
                            if (elevationSampler.Fetch(request.TileKey, request.ElevationBuffer, out metadata))
                            {
                                // Must match the elevation tile size of 64 passed in the
                                // constructor, since the buffers and the shared index list are
                                // sized from the sampler's TileSize.
                                const int    tileSize = 64;
                                const int    tileArea = tileSize * tileSize;

                                int border      = 2;
                                int gridSize    = tileSize;
                                int faceMeshes  = 1 << request.TileKey.Level;

                                double invFaceMeshes    = 1.0 / faceMeshes;
                                // The tile's interior spans gridSize - 1 - 2 * border = 59 sample
                                // steps, with two border samples beyond each edge. At level 0 the
                                // tile covers the whole face, so du = 1/59 and u0 = -2/59; column
                                // 2 lands on u = 0 and column 61 on u = 1.
                                double du               = invFaceMeshes / (gridSize - 1 - 2 * border);
                                double u0               = request.TileKey.X * invFaceMeshes - du * border;
                                double v0               = request.TileKey.Y * invFaceMeshes - du * border;

                                // The frame's origin sits at the midpoint of the tile's elevation
                                // range, for example 200 m for a minimum of 100 m and a maximum of
                                // 300 m, which keeps local vertex heights small.
                                double averageElevation = 0.5 * (metadata.MinElevation + metadata.MaxElevation);

                                Vector3D    home    = Vector3D.Zero;
                                Vector3D    normal  = Vector3D.Zero;

                                // The anchor point is the surface normal at u0 and v0 plus half a
                                // tile, raised to averageElevation above the default ellipsoid.
                                Geodesy.CubefaceToNormal(request.TileKey.Face, u0 + invFaceMeshes * 0.5, v0 + invFaceMeshes * 0.5, out normal);
                                Geodesy.NormalToWorld(Ellipsoid.Default, ref normal, averageElevation, out home);

                                Vector3D up     = Vector3D.UnitZ;
                                Vector3D xaxis  = Vector3D.UnitY;

                                // Compute the location and orientation for the tile.
                                {
                                    // A reference vector parallel to the normal would make the
                                    // cross product zero and the normalisation fail; faces
                                    // numbered 4 and above use UnitY instead of UnitZ.
                                    if (request.TileKey.Face >= 4)
                                    {
                                        up = Vector3D.UnitY;
                                    }

                                    xaxis = Vector3D.Cross(up, normal);
                                    Vector3D.Normalize(ref xaxis, out xaxis);

                                    // up is rebuilt from the normal and xaxis so that the three
                                    // axes are perpendicular. With the row-vector convention
                                    // below, local X maps to xaxis, local Y to the surface normal,
                                    // local Z to -up, and the local origin to home.
                                    Vector3D.Cross(ref normal, ref xaxis, out up);
                                }
                                
                                // Compose final local to world transform.
                                MatrixD localToWorld = new MatrixD
                                (
                                    xaxis.X,   xaxis.Y,   xaxis.Z,  0.0,
                                    normal.X,   normal.Y,   normal.Z,  0.0,
                                    -up.X,      -up.Y,      -up.Z,      0.0,
                                    home.X,     home.Y,     home.Z,     1.0
                                );

                                // Cache the inverse transformation too.
                                MatrixD worldToLocal = MatrixD.Invert(localToWorld);

                                // Compute geocentric positions for control points and transform them into local space.
                                double[] uvs = request.UVBuffer;

                                // Vertex i sits at column i % 64 and row i / 64, so i = 130 is
                                // column 2, row 2, the tile's first interior corner; the same step
                                // du is used in both directions.
                                for (int i = 0; i < tileArea; i++)
                                {
                                    uvs[i * 2 + 0] = u0 + i % gridSize * du;
                                    uvs[i * 2 + 1] = v0 + i / gridSize * du;
                                }

                                // Convert UVs to normals, then transform normals to world.
                                Geodesy.CubefaceToNormal(request.TileKey.Face, uvs, request.NormalBuffer);
                                
                                var physicsEngine = InfiniteRunwayCore.Instance.PhysicsEngine;

                                BepuTile outTile = new BepuTile();

                                // The tile read back here supplies the Vertices array filled in
                                // the loop below; the key is still in the working set, so
                                // FetchGroundMesh reports this tile as not ready while it is only
                                // partly written.
                                bepuTileCache.Write(request.TileKey, null);
                                bepuTileCache.Read(request.TileKey, out outTile);

                                // We transform all the triangles into a localized space computed for this tile, that way the physics mesh can be remotely far from
                                // the launch point, without loss of precision.
                                Vector3D localBoundsMin = new Vector3D(float.MaxValue);
                                // The minimum starts huge and the maximum starts very negative, so
                                // the first vertex sets both bounds.
                                Vector3D localBoundsMax = new Vector3D(float.MinValue);

                                for (int i = 0; i < tileArea; i++)
                                {
                                    // World position for this control point.
                                    Geodesy.NormalToWorld(Ellipsoid.Default, ref request.NormalBuffer[i], request.ElevationBuffer[i], out home);

                                    // Transform into mesh local space.
                                    Vector3D.Transform(ref home, ref worldToLocal, out home);
                                    
                                    // Convert to format that BEPU can understand.
                                    home.ToVector3(ref outTile.Vertices[i]);

                                    // Track the local bounds of the tile.
                                    Vector3D.Min(ref home, ref localBoundsMin, out localBoundsMin);
                                    Vector3D.Max(ref home, ref localBoundsMax, out localBoundsMax);
                                }
                                
                                // Setup final transform and bounds
                                outTile.LocalToWorld = localToWorld;
                                // The inverse is stored so Update can move tracked positions into
                                // tile space for its distance test.
                                outTile.WorldToLocal = worldToLocal;
                                // Local-space bounds that Update clamps tracked positions against
                                // when choosing the level of detail.
                                outTile.BoundingBox  = new BoundingBoxD(localBoundsMin, localBoundsMax);
                                
                                // Write to the cache
                                //  We can write first and read back to a pointer later when we actually want to move it to our physics engine because
                                //  elements in the cache are only destroyed from the update thread.
                                //
                                // This will be copied into the cache.
                                bepuTileCache.Write(request.TileKey, ref outTile);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Make sure we let go of the node.
                            groundPhysicsWorkingSet.TryRemove(request.TileKey, out TileKey dummy);

                            // Free the work data so it may be recycled for another node fetch.
                            groundPhysicsFreeQueue.Enqueue(request);
                        }
                    }
                },
                TaskCreationOptions.LongRunning
            );
        }

        /// <summary>
        /// Positions added between Updates all take part in the next level-of-detail pass, and that
        /// pass clears them, so each one must be registered again every frame to keep its tiles
        /// active.
        /// </summary>
        public void SetGroundPhysicsUpdatePosition(Vector3D updatePosition)
        {
            groundPhysicsUpdatePositions.Add(updatePosition);
        }
        
        /// <summary>
        /// A value type, so a copy read from the cache must be written back before changes to it,
        /// such as a new Mesh, are stored.
        /// </summary>
        private struct BepuTile
        {
            /// <summary>
            /// Null until the tile first becomes active in Update, and set back to null when the
            /// tile leaves the active set and its mesh returns to the pool.
            /// </summary>
            public StaticMesh   Mesh;
            /// <summary>
            /// TileSize × TileSize vertices in tile-local space, in the row-major order
            /// bepuTileIndices expects.
            /// </summary>
            public Vector3[]    Vertices;
            public MatrixD      LocalToWorld;
            public MatrixD      WorldToLocal;
            /// <summary>
            /// Local-space bounds of all vertices, used by Update's level-of-detail distance test.
            /// </summary>
            public BoundingBoxD BoundingBox;
        }

        /// <summary>
        /// One reusable set of buffers for a single tile build: elevations, interleaved u and v
        /// pairs, and the normals derived from them.
        /// </summary>
        private struct GroundPhysicsWorkerData
        {
            public TileKey      TileKey;
            public float[]      ElevationBuffer;
            public double[]     UVBuffer;
            public Vector3D[]   NormalBuffer;
        }

        /// <summary>
        /// True after an Update in which the terrain reported ready and no physics tile was missing
        /// or still building.
        /// </summary>
        public bool IsReady { get; set; }

        public Planet(GraphicsDevice graphicsDevice, Ellipsoid ellipsoid)
        {
            this.graphicsDevice = graphicsDevice;
            this.ShowTerrain    = true;
            this.ShowPhysics    = false;

            this.Ellipsoid      = ellipsoid;

            // Disk cache limit of 256 × 1024 × 1024 bytes, 256 MiB.
            var cacheSize = 256 * 1024 * 1024;

            TileCache   = new SqliteTileCache(Path.Combine(FileSystem.ContentRoot, "TileCache"), cacheSize, 4L);
            TileSource  = new HttpTileSource(TileCache);
            // Applied only after TileSource exists, because SetTileServerURL configures it.
            SetTileServerURL(ApplicationSettings.Instance.TileServer);

            var availableCores  = Environment.ProcessorCount;
            var cpuCores        = Environment.ProcessorCount;

            // Elevation tiles are 64 samples square; the physics build code and the index list
            // depend on that size.
            elevationSampler = new TerrainElevationTileSampler
            (
                TileSource, 
                InfiniteRunwayGame.Instance.GlobalConfiguration.GetValue("ElevationTileSet"), 
                64, 
                availableCores, 
                cpuCores
            );

            imageryTileSampler = new TerrainImageryTileSampler
            (
                TileSource, 
                InfiniteRunwayGame.Instance.GlobalConfiguration.GetValue("ImageryTileSet"), 
                256, 
                availableCores, 
                cpuCores
            );

            // The geometry sampler builds its tiles from the elevation sampler created just above.
            geometryTileSampler = new TerrainGeometryTileSampler(64, availableCores, elevationSampler);

            /// Setup queues for the ground physics worker.
            ///
            groundPhysicsFetchQueue = new BlockingCollection<GroundPhysicsWorkerData>(elevationSampler.MaxDegreeOfParallelism);
            groundPhysicsFreeQueue  = new ConcurrentQueue<GroundPhysicsWorkerData>();

            /// Allocate buffers for ground queues to use for processing.
            ///
            for (int i = 0; i < groundPhysicsFetchQueue.BoundedCapacity; i++)
            {
                // One buffer set per slot of the fetch queue's bounded capacity; once all are in
                // use, FetchGroundMesh can start no further builds until a task returns one.
                GroundPhysicsWorkerData data = new GroundPhysicsWorkerData();

                data.ElevationBuffer    = new float[elevationSampler.TileSize * elevationSampler.TileSize];
                data.UVBuffer           = new double[elevationSampler.TileSize * elevationSampler.TileSize * 2];
                data.NormalBuffer       = new Vector3D[elevationSampler.TileSize * elevationSampler.TileSize];

                groundPhysicsFreeQueue.Enqueue(data);
            }
            
            int vertexColumns = elevationSampler.TileSize;
            int vertexRows = vertexColumns;

            // With 64 × 64 vertices the grid has 63 × 63 quads, giving 63 * 63 * 6 = 23814
            // indices.
            int quadColumns = vertexColumns - 1;
            int quadRows = vertexRows - 1;

            // For each quad we need 2 triangles, which is 6 indices.
            bepuTileIndices = new int[quadColumns * quadRows * 6];

            // Compute the triangle indices.
            {
                int index = 0;
                int row = 0;
                int column = 0;

                for (row = 0; row < quadRows; row++)
                {
                    for (column = 0; column < quadColumns; column++)
                    {
                        // For row 0, column 0 this emits the triangles (0, 64, 1) and (1, 64, 65);
                        // the row stride is vertexRows, which equals vertexColumns because the
                        // grid is square.
                        bepuTileIndices[index++] = row * vertexRows + column;
                        bepuTileIndices[index++] = row * vertexRows + column + vertexColumns;
                        bepuTileIndices[index++]= row * vertexRows + column + 1;

                        bepuTileIndices[index++] = row * vertexRows + column + 1;
                        bepuTileIndices[index++] = row * vertexRows + column + vertexColumns;
                        bepuTileIndices[index++] = row * vertexRows + column + vertexColumns + 1;
                    }
                }
            }
            
            // Create a pool to reuse tile data for physics in between node switches in the quadtree.
            bepuTileCache = new TileCache<BepuTile>(256, 1, delegate()
            {
               // Each new cache entry gets its own vertex array of 64 × 64 entries, with Mesh left
               // null until Update first needs one.
               return new BepuTile()
               {
                  Vertices = new Vector3[vertexRows * vertexColumns]
               };
            });

            this.debugRenderer = InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>();
            this.Terrain       = new Terrain(graphicsDevice, geometryTileSampler, imageryTileSampler, 6);
            
            this.debugEffect   = new BasicEffect(graphicsDevice);
            this.debugEffect.TextureEnabled     = false;
            this.debugEffect.LightingEnabled    = false;
            this.debugEffect.VertexColorEnabled = true;

            // Set last, but only QueryElevation queues this callback, and that needs a query
            // created after construction.
            this.elevationQueryCallback = RunElevationQuery;
        }

        /// <summary>
        /// Stored for picking and passed on to the terrain for its own updates.
        /// </summary>
        public void SetCameraPosition(Vector3D cameraPosition)
        {
            this.cameraPosition = cameraPosition;
            
            this.Terrain.SetCameraPosition(this.cameraPosition);
        }

        /// <summary>
        /// The view and projection are kept for Unproject and the physics debug draw; the
        /// camera-space matrix goes only to the terrain.
        /// </summary>
        public void SetViewProjection(ref MatrixD view, ref MatrixD projection, ref MatrixD cameraSpaceViewProjection)
        {
            this.view       = view;
            this.projection = projection;

            Terrain.SetViewProjection(ref view, ref projection, ref cameraSpaceViewProjection);
        }
        
        /// <summary>
        /// Treats two values as equal only when their difference lies within the smallest
        /// single-precision step on either side of zero.
        /// </summary>
        private static bool WithinEpsilon(double a, double b)
        {
            var difference = a - b;
            return (-1.401298E-45f <= difference && difference <= float.Epsilon);
        }

        /// <summary>
        /// Maps a pixel and depth back into world space. x and y go from the viewport rectangle to
        /// the -1 to 1 range, with y flipped, and z from the viewport depth range to 0 to 1; the
        /// result is transformed by the inverse of world × view × projection and divided by w
        /// unless w is already 1.
        /// </summary>
        private Vector3D Unproject(Vector3D source, MatrixD projection, MatrixD view, MatrixD world)
        {
            MatrixD matrix = MatrixD.Invert(world * view * projection);

            // Example: in a 1280-pixel-wide viewport at X = 0, pixel 640 maps to 0 and pixel 1280
            // maps to 1.
            source.X = (((source.X - graphicsDevice.Viewport.X) / ((double)graphicsDevice.Viewport.Width)) * 2.0) - 1.0;
            source.Y = -((((source.Y - graphicsDevice.Viewport.Y) / ((double)graphicsDevice.Viewport.Height)) * 2.0) - 1.0);
            source.Z = ((source.Z - graphicsDevice.Viewport.MinDepth) / (graphicsDevice.Viewport.MaxDepth - graphicsDevice.Viewport.MinDepth));

            Vector3D vector       = Vector3D.Transform(source, matrix);
            // The w component is recomputed by hand from the fourth matrix column, since the
            // transform above returns only x, y and z.
            double   perspectiveW = (((source.X * matrix.M14) + (source.Y * matrix.M24)) + (source.Z * matrix.M34)) + matrix.M44;
            
            if (!WithinEpsilon(perspectiveW, 1.0))
            {
                vector.X /= perspectiveW;
                vector.Y /= perspectiveW;
                vector.Z /= perspectiveW;
            }

            return vector;
        }

        /// <summary>
        /// Casts a ray from the camera through the pixel, intersects it with a sphere of the
        /// ellipsoid's mean radius, and converts the hit point to latitude and longitude. Returns
        /// false, with both outputs set to 0, when the ray misses.
        /// </summary>
        public bool GetScreenSpaceLocation(int x, int y, out double latitude, out double longitude)
        {
            latitude    = 0;
            longitude   = 0;

            // A depth of 1 maps to the far end of the default depth range, so the unprojected
            // point lies on the far plane along this pixel's ray.
            Vector3D nearPoint  = new Vector3D(x, y, 1);
            Vector3D worldPoint = Unproject(nearPoint, this.projection, this.view, MatrixD.Identity);

            Vector3D ray3 = worldPoint - this.cameraPosition;
            ray3.Normalize();

            RayD ray = new RayD(cameraPosition, ray3);
         
            // A sphere centred at the world origin with the mean radius stands in for the surface
            // in this test; the terrain's elevation is not considered.
            BoundingSphereD hit = new BoundingSphereD(Vector3D.Zero, this.Ellipsoid.MeanRadius);

            var hitTest = hit.Intersects(ray);

            if (hitTest.HasValue)
            {
                double altitude     = 0;
                // ray3 is normalised, so the intersection value is a distance along the ray and
                // multiplying gives the hit point itself.
                Vector3D hitPoint   = cameraPosition + (ray3 * hitTest.Value);

                Geodesy.WorldToLatLon(Ellipsoid, ref hitPoint, out latitude, out longitude, out altitude);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gates both Terrain.Update in Update and Terrain.Draw in Draw.
        /// </summary>
        public bool ShowTerrain { get; set; }

        /// <summary>
        /// Where the coordinate (at its altitude) lies in the physics' frame.
        /// </summary>
        public Vector3 GetPosition(Coordinate coordinate)
        {
            // Degrees are converted to radians and the three zero angles give an unrotated tangent
            // frame, whose translation is the coordinate's world position at its altitude; the
            // physics origin's inverse then moves it into physics space, narrowed to single
            // precision.
            Geodesy.LatLonToTagentFrame(Ellipsoid, MathHelperD.ToRadians(coordinate.Latitude), MathHelperD.ToRadians(coordinate.Longitude), coordinate.Altitude, 0, 0, 0, out MatrixD world);
            Vector3D local = Vector3D.Transform(world.Translation, InfiniteRunwayCore.Instance.PhysicsEngine.PhysicsOriginWorldToLocal);
            return new Vector3((float)local.X, (float)local.Y, (float)local.Z);
        }

        /// <summary>
        /// Enables the physics debug drawing in Draw.
        /// </summary>
        public bool ShowPhysics { get; set; }

        /// <summary>
        /// Reuses a pooled mesh by swapping in the new vertex array while keeping the shared index
        /// list; a new StaticMesh is created only when the pool is empty.
        /// </summary>
        private StaticMesh GetMesh(Vector3[] vertices)
        {
            if (this.meshCache.Count == 0)
            {
                return new StaticMesh(vertices, bepuTileIndices);
            }

            StaticMesh mesh = this.meshCache.Dequeue();
            ((MeshBoundingBoxTreeData)mesh.Shape.TriangleMeshData).Vertices = vertices;
            return mesh;
        }

        /// <summary>
        /// The mesh must already be out of the physics space; Update removes it from the space
        /// before calling this.
        /// </summary>
        private void FreeMesh(StaticMesh mesh)
        {
            this.meshCache.Enqueue(mesh);
        }

        /// <summary>
        /// Returns true only when the tile is in the physics cache and no build for it is in
        /// flight. Otherwise it counts a miss and, if no build is running, starts one on a free
        /// buffer set; the caller treats false as "not usable this frame" and asks again on a later
        /// Update.
        /// </summary>
        private bool FetchGroundMesh(TileKey tileKey)
        {
            // Queue off the tile to be run through the ground physics cache.
            if (!bepuTileCache.Read(tileKey, null) || groundPhysicsWorkingSet.ContainsKey(tileKey))
            {
                // A tile still in the working set counts as missing even if the cache already has
                // an entry, because the build writes that entry before filling its vertices.
                updateCacheMissCount++;
                /// Throw a job on the ground physics worker to fix this state.
                if (!groundPhysicsWorkingSet.ContainsKey(tileKey))
                {
                    GroundPhysicsWorkerData workerData = new GroundPhysicsWorkerData();

                    // With no free buffer set nothing is started; the call still returns false and
                    // the request is repeated on the next Update.
                    if (groundPhysicsFreeQueue.TryDequeue(out workerData))
                    {
                        workerData.TileKey = tileKey;

                        // TryAdd fails only if another thread added the key after the check above;
                        // the buffer set is then returned at once.
                        if (groundPhysicsWorkingSet.TryAdd(tileKey, tileKey))
                        {
                            // Runs the same build as the long-running worker in
                            // StartGroundPhysicsWorker: fetch elevations, build the tile-local
                            // frame and vertices, write to bepuTileCache, then release the key and
                            // buffers in finally.
                            Task.Factory.StartNew(delegate()
                            {
                                TerrainElevationTileMetadata metadata = new TerrainElevationTileMetadata();

                                try
                                {
                                    if (elevationSampler.Fetch(workerData.TileKey, workerData.ElevationBuffer, out metadata))
                                    {
                                        // Must match the elevation tile size of 64 used in the
                                        // constructor, as in the worker.
                                        const int    tileSize = 64;
                                        const int    tileArea = tileSize * tileSize;

                                        int border      = 2;
                                        int gridSize    = tileSize;
                                        int faceMeshes  = 1 << tileKey.Level;

                                        double invFaceMeshes    = 1.0 / faceMeshes;
                                        // Two border samples on each side around 59 interior
                                        // steps; at level 0, du = 1/59 and column 2 falls on the
                                        // face edge u = 0.
                                        double du               = invFaceMeshes / (gridSize - 1 - 2 * border);
                                        double u0               = tileKey.X * invFaceMeshes - du * border;
                                        double v0               = tileKey.Y * invFaceMeshes - du * border;

                                        double averageElevation = 0.5 * (metadata.MinElevation + metadata.MaxElevation);

                                        Vector3D    home    = Vector3D.Zero;
                                        Vector3D    normal  = Vector3D.Zero;

                                        Geodesy.CubefaceToNormal(tileKey.Face, u0 + invFaceMeshes * 0.5, v0 + invFaceMeshes * 0.5, out normal);
                                        Geodesy.NormalToWorld(Ellipsoid.Default, ref normal, averageElevation, out home);

                                        Vector3D up     = Vector3D.UnitZ;
                                        Vector3D xaxis  = Vector3D.UnitY;

                                        // Compute the location and orientation for the tile.
                                        {
                                            // A reference vector parallel to the normal would
                                            // collapse the cross product; faces numbered 4 and
                                            // above use UnitY instead of UnitZ.
                                            if (tileKey.Face >= 4)
                                            {
                                                up = Vector3D.UnitY;
                                            }

                                            xaxis = Vector3D.Cross(up, normal);
                                            Vector3D.Normalize(ref xaxis, out xaxis);

                                            Vector3D.Cross(ref normal, ref xaxis, out up);
                                        }
                                        
                                        // Compose final local to world transform.
                                        MatrixD localToWorld = new MatrixD
                                        (
                                            xaxis.X,   xaxis.Y,   xaxis.Z,  0.0,
                                            normal.X,   normal.Y,   normal.Z,  0.0,
                                            -up.X,      -up.Y,      -up.Z,      0.0,
                                            home.X,     home.Y,     home.Z,     1.0
                                        );

                                        // Cache the inverse transformation too.
                                        MatrixD worldToLocal = MatrixD.Invert(localToWorld);

                                        // Compute geocentric positions for control points and transform them into local space.
                                        double[] uvs = workerData.UVBuffer;

                                        for (int i = 0; i < tileArea; i++)
                                        {
                                            uvs[i * 2 + 0] = u0 + i % gridSize * du;
                                            uvs[i * 2 + 1] = v0 + i / gridSize * du;
                                        }

                                        // Convert UVs to normals, then transform normals to world.
                                        Geodesy.CubefaceToNormal(tileKey.Face, uvs, workerData.NormalBuffer);
                                        
                                        var physicsEngine = InfiniteRunwayCore.Instance.PhysicsEngine;

                                        BepuTile outTile = new BepuTile();

                                        // The entry read back supplies the Vertices array filled
                                        // below; the working-set entry keeps FetchGroundMesh from
                                        // treating it as ready meanwhile.
                                        bepuTileCache.Write(tileKey, null);
                                        bepuTileCache.Read(tileKey, out outTile);

                                        // We transform all the triangles into a localized space computed for this tile, that way the physics mesh can be remotely far from
                                        // the launch point, without loss of precision.
                                        Vector3D localBoundsMin = new Vector3D(float.MaxValue);
                                        Vector3D localBoundsMax = new Vector3D(float.MinValue);

                                        for (int i = 0; i < tileArea; i++)
                                        {
                                            // World position for this control point.
                                            Geodesy.NormalToWorld(Ellipsoid.Default, ref workerData.NormalBuffer[i], workerData.ElevationBuffer[i], out home);

                                            // Transform into mesh local space.
                                            Vector3D.Transform(ref home, ref worldToLocal, out home);
                                            
                                            // Convert to format that BEPU can understand.
                                            home.ToVector3(ref outTile.Vertices[i]);

                                            // Track the local bounds of the tile.
                                            Vector3D.Min(ref home, ref localBoundsMin, out localBoundsMin);
                                            // Bounds stay in tile-local space, which is where
                                            // Update measures distance.
                                            Vector3D.Max(ref home, ref localBoundsMax, out localBoundsMax);
                                        }
                                        
                                        // Setup final transform and bounds
                                        outTile.LocalToWorld = localToWorld;
                                        outTile.WorldToLocal = worldToLocal;
                                        outTile.BoundingBox  = new BoundingBoxD(localBoundsMin, localBoundsMax);
                                        
                                        // Write to the cache
                                        //  We can write first and read back to a pointer later when we actually want to move it to our physics engine because
                                        //  elements in the cache are only destroyed from the update thread.
                                        //
                                        // This will be copied into the cache.
                                        bepuTileCache.Write(tileKey, ref outTile);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                finally
                                {
                                    // Make sure we let go of the node.
                                    groundPhysicsWorkingSet.TryRemove(workerData.TileKey, out TileKey dummy);

                                    // Free the work data so it may be recycled for another node fetch.
                                    groundPhysicsFreeQueue.Enqueue(workerData);
                                }
                            });
                        }
                        else
                        {
                            // The buffer set was taken from the free queue above, so it goes back
                            // even though no task was started.
                            groundPhysicsFreeQueue.Enqueue(workerData);
                        }
                    }
                }
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Runs once per frame on the thread that owns the physics space. It registers the aircraft
        /// position, walks the quadtree to choose active physics tiles, detaches meshes of tiles
        /// that dropped out, attaches or repositions meshes of active tiles, clears the registered
        /// positions and recomputes IsReady.
        /// </summary>
        public void Update()
        {
            updateCacheMissCount = 0;

            // Setup a ground physics feedback position
            {
                // The aircraft's world position is added each Update so tiles around it stay
                // active without the caller registering it.
                if (InfiniteRunwayCore.Instance.Aircraft != null)
                {
                    this.SetGroundPhysicsUpdatePosition(InfiniteRunwayCore.Instance.Aircraft.State.Transformation.Translation);
                }
            }

            // Update active tiles for physics.
            {
                BEPUPhysicsEngine physicsEngine = InfiniteRunwayCore.Instance.PhysicsEngine;

                bool forceUpdate = false;

                // When the physics origin moves, meshes already in the space keep their old
                // transforms, so forceUpdate makes the pass below set every active mesh's
                // transform again.
                if (physicsEngine.PhysicsOriginLocalToWorld != this.physicsOriginLocalToWorld)
                {
                    this.physicsOriginLocalToWorld = physicsEngine.PhysicsOriginLocalToWorld;
                    this.physicsOriginWorldToLocal = physicsEngine.PhysicsOriginWorldToLocal;
                    forceUpdate = true;
                }

                // Built once: one level-0 tile per cube face, faces 0 to 5.
                if(this.rootTiles == null)
                {
                    this.rootTileCount = 6;
                    this.rootTiles = new TileKey[this.rootTileCount];
                    for(int i = 0; i < rootTileCount; i++)
                    {
                        rootTiles[i] = new TileKey(i, 0, 0, 0);
                    }
                }

                bool rootTilesReady = true;

                // Try to fetch all root tiles, if any fail it mean we're not ready to run the test.
                for(int i = 0; i < rootTileCount; i++)
                {
                    // The non-short-circuit &= calls FetchGroundMesh for all six roots, so every
                    // missing root starts building even after one has failed.
                    rootTilesReady &= this.FetchGroundMesh(rootTiles[i]);
                    tileUpdateQueue.Enqueue(rootTiles[i]);
                }

                // If we failed to fetch *any* tile, then it is unuspported for this pass to consume any of the queued tiles.
                if(!rootTilesReady)
                {
                    // With no roots ready nothing is walked, activeTiles stays empty, and the
                    // cleanup below detaches every mesh that was active in the previous Update.
                    tileUpdateQueue.Clear();
                }

                // Swapping the two lists reuses their storage instead of allocating new ones each
                // frame.
                List<TileKey> swap      = previousActiveTiles;
                previousActiveTiles     = activeTiles;
                activeTiles             = swap;

                activeTiles.Clear();

                while(tileUpdateQueue.Count > 0)
                {
                    TileKey currentTileKey = tileUpdateQueue.Dequeue();

                    // Make sure node exists in physics cache.
                    BoundingBoxD bounds     = new BoundingBoxD();
                    MatrixD      worldToLocal   = new MatrixD();
                    BepuTile     node           = new BepuTile();

                    // A tile missing from the cache is skipped and does not become active in this
                    // pass.
                    if(bepuTileCache.Peek(currentTileKey, out node))
                    {
                        bounds       = node.BoundingBox;
                        worldToLocal = node.WorldToLocal;

                        var needsRefine     = false;
                        var needsUpdate     = false;

                        // Check LOD Refine metrics.
                        for(int i = 0; i < groundPhysicsUpdatePositions.Count; i++)
                        {
                            // Transform position to local space.
                            Vector3D transformedUpdatePosition = Vector3D.Transform(groundPhysicsUpdatePositions[i], worldToLocal);
                            // Clamping the tile-space position into the bounds gives the nearest
                            // point of the box, so the length of the difference is the distance to
                            // the box and is 0 inside it.
                            Vector3D clampedPosition = Vector3D.Clamp(transformedUpdatePosition, bounds.Min, bounds.Max);

                            // Determine closest distance to the tile.
                            double distanceToNode   = Math.Max((transformedUpdatePosition - clampedPosition).Length(), 0);
                            // Half the bounding box diagonal serves as the tile's size for the
                            // refine test.
                            double boxSize          = (bounds.Max - bounds.Min).Length() * 0.5;

                            needsUpdate  |= distanceToNode < 500;
                            // Example: with a 800 m diagonal, boxSize is 400 m and the refine
                            // limit 440 m, so a position 300 m away refines the tile, one 470 m
                            // away keeps it only as active, and one 600 m away does neither.
                            // Refinement stops at level 14.
                            needsRefine  |= distanceToNode < 500 && distanceToNode < boxSize * 1.1 && currentTileKey.Level < 14;
                        }

                        // A tile with no registered position within 500 m is neither active nor
                        // refined, so with no positions at all only the roots are fetched and no
                        // mesh is added.
                        if(needsUpdate)
                        {
                            if(needsRefine)
                            {
                                // The four children cover the parent's quadrant at the next level,
                                // with each index doubled and 0 or 1 added.
                                TileKey child0Key = new TileKey(currentTileKey.Face, currentTileKey.Level + 1, currentTileKey.X * 2 + 0, currentTileKey.Y * 2 + 0);
                                TileKey child1Key = new TileKey(currentTileKey.Face, currentTileKey.Level + 1, currentTileKey.X * 2 + 1, currentTileKey.Y * 2 + 0);
                                TileKey child2Key = new TileKey(currentTileKey.Face, currentTileKey.Level + 1, currentTileKey.X * 2 + 0, currentTileKey.Y * 2 + 1);
                                TileKey child3Key = new TileKey(currentTileKey.Face, currentTileKey.Level + 1, currentTileKey.X * 2 + 1, currentTileKey.Y * 2 + 1);

                                // Only refine if we have all children possibly updateable.
                                if(this.FetchGroundMesh(child0Key) && 
                                   this.FetchGroundMesh(child1Key) &&
                                   this.FetchGroundMesh(child2Key) &&
                                   this.FetchGroundMesh(child3Key) )
                                {
                                    // The && chain stops at the first child that is not ready, so
                                    // later children are requested only once the earlier ones are
                                    // built; until all four are ready the parent stays active
                                    // instead.
                                    tileUpdateQueue.Enqueue(child0Key);
                                    tileUpdateQueue.Enqueue(child1Key);
                                    tileUpdateQueue.Enqueue(child2Key);
                                    tileUpdateQueue.Enqueue(child3Key);
                                }
                                else
                                {
                                    activeTiles.Add(currentTileKey);
                                }
                            }
                            else
                            {
                                // We don't need to consider children, so just enqueue this node as active.
                                activeTiles.Add(currentTileKey);
                            }
                        }
                    }
                }

                // Do tile cleanup
                {
                    // Any tile active in the previous Update but not in this one loses its mesh;
                    // tiles kept active keep theirs untouched.
                    for (int i = 0; i < previousActiveTiles.Count; i++)
                    {
                        TileKey currentTileKey = previousActiveTiles[i];

                        if (!activeTiles.Contains(currentTileKey))
                        {
                            // Retrieve the BepuTile from the cache.
                            BepuTile tile = new BepuTile();
                            if(bepuTileCache.Peek(currentTileKey, out tile))
                            {
                                // If it had a mesh, remove it.
                                if(tile.Mesh != null)
                                {
                                    // The mesh is removed and pooled only if it is actually in
                                    // this engine's space.
                                    if(tile.Mesh.Space == physicsEngine.Space)
                                    {
                                        physicsEngine.Space.Remove(tile.Mesh);
                                        this.FreeMesh(tile.Mesh);

                                        tile.Mesh = null;
                                        // Writes the local copy back so the cache records that the
                                        // tile has no mesh.
                                        bepuTileCache.Write(currentTileKey, ref tile);
                                    }
                                }
                            }
                        }
                    }
                }

                // Do tile updates.
                {
                    // Active tiles get a mesh if they lack one and are added to the space, or have
                    // their transform refreshed when the physics origin moved.
                    for (int i = 0; i < activeTiles.Count; i++)
                    {
                        TileKey currentTileKey = activeTiles[i];

                        BepuTile tile = new BepuTile();

                        if(bepuTileCache.Peek(currentTileKey, out tile))
                        {
                            if(tile.Mesh == null)
                            {
                                // The mesh takes the tile's vertex array, and the struct copy is
                                // written back so the cache keeps the mesh reference.
                                tile.Mesh = GetMesh(tile.Vertices);
                                bepuTileCache.Write(currentTileKey, ref tile);
                            }

                            if(tile.Mesh.Space != physicsEngine.Space)
                            {
                                // Row-vector composition: tile-local to world, then world to
                                // physics-local, converted to single precision for BEPU.
                                Matrix localToWorld = (tile.LocalToWorld * this.physicsOriginWorldToLocal).ToMatrix();

                                tile.Mesh.WorldTransform = new AffineTransform(Matrix3X3.CreateFromMatrix(localToWorld), localToWorld.Translation);

                                physicsEngine.Space.Add(tile.Mesh);
                            }
                            else if(forceUpdate)
                            {
                                Matrix localToWorld = (tile.LocalToWorld * this.physicsOriginWorldToLocal).ToMatrix();

                                tile.Mesh.WorldTransform = new AffineTransform(Matrix3X3.CreateFromMatrix(localToWorld), localToWorld.Translation);
                            }
                        }
                    }
                }
                // Positions apply to one Update only, so callers must register them again before
                // the next one.
                this.groundPhysicsUpdatePositions.Clear();
            }

            if (this.ShowTerrain)
            {
                Terrain.Update();
            }

            // Both the terrain and the physics tiles must be ready; a single physics cache miss
            // during this Update keeps IsReady false.
            IsReady = Terrain.IsReady;
            IsReady &= this.updateCacheMissCount == 0;
        }

        /// <summary>
        /// Draws the terrain, then, when physics display is on, axes at the physics origin and a
        /// red wireframe of each active tile whose mesh is in a space.
        /// </summary>
        public void Draw()
        {
            if (ShowTerrain)
            {
                Terrain.Draw();
            }

            if (ShowPhysics)
            {
                debugRenderer.SetViewTransform(this.view, this.projection);
                // The axes are drawn in the physics origin's frame, showing where physics-local
                // coordinates start.
                debugRenderer.SetTransform(this.physicsOriginLocalToWorld);
                debugRenderer.DrawAxes(1000);
                
                for(int i = 0; i < this.activeTiles.Count; i++)
                {
                    TileKey tileKey = this.activeTiles[i];
                    
                    BepuTile tile = new BepuTile();

                    if(bepuTileCache.Peek(tileKey, out tile))
                    {
                        if(tile.Mesh != null && tile.Mesh.Space != null)
                        {
                            // Tile vertices are in tile-local space, so the tile's own
                            // local-to-world transform places the wireframe in world space.
                            debugRenderer.SetTransform(tile.LocalToWorld);
                            debugRenderer.DrawWireMesh(tile.Mesh.Mesh.Data.Vertices, tile.Mesh.Mesh.Data.Indices, Color.Red);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Forwards to the tile source to clear its cached tiles.
        /// </summary>
        public void ClearDiskCache()
        {
            TileSource.ClearCache();
        }

        /// <summary>
        /// Applies the server address only when it is a well-formed absolute URI; otherwise the
        /// tile source keeps its previous address. Requests follow the tileset/face/level/x/y path
        /// template.
        /// </summary>
        internal void SetTileServerURL(string tileServer)
        {
            if (Uri.IsWellFormedUriString(tileServer, UriKind.Absolute))
            {
                (TileSource as HttpTileSource).SetUri(new Uri(tileServer), "{tileset}/{face}/{level}/{x}/{y}");
            }
        }
    }
}
