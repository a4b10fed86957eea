using Alvatec.Framework;
using Alvatec.RenleLix.Atc;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using static ClipperLib.Clipper;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Singleton exposed through Instance, which only this class can set.
    /// </summary>
    internal class AirportTilesManager : VectorTilesManager
    {
        private static AirportTilesManager _instance;

        public static AirportTilesManager Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public class AirportTilesManagerException : Exception
        {
            #region Methods
            public AirportTilesManagerException(string p) { }

            #endregion
        }

        public class TesselationData
        {
            public PavementVertex[] Vertices;
            public short[] Indices;
            public int VertexCount;
            public int IndexCount;
            public int currentItem;

            public bool Valid = false;

            public ClipperLib.Clipper Clipper;
            public List<int> PointsCount;

            public void ResetExpandedLine()
            {
                currentItem = 0;
            }

            /// <summary>
            /// Appends one quad after the current VertexCount and IndexCount. The indices are
            /// offset by VertexCount, forming triangles (0,1,2) and (2,3,0). UV1.x holds −height/2
            /// on the top edge and +height/2 on the bottom edge.
            /// </summary>
            public void StartExpandedLine(float left, float top, float width, float height)
            {
                PavementVertex v0, v1, v2, v3;

                v0 = new PavementVertex
                {
                    UV = new Vector2(left, top),
                    UV1 = new Vector2(-height / 2.0f, 0.0f)
                };

                v1 = new PavementVertex
                {
                    UV = new Vector2(left + width, top),
                    UV1 = new Vector2(-height / 2.0f, 0.0f)
                };

                v2 = new PavementVertex
                {
                    UV = new Vector2(left + width, top + height),
                    UV1 = new Vector2(height / 2.0f, 0.0f)
                };

                v3 = new PavementVertex
                {
                    UV = new Vector2(left, top + height),
                    UV1 = new Vector2(height / 2.0f, 0.0f)
                };

                currentItem = 0;

                Vertices[VertexCount + 0] = v0;
                Vertices[VertexCount + 1] = v1;
                Vertices[VertexCount + 2] = v2;
                Vertices[VertexCount + 3] = v3;

                // Cast to short: a VertexCount above 32767 wraps to negative indices.
                short idx = (short)VertexCount;

                Indices[IndexCount + 0] = (short)(idx + 0);
                Indices[IndexCount + 1] = (short)(idx + 1);
                Indices[IndexCount + 2] = (short)(idx + 2);
                Indices[IndexCount + 3] = (short)(idx + 2);
                Indices[IndexCount + 4] = (short)(idx + 3);
                Indices[IndexCount + 5] = (short)(idx + 0);

                // Counts grow by 4 vertices and 6 indices per call, while currentItem is reset to
                // 0.
                VertexCount += 4;
                IndexCount += 6;
            }

            public void Recycle()
            {
                InitializeArrays();
            }

            /// <summary>
            /// Allocates fresh arrays rather than clearing them: 20000 vertices and 60000 indices,
            /// three indices per vertex.
            /// </summary>
            public void InitializeArrays()
            {
                Vertices = new PavementVertex[20000];
                Indices = new short[60000];
                VertexCount = IndexCount = currentItem = 0;
            }
        }

        public class DrawableTile
        {
            public class DrawCommand
            {
                public int DrawCommandCount = 0; public DrawCommand(int size){ }
            }

            private static float UVMultiplier;
            private static int counter = 0;
            public int uniqueId;
            public DrawCommand CurrentDrawCommands;
            public DrawCommand[] DrawCommands;
            public VertexBuffer VertexBuffer;
            public IndexBuffer IndexBuffer;

            public bool Valid = false;

            public TesselationData Data;

            #region High end colors for SDR rendering
            /// <summary>
            /// SDR variants of the PAPI red and beacon green used by the other colour fields.
            /// </summary>
            private static readonly Color PAPIRed_SDR = Color.Crimson;
            private static readonly Color BeaconGreen_SDR = Color.DarkGreen;
            #endregion

            #region Other colors
            private Color PAPIRed = Color.Red;
            private Color BeaconGreen = Color.Lime;
            #endregion

            public int realVtxCount = 0;
            public int realIdxCount = 0;

            float currentAltitude = 0.0f;  
            float currentTextureScale = 0.0f;

            public DrawableTile() { }

            #region Public methods
            public void Process(PathRenderer pathRenderer) { }

            public void PrecomputeMatrices() { }

            public void Draw(UberEffect pavementEffect, DrawType toDraw, float offset, ref bool first) { }

            public void DrawLight(float dt, UberEffect lightEffect) { }

            #region Shader methods
            void RenderPointLight(ref Vector3D position, Color color, ref Vector3D lightDirection, float glideslope, float colorScale) { }

            void RenderBeacon(ref Vector3D position, ref Vector3D lightDirection, float colorScale) { }

            /// <note>
            /// The idea behind this function is adding lights at an even distance of each other, starting from a 
            /// given position and moing torwards a specified direction.
            /// </note>
            /// <param name="fromD">Position of the first light</param>
            /// <param name="toD">Position of the last light</param>
            /// <param name="lightCount">Amount of lights to generate between <let>fromD</let> and <let>toD</let></param>
            /// <param name="color">Color of the lights</param>
            /// <param name="lightDirectionD">Direction of the lights</param>
            /// <param name="colorScale">A decimal value used to scale the color intensity</param>
            /// <param name="faceCamera">Flag to whether the lights of the vertices must face the camera in world space</param>
            /// <param name="offset">An offset value to add speed to the lights</param>
            void RenderLightRamp(ref Vector3D fromD, ref Vector3D toD, int lightCount, Color color, ref Vector3D lightDirectionD,
                                 bool bidirectional, float colorScale, bool faceCamera, ref Vector2 offset)
            {
            }
            #endregion

            #endregion

            public void Recycle() { }

            #region Private methods

            /// <summary>
            /// Marks the tile as invalid for further data processing and uploading
            /// </summary>
            void invalidate() { }

            /// <summary>
            /// Cleans up any redundant data from the object
            /// </summary>
            void recycle() { }

            #region Drawing methods

            /// <summary>
            /// Renders the Shoulders, Runways for a given tile
            /// </summary>
            void RenderRunways(PathRenderer pathRenderer, bool renderShoulders) { }

            void RenderRunwayNumbers(PathRenderer pathRenderer) { }

            void expandClipAndRenderTexturedWideLine(PathRenderer pathRenderer, Coordinate[] coords, float width, Texture2D surface) { }

            void RenderPavements(PathRenderer pathRenderer) { }

            /// <summary>
            /// Receives 2D vertices and indices, projects them to 3D, drapes them, and assigns them to a given primitive batch
            /// </summary>
            public void SubmitAndDrape(PathRenderer.DrawCommand[] commands, int commandsCount, PathRenderer.Vertex[] vertices2D, int vtxCount, short[] indices2D, int idxCount) { }

            /// <summary>
            /// Calculates the barycentric coordinates of a triangle
            /// </summary>
            /// <param name="a">First triangle position (Vector2D)</param>
            /// <param name="b">Second triangle position (Vector2D)</param>
            /// <param name="c">Third triangle position (Vector2D)</param>
            /// <param name="p">Point in triangle space to convert (Vector2D)</param>
            /// <param name="barycentric">Output barycentric coordinates (Vector3D)</param>
            void Barycentric(Vector2D a, Vector2D b, Vector2D c, Vector2D p, out Vector3D barycentric) { barycentric = default(Vector3D); }

            /// <summary>
            /// Renders the Arrow markings for a given tile
            /// </summary>
            void RenderMarkings(PathRenderer pathRenderer) { }

            static void SetStrokeStyle(PathRenderer pathRenderer, LineType lineType) { }

            #endregion

            #endregion
        }

        /// <summary>
        /// Total is the count of real draw types and equals drawTypeCount (5).
        /// </summary>
        public enum DrawType : int
        {
            Shoulder = 0,
            Pavement = 1,
            Runway = 2,
            Marking = 3,
            RunwayNumbers = 4,
            Total = 5
        }

        #region Fields
        static double IntMultiplier;
        static int MAX_TILE_BUFFER_SIZE;
        static int MAX_INVALID_TILES_COUNT;
        static float PAVEMENT_TEXT_SCALE;
        static float OTHER_TEXT_SCALE;
        static float RUNWAY_SPLIT_DISTANCE_METERS;
        static float RUNWAY_TEXTURE_REPEAT;
        static TableInterpolator distanceInterpolator;
        static TableInterpolator beaconDistanceInterpolator;
        static TableInterpolator fovInterpolator;

        #region for Vector Tiles stuff
        /// <summary>
        /// fetchQueue blocks consumers until data arrives. freeQueue holds TesselationData for
        /// reuse. uploadQueue holds tiles waiting for GPU upload.
        /// </summary>
        BlockingCollection<TesselationData> fetchQueue;
        ConcurrentQueue<TesselationData> freeQueue;
        ConcurrentQueue<DrawableTile> uploadQueue;

        #region Buffer caches
        TileCache<DrawableTile> tileCache;

        /// <summary>
        /// A cache of pre-generated float arrays used for the fetch di
        /// </summary>
        ArrayBufferPool<PavementVertex> terrainVertexCache;
        ArrayBufferPool<short> terrainIndexCache;
        VertexBufferPool<PavementVertex> vertexBufferCache;
        IndexBufferPool indexBufferCache;
        #endregion
        #endregion

        #region for texts and lights
        private TextRenderer textRenderer;
        private Texture2D runwayDesignationFontTexture;

        #endregion

        private QuadBatch lightQuadBatch;
        private uint timeMs;

        int runwayDesignationTypeFace;
        int runwayDesignationFont;
        private ConcurrentQueue<Exception> threadException;
        private const int drawTypeCount = 5;
        /// <summary>
        /// Draw order: pavement first, then runways, then shoulders after runways, then markings,
        /// with runway numbers last so they sit on top.
        /// </summary>
        DrawType[] orders = new[]{
            DrawType.Pavement,
            DrawType.Runway,
            DrawType.Shoulder,
            DrawType.Marking,
            DrawType.RunwayNumbers
        };
        private KeyboardState previousKeyboardState;
        #endregion

        private void LoadRunwayDesignationFont(){
        }

        private void StartFetchWorker()
        {

        }

        private void UploadData(){ }

        public void RenderTiles(float dt, UberEffect boundaryEffect, UberEffect pavementEffect, bool inside){}
        public void RenderLights(float dt, UberEffect lightEffect){}
    }
}
