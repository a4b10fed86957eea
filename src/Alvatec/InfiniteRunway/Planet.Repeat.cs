/*
 * Sets up a planet from an ellipsoid: a tile cache on disk, a tile source over that cache,
 * terrain, and debug drawing objects. Physics meshes are made up front into a queue that FreeMesh
 * refills. Elevation queries use a fixed-size handle pool and parallel arrays indexed by slot.
 * RunElevationQuery fills a slot's tile data and then flags it Ready. Display flags go straight to
 * the terrain. Draw renders the debug batch and then opens the next one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BEPUutilities;
using BEPUphysics.CollisionShapes;
using BEPUphysics.Collidables;
using Alvatec.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public class Planet
    {
	    /// <summary>
	    /// Gives out slot numbers from a FIFO queue of free handles. With a size of 64, handles 0
	    /// to 63 start free and a returned handle goes to the back of the queue.
	    /// </summary>
	    class ResourcePool<T> where T : IResource
	    {
		    private T[] resources;
            private int[] resourceVersions;
            private Queue<int> freeResources;

		    public ResourcePool(int size)
		    {
                this.resources = new T[size];
                this.resourceVersions = new int[size];
                this.freeResources = new Queue<int>(size);

                for (int i = 0; i < size; ++i)
                    this.freeResources.Enqueue(i);
		    }

            public void Return(T resource)
            {
                // Duplicates are not checked, so returning the same handle twice queues it twice.
                this.freeResources.Enqueue(resource.Handle);
                this.resources[resource.Handle] = default(T);
            }

            public void Validate(T resource)
            {
                // Throws when the handle is past the end of the array or the stored entry's handle
                // differs from the one passed in; a negative handle fails on the array index
                // instead.
                if (resource.Handle >= this.resources.Length ||
                    this.resources[resource.Handle].Handle != resource.Handle)
                    throw new InvalidOperationException("Invalid resource");
            }
	    }

        public struct ElevationQuery : IResource
        {
            int handle;

            public int Handle { get { return handle; } set { handle = value; } }
        }

        enum ElevationQueryStatus
        {
            Ready,
            Pending
	    };

        interface IResource
        {
            int Handle { get; set; }
        }

        Terrain terrain;
        SqliteTileCache tileCache;
        TileSource tileSource;
        Ellipsoid ellipsoid;


        BasicEffect debugEffect;
        DebugRenderer debugRenderer;
        GraphicsDevice graphicsDevice;

        /// <summary>
        /// Each thread lazily gets its own 257 * 257 = 66,049-float buffer, so concurrent queries
        /// never write into the same scratch array.
        /// </summary>
        ThreadLocal<float[]> scratchTileDataTLS = new ThreadLocal<float[]>(() => new float[257 * 257]);


        /// <summary>
        /// Sizes the handle pool and every per-query array below, so they must stay equal in
        /// length.
        /// </summary>
        const int MaxElevationQueryCount = 64;

        ResourcePool<ElevationQuery> elevationQueryPool = new ResourcePool<ElevationQuery>(MaxElevationQueryCount);
        /// <summary>
        /// Holds three doubles per query slot, 64 * 3 = 192 in all.
        /// </summary>
        double[] elevationQueryPositions = new double[MaxElevationQueryCount * 3];
        ElevationQueryStatus[] elevationQueryStatus = new ElevationQueryStatus[MaxElevationQueryCount];
        float[][] elevationQueryTileData = new float[MaxElevationQueryCount][];

        /// <summary>
        /// Stored as a WaitCallback, the delegate type that thread-pool work items take; it is set
        /// once in the constructor.
        /// </summary>
        WaitCallback elevationQueryCallback;

        /// <summary>
        /// Filled with rootTileCount * rootTileCount = 256 meshes in the constructor; FreeMesh puts
        /// meshes back for reuse.
        /// </summary>
        Queue<StaticMesh> meshCache = new Queue<StaticMesh>();
        int[] bepuTileIndices;
        int rootTileCount = 16;

        int updateCacheMissCount;

        bool isReady;
        bool showTerrain;
        bool showPhysics;

        public Terrain Terrain { get { return terrain; } private set { terrain = value; } }
        public SqliteTileCache TileCache { get { return tileCache; } private set { tileCache = value; } }
        public TileSource TileSource { get { return tileSource; } private set { tileSource = value; } }
        public Ellipsoid Ellipsoid { get { return ellipsoid; } private set { ellipsoid = value; } }


        public Planet(GraphicsDevice graphicsDevice, Ellipsoid ellipsoid )
        {
            this.graphicsDevice = graphicsDevice;
            this.ellipsoid = ellipsoid;


            // The size argument works out to 256 * 1024 * 1024 = 268,435,456. The cache must exist
            // before the tile source, which is built on it.
            tileCache = new SqliteTileCache(System.IO.Path.Combine(FileSystem.ContentRoot, "TileCache"), 256 * 1024 * 1024, 4L);
            tileSource = new TileSource(tileCache);


            terrain = new Terrain(ellipsoid);

            debugEffect = new BasicEffect(graphicsDevice);
            debugEffect.VertexColorEnabled = true;
            debugRenderer = new DebugRenderer(graphicsDevice);

            // Create static mesh pool
            for (int i = 0; i < (rootTileCount * rootTileCount); ++i)
            {
                // 9 * 9 = 81 vertices give an 8 by 8 grid of cells; at six indices per cell (two
                // triangles), that is 8 * 8 * 6 = 384 indices.
                var mesh = new StaticMesh(new Vector3[9 * 9], new int[8 * 8 * 6], new AffineTransform());

                meshCache.Enqueue(mesh);
            }

            updateCacheMissCount = 50;


            // Setup elevation query callback
            elevationQueryCallback = RunElevationQuery;

	        
	    }

        public void SetCameraPosition(Vector3D cameraPosition)
        {
        }

        public void SetViewProjection(ref MatrixD view, ref MatrixD projection, ref MatrixD cameraSpaceViewProjection)
        {
        }

        /// <summary>
        /// Runs on whatever thread invokes the callback. The state must be a QuadTreeNode, or the
        /// cast throws. Its ServiceIndex picks the tile data buffer and the status slot. The status
        /// becomes Ready only after ElevationRequest returns, so the flag follows the data write.
        /// </summary>
        void RunElevationQuery(object state)
        {
	        var quad = (QuadTreeNode)state;

            terrain.ElevationRequest(elevationQueryPositions, elevationQueryTileData[quad.ServiceIndex], quad, true);

            elevationQueryStatus[quad.ServiceIndex] = ElevationQueryStatus.Ready;
        }

        private void  FreeMesh(StaticMesh mesh)
        {
            // Gives the mesh unit scale and moves it 10,000,000 units along each axis, parking it
            // far from the origin while it waits in the pool.
            mesh.WorldTransform = new AffineTransform(Vector3.One, Quaternion.Identity, Vector3.One * 10000000);
            meshCache.Enqueue(mesh);
        }

        public void SetGroundPhysicsUpdatePosition(Vector3D updatePosition)
        {
        }

        public bool IsReady
        {
            set
            {
                terrain.IsReady = value;
            }
        }

        public bool ShowTerrain
        {
            set
            {
                terrain.Enabled = value;
            }
        }

        public bool ShowPhysics
        {
            set
            {
                terrain.showPhysics = value;
            }
        }

        public void Update()
        {
        }

	    public void Draw()
	        {
	            // Begin is called last, so the renderer stays open between frames until the next
	            // Draw.
	            DebugDrawTileTree();
                debugRenderer.Render(debugEffect);
                debugRenderer.Begin();
	        }

	        public void ClearDiskCache()
	        {
	            tileCache.ClearDatabase();
	        }

            /// <summary>
            /// Points terrain at the new server, then empties the disk database and the tile
            /// source, so tiles fetched from the previous server are dropped.
            /// </summary>
            internal void SetTileServerURL(string tileServer)
            {
                Terrain.SetTileserverPath(tileServer);
                TileCache.ClearDatabase();
                TileSource.Clear();
            }

	        private void DebugDrawTileTree()
            {
	            debugRenderer.Begin();

	            debugRenderer.End();
            }
    }
}
