using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using MapControl;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Utils;
using LZ4;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Single shared instance; the constructor is private, so only this class can create it.
	/// </summary>
	internal class MapTilesManager : ITileCallback
	{
		/// <summary>
		/// Nested tile manager; MapTilesManager holds two of these, one for aviation data and one
		/// for administrative boundaries.
		/// </summary>
		private class VectorMapTilesManager : VectorTilesManager
		{
			/// <summary>
			/// ConcurrentQueue lets one thread enqueue tiles while another dequeues them without
			/// extra locking.
			/// </summary>
			private ConcurrentQueue<MapTile> uploadQueue;

			private TileCache<MapTile> tileCache;

			/// <summary>
			/// BlockingCollection makes a consumer's Take wait until a request is added, so a
			/// worker can block instead of spinning.
			/// </summary>
			private BlockingCollection<FetchingMapTile> fetchQueue;

			/// <summary>
			/// Holds FetchingMapTile objects in a thread-safe queue so they can be reused between
			/// requests.
			/// </summary>
			private ConcurrentQueue<FetchingMapTile> freeQueue;

			private KeyboardState previousKeyboardState;

			/// <summary>
			/// Holds exceptions in a thread-safe queue so they can be read on a different thread
			/// from the one that queued them.
			/// </summary>
			private ConcurrentQueue<Exception> threadException;

			public void Render3D(ShadingData shadingData, ref MapControl.MapSettings settings)
			{
			}

			public void Render2D(RenderingContext context, ref MapControl.MapSettings settings)
			{
			}

			private void StartFetchWorker()
			{
			}

			public void Update(float dt)
			{
			}

			public void UploadTiles()
			{
			}

			public void FindNearbyItems(Vector3D position, double radius, List<uint> results)
			{
			}

			public void FindVisibleItems(List<uint> results)
			{
			}

			private void FetchWorker()
			{
			}
		}

		public class MapTile
		{
			/// <summary>
			/// Each flag is a distinct power of two, so any combination can be OR-ed into one byte
			/// of attribs and tested with a bitwise AND. The six flags use bits 1 to 32, which
			/// leaves 64 and 128 free.
			/// </summary>
			private static readonly byte SelectedFlag = 1;

			private static readonly byte TopItemFlag = 2;

			private static readonly byte HideItemFlag = 4;

			private static readonly byte HasATCFlag = 8;

			private static readonly byte HasAPPFlag = 16;

			private static readonly byte OutsideRegionFlag = 32;

			/// <summary>
			/// Lock object for this tile; it is public so that other classes can synchronize on the
			/// same tile.
			/// </summary>
			public object Mutex = new object();

			public bool Valid;

			public double TileLat;

			public double TileLon;

			public double TileSize;

			private uint[] ids = null;

			/// <summary>
			/// One byte of flag bits per item, combined from the flag constants above.
			/// </summary>
			private byte[] attribs = null;

			private char[] text = null;

			/// <summary>
			/// Each Offset marks a Start and Length span for one item's characters within text.
			/// </summary>
			private Offset[] textOffsets = null;

			private int[] itemTypes = null;

			private VertexBuffer VertexBuffer;

			private IndexBuffer IndexBuffer;

			private int itemCount;

			private int currentItem;

			private int currentTextOffset;

			private StringBuilder stringBuffer;

			public static readonly Dictionary<IconType, string> IconTypeToGlyph;

			private Matrix worldViewProjection = Matrix.Identity;

			private double vhMagnitudeSquared = 0.0;

			private LineGeometryContext lineGeometryContext;

			private double altitudeAtLoad;

			private long lastSettingsVersion;

			private int itemCountInLayer;

			private float itemsAlpha;

			public static readonly Color SELECTED_ITEM_COLOR;

			private static int airportFont;

			public MapTile()
			{
			}

			public void Process()
			{
			}

			public void Recycle()
			{
			}

			public void RecycleVectors()
			{
			}

			private void PrecomputeTileCenter()
			{
			}

			public void PrecomputeMatrices(ShadingData shadingData)
			{
			}

			public void FillAttribs(List<IWaypoint> waypointsToSelect, IWaypoint selectedItem, ref MapControl.MapSettings settings)
			{
			}

			public void TransformItems()
			{
			}

			private void CountItems()
			{
			}

			public void SearchItems(Vector3D position, double radius, List<uint> results)
			{
			}

			private void LoadItems()
			{
			}

			private void LoadMapItems()
			{
			}

			public void RenderMapItems(RenderingContext context)
			{
			}

			private void RenderMapItem(RenderingContext context, int arrayPos, bool selected = false)
			{
			}

			public static void RenderWaypoint(RenderingContext context, Vector2 screenPos, IconType iconType, int iconFontSize, StringBuilder text, Color iconColor, Color textColor)
			{
			}

			private void RenderVectors(LineGeometryContext lineGeometryContext, ref MapControl.MapSettings settings)
			{
			}

			private void Draw(LineGeometryContext.DrawCommand[] drawCommands, int drawCommandCount, LineGeometryContext.Vertex[] vertices, int vertexCount, short[] indices, int indexCount)
			{
			}

			public void DrawVectors(long settingsVersion)
			{
			}

			public static void RenderAirport(RenderingContext context, Vector2 screenPos, StringBuilder stringBuilder, uint id, Color iconColor, Color textColor)
			{
			}
		}

		/// <summary>
		/// Lightweight request record that a fetch worker takes from fetchQueue.
		/// </summary>
		private class FetchingMapTile
		{
			public bool Valid;

			public void Initialize(TileKey key)
			{
			}
		}

		private class MapTilesManagerException : Exception
		{
			public MapTilesManagerException()
			{
			}

			public MapTilesManagerException(string message)
				: base(message)
			{
			}

			public MapTilesManagerException(string message, Exception innerException)
				: base(message, innerException)
			{
			}
		}

		/// <summary>
		/// A span within a shared array: Start is the first index and Length is the count. For
		/// example, Start 4 and Length 3 covers indices 4, 5 and 6.
		/// </summary>
		public struct Offset
		{
			public int Start;

			public int Length;
		}

		/// <summary>
		/// Compares waypoints by their distance from a fixed reference position given in radians.
		/// </summary>
		private class WaypointDistanceComparer : IComparer<IWaypoint>
		{
			private readonly double lat;

			private readonly double lon;

			public WaypointDistanceComparer(double latRad, double lonRad)
			{
			}
		}

		public static readonly int MAX_TILE_BUFFER_SIZE;

		public static readonly int MAX_INVALID_TILES_COUNT;

		/// <summary>
		/// Size of lineGeometryContextPool; at most 20 contexts are pooled.
		/// </summary>
		private readonly int LineGeometryContextPoolSize = 20;

		private VectorMapTilesManager aviationTilesManager;

		private VectorMapTilesManager adminTilesManager;

		private static MapTilesManager _instance;

		/// <summary>
		/// Pools of array buffers that tiles can rent from and return to, so tile arrays are reused
		/// rather than reallocated.
		/// </summary>
		private ArrayBufferPool<char> textCache;

		private ArrayBufferPool<Offset> textOffsetsCache;

		private ArrayBufferPool<int> itemTypeCache;

		private ArrayBufferPool<uint> idCache;

		private ArrayBufferPool<byte> attribsCache;

		private IndexBufferPool indexBufferCache;

		private int imageGlyphFont;

		private int imageGlyphFontSmall;

		private GraphicsDevice graphicsDevice;

		private LineGeometryContext worldLineGeometryContext;

		private Effect lineEffect;

		/// <summary>
		/// BlockingCollection makes a caller wait for a free context when the pool is empty instead
		/// of creating a new one.
		/// </summary>
		private BlockingCollection<LineGeometryContext> lineGeometryContextPool;

		/// <summary>
		/// Version counter for the settings; the tile's DrawVectors takes a version and records
		/// lastSettingsVersion, so the two can be compared.
		/// </summary>
		private long settingsVersion;

		private MapControl.MapSettings _settings;

		public object SelectedItem = null;

		private List<IWaypoint> flightPlan;

		private float lastAspectRatio;

		private int touchAreaDp;

		private List<IWaypoint> waypointsFound;

		private Viewport savedViewport;

		private float opacity = 0f;

		private List<uint> visibleItems;

		private Matrix currentCamViewProjection;

		private StringBuilder nameBuilder;

		private double splitDistanceFactor = 0.0;

		private int maxLevel;

		private double[] tileSizes;

		private int rootTileCount;

		private BoundingFrustumD frustum = new BoundingFrustumD();

		/// <summary>
		/// Queue of containment results, allocated once and reused across updates.
		/// </summary>
		private Queue<ContainmentType> tileContainmentQueue = new Queue<ContainmentType>();

		private bool updateDrawableTiles = true;

		private KeyboardState previousKeyboardState;

		private bool showDebugTiles = false;

		private Alvatec.InfiniteRunway.Core.OrbitCamera camera;

		private ShadingData shadingData;

		/// <summary>
		/// Set only from inside this class; callers get the shared instance.
		/// </summary>
		public static MapTilesManager Instance { get; private set; }

		public MapControl.MapSettings Settings
		{
			set
			{
			}
		}

		public Alvatec.InfiniteRunway.Core.OrbitCamera Camera
		{
			set
			{
			}
		}

		public void Update(float dt, Rectangle bounds, Alvatec.InfiniteRunway.Core.OrbitCamera camera)
		{
		}

		public void UpdateTransform()
		{
		}

		public void FindNearbyItems(Vector3D world, double radiusMeter, List<uint> results)
		{
		}

		public void FindVisibleItems(List<uint> results)
		{
		}

		/// <summary>
		/// Private constructor, so instances come only from within this class.
		/// </summary>
		private MapTilesManager()
		{
		}

		private void GraphicsDevice_DeviceReset(object sender, EventArgs e)
		{
		}

		protected void LoadContent()
		{
		}

		public void AddVisibleTiles(List<TileKey> visibleTiles)
		{
		}

		public void StartRender(RenderingContext context, Rectangle bounds, Alvatec.InfiniteRunway.Core.OrbitCamera camera, float opacity, out LineGeometryContext lineGeometryContext)
		{
		}

		public void RenderRunwayNumbers(RenderingContext context)
		{
		}

		public void EndRender(RenderingContext context)
		{
		}

		private void RenderBackground(Color color)
		{
		}

		public void RenderMapItem(RenderingContext context, LineGeometryContext lineGeometryContext, object selectedItem, int altitude = 0)
		{
		}

		private void RenderRunwayAndApproach(RenderingContext context, LineGeometryContext lineGeometryContext, AirportDefinition ap)
		{
		}

		private void Draw(LineGeometryContext.DrawCommand[] drawCommands, int drawCommandCount, LineGeometryContext.Vertex[] vertices, int vertexCount, short[] indices, int indexCount)
		{
		}

		private void TileKeyToTileSize(TileKey tileKey)
		{
		}

		public double SplitDistanceFactor
		{
			set
			{
			}
		}

		public int MaxLevel
		{
			set
			{
			}
		}

		public void InitTerrain(int rootTileCount)
		{
		}

		private static void TransformPlane(PlaneD plane, ref MatrixD inverseTransform, out PlaneD transformedPlane)
		{
		}

		private void SetViewProjection(ref MatrixD view, ref MatrixD projection, ref MatrixD cameraSpaceViewProjection)
		{
		}

		private void DrawDebugTiles(RenderingContext context, LineGeometryContext lineGeometryContext, List<TileKey> tiles)
		{
		}

		public void DrawTerrain(RenderingContext context, LineGeometryContext lineGeometryContext)
		{
		}

		public bool Ready { get; private set; }
	}
}
