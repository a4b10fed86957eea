using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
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

			/// <summary>
			/// Tiles asked of the fetch worker and not yet back, so each is asked once.
			/// </summary>
			private HashSet<TileKey> requestedTiles = new HashSet<TileKey>();

			public VectorMapTilesManager(VectorTileFetcher tileSampler) : base(tileSampler, MAX_INVALID_TILES_COUNT)
			{
				uploadQueue = new ConcurrentQueue<MapTile>();
				tileCache = new TileCache<MapTile>(MAX_TILE_BUFFER_SIZE, 1);
				fetchQueue = new BlockingCollection<FetchingMapTile>();
				freeQueue = new ConcurrentQueue<FetchingMapTile>();
				threadException = new ConcurrentQueue<Exception>();
				StartFetchWorker();
			}

			public override bool IsReady()
			{
				return fetchQueue.Count == 0 && uploadQueue.IsEmpty;
			}

			/// <summary>
			/// True when the tile is at hand; otherwise it is asked of the fetch worker.
			/// </summary>
			protected override bool FetchData(TileKey key)
			{
				if (tileCache.Read(key, out MapTile tile))
				{
					return true;
				}

				lock (requestedTiles)
				{
					if (requestedTiles.Add(key))
					{
						if (!freeQueue.TryDequeue(out FetchingMapTile request))
						{
							request = new FetchingMapTile();
						}
						request.Initialize(key);
						fetchQueue.Add(request);
					}
				}
				return false;
			}

			public void Render3D(ShadingData shadingData, ref MapControl.MapSettings settings)
			{
				foreach (TileKey key in visibleTiles)
				{
					if (tileCache.Read(key, out MapTile tile))
					{
						tile.DrawVectors(Instance.settingsVersion);
					}
				}
			}

			public void Render2D(RenderingContext context, ref MapControl.MapSettings settings)
			{
				foreach (TileKey key in visibleTiles)
				{
					if (tileCache.Read(key, out MapTile tile))
					{
						tile.FillAttribs(null, Instance.SelectedItem as IWaypoint, ref settings);
						tile.RenderMapItems(context);
					}
				}
			}

			private void StartFetchWorker()
			{
				var thread = new System.Threading.Thread(FetchWorker);
				thread.IsBackground = true;
				thread.Start();
			}

			public void Update(float dt)
			{
				if (threadException.TryDequeue(out Exception exception))
				{
					throw new MapTilesManagerException("Map tile fetch failed", exception);
				}
				UploadTiles();
			}

			public void UploadTiles()
			{
				while (uploadQueue.TryDequeue(out MapTile tile))
				{
					tileCache.Write(tile.Key, ref tile);
					lock (requestedTiles)
					{
						requestedTiles.Remove(tile.Key);
					}
				}
			}

			public void FindNearbyItems(Vector3D position, double radius, List<uint> results)
			{
				foreach (TileKey key in visibleTiles)
				{
					if (tileCache.Read(key, out MapTile tile))
					{
						tile.SearchItems(position, radius, results);
					}
				}
			}

			public void FindVisibleItems(List<uint> results)
			{
			}

			/// <summary>
			/// Loads the asked tiles one after the other; a tile the fetcher cannot give is marked
			/// invalid and not asked again.
			/// </summary>
			private void FetchWorker()
			{
				var data = new VectorTile[1];
				foreach (FetchingMapTile request in fetchQueue.GetConsumingEnumerable())
				{
					try
					{
						if (tileSampler.Fetch(request.Key, data))
						{
							var tile = new MapTile { Key = request.Key, Data = data[0] };
							tile.Process();
							uploadQueue.Enqueue(tile);
						}
						else
						{
							Invalidate(request.Key);
							lock (requestedTiles)
							{
								requestedTiles.Remove(request.Key);
							}
						}
					}
					catch (Exception e)
					{
						threadException.Enqueue(e);
					}
					freeQueue.Enqueue(request);
				}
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

			public TileKey Key;

			public VectorTile Data;

			/// <summary>
			/// World positions of the items, and the polylines of the vector layer.
			/// </summary>
			private Vector3D[] positions;

			private List<Vector3D[]> vectors;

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

			static MapTile()
			{
				SELECTED_ITEM_COLOR = Theme.SelectedMapItemColor;
				IconTypeToGlyph = new Dictionary<IconType, string>
				{
					{ IconType.FixTriangle, Theme.Glyphs.Fix },
					{ IconType.NonToweredAirport, Theme.Glyphs.AirportOutline },
					{ IconType.ToweredAirport, Theme.Glyphs.Airport },
					{ IconType.NDB, Theme.Glyphs.NDB },
					{ IconType.VOR, Theme.Glyphs.VOR }
				};
			}

			public MapTile()
			{
			}

			/// <summary>
			/// Decodes the items and vectors of Data; runs on the fetch worker.
			/// </summary>
			public void Process()
			{
				LoadItems();
				Valid = true;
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

			/// <summary>
			/// Hides the navaids, fixes and uncontrolled airports the settings leave out and marks
			/// the item named like the selected waypoint.
			/// </summary>
			public void FillAttribs(List<IWaypoint> waypointsToSelect, IWaypoint selectedItem, ref MapControl.MapSettings settings)
			{
				for (int i = 0; i < itemCount; i++)
				{
					var type = (IconType)itemTypes[i];
					bool hide = (!settings.ShowNavaids && (type == IconType.NDB || type == IconType.VOR)) ||
						(!settings.ShowFixes && type == IconType.FixTriangle) ||
						(settings.HideUncontrolledAirports && type == IconType.NonToweredAirport);
					bool selected = selectedItem != null && selectedItem.ICAO != null &&
						new string(text, textOffsets[i].Start, textOffsets[i].Length) == selectedItem.ICAO;
					attribs[i] = (byte)((attribs[i] & TopItemFlag) | (hide ? HideItemFlag : 0) | (selected ? SelectedFlag : 0));
				}
			}

			public void TransformItems()
			{
			}

			private void CountItems()
			{
				itemCount = Data.Layers != null && Data.Layers.Length > (int)VectorLayer.Layers.MapItems && Data.Layers[(int)VectorLayer.Layers.MapItems].AttributeOffsets != null ?
					Data.Layers[(int)VectorLayer.Layers.MapItems].AttributeOffsets.Length : 0;
			}

			/// <summary>
			/// Adds the ids of the shown items within radius meters of the world position.
			/// </summary>
			public void SearchItems(Vector3D position, double radius, List<uint> results)
			{
				for (int i = 0; i < itemCount; i++)
				{
					if ((attribs[i] & HideItemFlag) == 0 && Vector3D.Distance(positions[i], position) < radius)
					{
						results.Add(ids[i]);
					}
				}
			}

			private void LoadItems()
			{
				CountItems();
				ids = new uint[itemCount];
				attribs = new byte[itemCount];
				itemTypes = new int[itemCount];
				textOffsets = new Offset[itemCount];
				positions = new Vector3D[itemCount];
				vectors = new List<Vector3D[]>();
				stringBuffer = new StringBuilder();
				LoadMapItems();
				text = stringBuffer.ToString().ToCharArray();
			}

			/// <summary>
			/// Walks the features of the map item and map vector layers. A feature's vertices are
			/// offsets from the tile centre on its cube face, in units of 1/Multiplier; an item is
			/// one marker with its id, name, icon type and top level flag, a vector a polyline.
			/// </summary>
			private void LoadMapItems()
			{
				double halfTile = 0.5 / (1 << Key.Level);
				var points = new List<Vector3D>();
				for (int layerId = (int)VectorLayer.Layers.MapItems; layerId <= (int)VectorLayer.Layers.MapVectors && Data.Layers != null && layerId < Data.Layers.Length; layerId++)
				{
					VectorLayer layer = Data.Layers[layerId];
					uint commandIndex = 0, vertexIndex = 0, attributeIndex = 0;
					for (int a = 0; layer.AttributeOffsets != null && a < layer.AttributeOffsets.Length; a++)
					{
						points.Clear();
						for (uint i = commandIndex; i < commandIndex + layer.CommandOffsets[a]; i++)
						{
							if (layer.Commands[i] == VectorLayer.CommandType.ClosePath)
							{
								points.Add(points[0]);
								continue;
							}
							Geodesy.CubefaceToWorld(Ellipsoid.Default, Key.Face,
								layer.Vertices[vertexIndex] / (double)Data.Multiplier + Data.U + halfTile,
								layer.Vertices[vertexIndex + 1] / (double)Data.Multiplier + Data.V + halfTile, 0, out Vector3D point);
							points.Add(point);
							vertexIndex += 2;
						}
						commandIndex += layer.CommandOffsets[a];

						if (layerId == (int)VectorLayer.Layers.MapItems)
						{
							string name = Convert.ToString(GetAttribute(ref layer, attributeIndex, layer.AttributeOffsets[a], Alvatec.Framework.VectorDataAttribute.Name) ?? GetAttribute(ref layer, attributeIndex, layer.AttributeOffsets[a], Alvatec.Framework.VectorDataAttribute.Text));
							ids[a] = Convert.ToUInt32(GetAttribute(ref layer, attributeIndex, layer.AttributeOffsets[a], Alvatec.Framework.VectorDataAttribute.Id) ?? 0u);
							itemTypes[a] = Convert.ToInt32(GetAttribute(ref layer, attributeIndex, layer.AttributeOffsets[a], Alvatec.Framework.VectorDataAttribute.IconType) ?? 0);
							attribs[a] = Convert.ToBoolean(GetAttribute(ref layer, attributeIndex, layer.AttributeOffsets[a], Alvatec.Framework.VectorDataAttribute.IsTopLevel) ?? false) ? TopItemFlag : (byte)0;
							positions[a] = points.Count > 0 ? points[0] : Vector3D.Zero;
							textOffsets[a] = new Offset { Start = stringBuffer.Length, Length = name.Length };
							stringBuffer.Append(name);
						}
						else if (points.Count > 1)
						{
							vectors.Add(points.ToArray());
						}
						attributeIndex += layer.AttributeOffsets[a];
					}
				}
			}

			/// <summary>
			/// The value of the attribute among the key and value index pairs of one feature, or
			/// null.
			/// </summary>
			private static object GetAttribute(ref VectorLayer layer, uint start, uint count, Alvatec.Framework.VectorDataAttribute attribute)
			{
				for (uint i = start; i < start + count; i += 2)
				{
					if (layer.AttributeKeys[(int)layer.Attributes[i]] == (byte)attribute)
					{
						return layer.AttributeValues[(int)layer.Attributes[i + 1]];
					}
				}
				return null;
			}

			public void RenderMapItems(RenderingContext context)
			{
				for (int i = 0; i < itemCount; i++)
				{
					if ((attribs[i] & HideItemFlag) == 0)
					{
						RenderMapItem(context, i, (attribs[i] & SelectedFlag) != 0);
					}
				}
			}

			private void RenderMapItem(RenderingContext context, int arrayPos, bool selected = false)
			{
				Vector2 screenPos = Instance.ToMap(positions[arrayPos], out float itemOpacity);
				if (itemOpacity <= 0)
				{
					return;
				}
				stringBuffer.Clear();
				stringBuffer.Append(text, textOffsets[arrayPos].Start, textOffsets[arrayPos].Length);
				var type = (IconType)itemTypes[arrayPos];
				Color color = selected ? SELECTED_ITEM_COLOR : type == IconType.ToweredAirport ? Theme.ControlledAirportColor : type == IconType.NonToweredAirport ? Theme.UncontrolledAirportColor :
					type == IconType.VOR ? Theme.VORItemColor : type == IconType.NDB ? Theme.NDBColor : Theme.FixColor;
				context.PushOpacity(itemOpacity);
				if (type == IconType.ToweredAirport || type == IconType.NonToweredAirport)
				{
					RenderAirport(context, screenPos, stringBuffer, ids[arrayPos], color, Color.White);
				}
				else
				{
					RenderWaypoint(context, screenPos, type, 10, stringBuffer, color, Color.White);
				}
				context.Pop();
			}

			/// <summary>
			/// Draws the icon centred on the point and the text under it.
			/// </summary>
			public static void RenderWaypoint(RenderingContext context, Vector2 screenPos, IconType iconType, int iconFontSize, StringBuilder text, Color iconColor, Color textColor)
			{
				int iconFont = UIUtils.GetFontForCurrentDpi(Theme.DefaultGlyphFontFamily, iconFontSize);
				string glyph = IconTypeToGlyph[iconType];
				Vector2 iconSize = context.MeasureString(iconFont, glyph);
				context.DrawString(glyph, screenPos.X - iconSize.X / 2, screenPos.Y - iconSize.Y / 2, iconFont, iconColor);
				if (text != null && text.Length > 0)
				{
					int textFont = UIUtils.GetFontForCurrentDpi("SegoeWP", iconFontSize);
					Vector2 textSize = context.MeasureString(textFont, text);
					context.DrawString(text, screenPos.X - textSize.X / 2, screenPos.Y + iconSize.Y / 2, textFont, textColor);
				}
			}

			/// <summary>
			/// Strokes the polylines of the tile; airspace boundaries are left out when the settings
			/// hide airspaces.
			/// </summary>
			private void RenderVectors(LineGeometryContext lineGeometryContext, ref MapControl.MapSettings settings)
			{
				if (settings.HideAirspaces)
				{
					return;
				}
				lineGeometryContext.Save();
				lineGeometryContext.SetWidth(1);
				lineGeometryContext.SetOutlineWidth(0);
				lineGeometryContext.SetColor(Theme.CoastlineColor);
				lineGeometryContext.BeginLine();
				foreach (Vector3D[] vector in vectors)
				{
					lineGeometryContext.MoveTo(vector[0].X, vector[0].Y, vector[0].Z);
					for (int i = 1; i < vector.Length; i++)
					{
						lineGeometryContext.LineTo(vector[i].X, vector[i].Y, vector[i].Z);
					}
				}
				lineGeometryContext.Stroke();
				lineGeometryContext.Restore();
			}

			private void Draw(LineGeometryContext.DrawCommand[] drawCommands, int drawCommandCount, LineGeometryContext.Vertex[] vertices, int vertexCount, short[] indices, int indexCount)
			{
			}

			public void DrawVectors(long settingsVersion)
			{
				lastSettingsVersion = settingsVersion;
				RenderVectors(Instance.worldLineGeometryContext, ref Instance._settings);
			}

			public static void RenderAirport(RenderingContext context, Vector2 screenPos, StringBuilder stringBuilder, uint id, Color iconColor, Color textColor)
			{
				RenderWaypoint(context, screenPos, IconType.ToweredAirport, 12, stringBuilder, iconColor, textColor);
			}
		}

		/// <summary>
		/// Lightweight request record that a fetch worker takes from fetchQueue.
		/// </summary>
		private class FetchingMapTile
		{
			public bool Valid;

			public TileKey Key;

			public void Initialize(TileKey key)
			{
				Key = key;
				Valid = true;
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
				lat = latRad;
				lon = lonRad;
			}

			public int Compare(IWaypoint x, IWaypoint y)
			{
				return Geodesy.Distance(Ellipsoid.Default, lat, lon, x.Location.LatitudeRad, x.Location.LongitudeRad)
					.CompareTo(Geodesy.Distance(Ellipsoid.Default, lat, lon, y.Location.LatitudeRad, y.Location.LongitudeRad));
			}
		}

		public static readonly int MAX_TILE_BUFFER_SIZE = 256;

		public static readonly int MAX_INVALID_TILES_COUNT = 1024;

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
		/// The map's view and projection, the camera's world position and the control's bounds
		/// they were made for, and the context the flushed lines are drawn with.
		/// </summary>
		private MatrixD viewProjection;

		private Vector3D cameraPosition;

		private Rectangle bounds;

		private RenderingContext renderingContext;

		/// <summary>
		/// Set only from inside this class; callers get the shared instance.
		/// </summary>
		public static MapTilesManager Instance
		{
			get
			{
				return _instance ?? (_instance = new MapTilesManager());
			}
		}

		/// <summary>
		/// World positions relative to the camera, the transform given to the line geometry.
		/// </summary>
		public MatrixD CameraSpaceWorldD { get; private set; }

		public MapControl.MapSettings Settings
		{
			set
			{
				_settings = value;
				settingsVersion++;
			}
		}

		public Alvatec.InfiniteRunway.Core.OrbitCamera Camera
		{
			set
			{
				camera = value;
			}
		}

		public void Update(float dt, Rectangle bounds, Alvatec.InfiniteRunway.Core.OrbitCamera camera)
		{
			this.bounds = bounds;
			this.camera = camera;
			UpdateTransform();
			aviationTilesManager?.Update(dt);
			adminTilesManager?.Update(dt);
		}

		/// <summary>
		/// The view is the inverse of the camera's transform; the projection has a vertical field
		/// of view of 45 degrees, the control's aspect, and depth from half the camera's altitude
		/// to past the far side of the earth.
		/// </summary>
		public void UpdateTransform()
		{
			MatrixD cameraTransform = camera.Transform;
			cameraPosition = new Vector3D(cameraTransform.M41, cameraTransform.M42, cameraTransform.M43);
			MatrixD view = MatrixD.Invert(cameraTransform);
			MatrixD.CreatePerspectiveFieldOfView(MathHelperD.PiOver4, (double)bounds.Width / Math.Max(1, bounds.Height), camera.Altitude / 2, camera.Altitude + 2 * Ellipsoid.Default.MeanRadius, out MatrixD projection);
			CameraSpaceWorldD = MatrixD.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -cameraPosition.Z);
			MatrixD cameraSpaceViewProjection = MatrixD.CreateTranslation(cameraPosition.X, cameraPosition.Y, cameraPosition.Z) * view * projection;
			SetViewProjection(ref view, ref projection, ref cameraSpaceViewProjection);
		}

		/// <summary>
		/// Where a world position shows in the control; opacity fades from 1 to 0 as the position
		/// nears the horizon and is 0 beyond it or behind the camera.
		/// </summary>
		public Vector2 ToMap(Vector3D world, out float opacity)
		{
			MatrixD m = viewProjection;
			double x = world.X * m.M11 + world.Y * m.M21 + world.Z * m.M31 + m.M41;
			double y = world.X * m.M12 + world.Y * m.M22 + world.Z * m.M32 + m.M42;
			double w = world.X * m.M14 + world.Y * m.M24 + world.Z * m.M34 + m.M44;
			double facing = Vector3D.Dot(Vector3D.Normalize(cameraPosition - world), Vector3D.Normalize(world));
			opacity = w > 0 ? (float)MathHelperD.Clamp(facing * 10, 0, 1) : 0;
			return new Vector2((float)(bounds.X + (x / w + 1) * 0.5 * bounds.Width), (float)(bounds.Y + (1 - y / w) * 0.5 * bounds.Height));
		}

		/// <summary>
		/// Latitude and longitude in degrees, on the ellipsoid.
		/// </summary>
		public Vector2 ToMap(double latitude, double longitude, out float opacity)
		{
			Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(latitude), MathHelperD.ToRadians(longitude), 0, out Vector3D world, out Vector3D normal);
			return ToMap(world, out opacity);
		}

		public Vector2 ToMap(Coordinate location, out float opacity)
		{
			return ToMap(location.Latitude, location.Longitude, out opacity);
		}

		public Vector2 ToScreen(Coordinate location)
		{
			return ToMap(location, out float opacity);
		}

		/// <summary>
		/// The point of the ellipsoid under a point of the control. Off the earth it is the point
		/// of the earth's outline nearest the ray, and false is returned.
		/// </summary>
		public bool FromMap(int x, int y, out Vector3D world)
		{
			MatrixD inverse = MatrixD.Invert(viewProjection);
			double nx = (x - bounds.X) * 2.0 / bounds.Width - 1;
			double ny = 1 - (y - bounds.Y) * 2.0 / bounds.Height;
			double w = nx * inverse.M14 + ny * inverse.M24 + inverse.M34 + inverse.M44;
			var far = new Vector3D((nx * inverse.M11 + ny * inverse.M21 + inverse.M31 + inverse.M41) / w,
				(nx * inverse.M12 + ny * inverse.M22 + inverse.M32 + inverse.M42) / w,
				(nx * inverse.M13 + ny * inverse.M23 + inverse.M33 + inverse.M43) / w);

			// In units of the ellipsoid's axes the ellipsoid is the unit sphere.
			double a = Ellipsoid.Default.SemiMajorAxis, b = Ellipsoid.Default.SemiMinorAxis;
			var origin = new Vector3D(cameraPosition.X / a, cameraPosition.Y / a, cameraPosition.Z / b);
			var direction = new Vector3D((far.X - cameraPosition.X) / a, (far.Y - cameraPosition.Y) / a, (far.Z - cameraPosition.Z) / b);
			double qa = Vector3D.Dot(direction, direction), qb = 2 * Vector3D.Dot(origin, direction), qc = Vector3D.Dot(origin, origin) - 1;
			double discriminant = qb * qb - 4 * qa * qc;
			Vector3D hit = origin + direction * (discriminant < 0 ? -qb / (2 * qa) : (-qb - Math.Sqrt(discriminant)) / (2 * qa));
			if (discriminant < 0)
			{
				hit.Normalize();
			}
			world = new Vector3D(hit.X * a, hit.Y * a, hit.Z * b);
			return discriminant >= 0;
		}

		public void FindNearbyItems(Vector3D world, double radiusMeter, List<uint> results)
		{
			aviationTilesManager?.FindNearbyItems(world, radiusMeter, results);
		}

		/// <summary>
		/// The items within the camera's altitude of the ground under the control's centre, about
		/// the ground the control shows.
		/// </summary>
		public void FindVisibleItems(List<uint> results)
		{
			FromMap(bounds.Center.X, bounds.Center.Y, out Vector3D center);
			FindNearbyItems(center, camera.Altitude, results);
		}

		/// <summary>
		/// Private constructor, so instances come only from within this class. The map's vector
		/// tiles come through the aviation data's tile fetchers.
		/// </summary>
		private MapTilesManager()
		{
			nameBuilder = new StringBuilder();
			visibleItems = new List<uint>();
			worldLineGeometryContext = new LineGeometryContext();
			MaxLevel = 14;
			SplitDistanceFactor = 1;
			InitTerrain(6);

			var aviationData = Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance?.AviationDataManager;
			if (aviationData != null && aviationData.VectorAviationTileFetcher != null)
			{
				aviationTilesManager = new VectorMapTilesManager(aviationData.VectorAviationTileFetcher);
				adminTilesManager = new VectorMapTilesManager(aviationData.VectorAdminTileFetcher);
			}
		}

		private void GraphicsDevice_DeviceReset(object sender, EventArgs e)
		{
		}

		protected void LoadContent()
		{
		}

		public void AddVisibleTiles(List<TileKey> visibleTiles)
		{
			aviationTilesManager?.AddVisibleTiles(visibleTiles);
			adminTilesManager?.AddVisibleTiles(visibleTiles);
		}

		/// <summary>
		/// True when both tilesets hold the four tiles (or know them to be missing).
		/// </summary>
		public bool LoadTiles(TileKey tile1, TileKey tile2, TileKey tile3, TileKey tile4)
		{
			return (aviationTilesManager == null || aviationTilesManager.LoadTiles(tile1, tile2, tile3, tile4)) &
				(adminTilesManager == null || adminTilesManager.LoadTiles(tile1, tile2, tile3, tile4));
		}

		public bool IsReady()
		{
			return (aviationTilesManager == null || aviationTilesManager.IsReady()) && (adminTilesManager == null || adminTilesManager.IsReady());
		}

		/// <summary>
		/// Draws the earth and the vectors of the visible tiles, and hands out the line geometry
		/// the control adds its own lines to; EndRender draws them.
		/// </summary>
		public void StartRender(RenderingContext context, Rectangle bounds, Alvatec.InfiniteRunway.Core.OrbitCamera camera, float opacity, out LineGeometryContext lineGeometryContext)
		{
			renderingContext = context;
			this.opacity = opacity;
			this.bounds = bounds;
			this.camera = camera;
			UpdateTransform();
			context.PushOpacity(opacity);
			RenderBackground(Theme.LightBlueColor);
			DrawTerrain(context, worldLineGeometryContext);
			adminTilesManager?.Render3D(shadingData, ref _settings);
			aviationTilesManager?.Render3D(shadingData, ref _settings);
			lineGeometryContext = worldLineGeometryContext;
		}

		/// <summary>
		/// Draws the runway end names of the airports in view.
		/// </summary>
		public void RenderRunwayNumbers(RenderingContext context)
		{
			if (!_settings.ShowRunwayNumbers)
			{
				return;
			}
			var airports = Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.AviationDataManager.AirportDefinitions;
			int font = UIUtils.GetFontForCurrentDpi("SegoeWP", 10);
			visibleItems.Clear();
			FindVisibleItems(visibleItems);
			foreach (uint id in visibleItems)
			{
				if (id < airports.AirportCount)
				{
					foreach (RunwayDefinition runway in airports.GetAirportFromId((int)id).Runways)
					{
						foreach (RunwayEndDefinition end in runway.RunwayEnds)
						{
							Vector2 position = ToMap(end.Location, out float endOpacity);
							if (endOpacity > 0)
							{
								context.DrawString(end.Identifier, position.X, position.Y, font, Color.White);
							}
						}
					}
				}
			}
		}

		public void EndRender(RenderingContext context)
		{
			worldLineGeometryContext.Flush(Draw);
			aviationTilesManager?.Render2D(context, ref _settings);
			context.Pop();
		}

		/// <summary>
		/// Black space, and the earth as the disc it shows from the camera's altitude, centred
		/// under the camera.
		/// </summary>
		private void RenderBackground(Color color)
		{
			renderingContext.FillRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, Color.Black);
			double radius = Ellipsoid.Default.MeanRadius;
			double earthAngle = Math.Asin(radius / (radius + camera.Altitude));
			float screenRadius = (float)(Math.Tan(earthAngle) / Math.Tan(MathHelperD.PiOver4 / 2) * bounds.Height / 2);
			renderingContext.FillCircle(bounds.Center.X, bounds.Center.Y, Math.Min(screenRadius, bounds.Width + bounds.Height), color);
		}

		/// <summary>
		/// Marks a selected waypoint: an airport with its runways, a navaid or fix with its icon,
		/// with the altitude when one is given.
		/// </summary>
		public void RenderMapItem(RenderingContext context, LineGeometryContext lineGeometryContext, object selectedItem, int altitude = 0)
		{
			var waypoint = selectedItem as IWaypoint;
			if (waypoint == null)
			{
				return;
			}
			Vector2 position = ToMap(waypoint.Location, out float itemOpacity);
			if (itemOpacity <= 0)
			{
				return;
			}
			nameBuilder.Clear();
			nameBuilder.Append(waypoint.ICAO ?? waypoint.Name);
			if (altitude > 0)
			{
				nameBuilder.Append(' ').Append(altitude).Append("ft");
			}
			var airport = selectedItem as AirportDefinition;
			if (airport != null)
			{
				RenderRunwayAndApproach(context, lineGeometryContext, airport);
				MapTile.RenderAirport(context, position, nameBuilder, 0, MapTile.SELECTED_ITEM_COLOR, Color.White);
			}
			else
			{
				MapTile.RenderWaypoint(context, position, selectedItem is NDB ? IconType.NDB : selectedItem is VOR ? IconType.VOR : IconType.FixTriangle, 10, nameBuilder, MapTile.SELECTED_ITEM_COLOR, Color.White);
			}
		}

		/// <summary>
		/// Each runway as a line from end to end.
		/// </summary>
		private void RenderRunwayAndApproach(RenderingContext context, LineGeometryContext lineGeometryContext, AirportDefinition ap)
		{
			lineGeometryContext.Save();
			lineGeometryContext.SetWidth(3);
			lineGeometryContext.SetOutlineWidth(1);
			lineGeometryContext.SetColor(Color.White);
			lineGeometryContext.SetOutlineColor(Color.Black);
			lineGeometryContext.SetTransform(CameraSpaceWorldD);
			lineGeometryContext.BeginLine();
			foreach (RunwayDefinition runway in ap.Runways)
			{
				Geodesy.LatLonToWorld(Ellipsoid.Default, runway.LowEnd.Location.LatitudeRad, runway.LowEnd.Location.LongitudeRad, 0, out Vector3D low, out Vector3D normal);
				Geodesy.LatLonToWorld(Ellipsoid.Default, runway.HighEnd.Location.LatitudeRad, runway.HighEnd.Location.LongitudeRad, 0, out Vector3D high, out normal);
				lineGeometryContext.MoveTo(low.X, low.Y, low.Z);
				lineGeometryContext.LineTo(high.X, high.Y, high.Z);
			}
			lineGeometryContext.Stroke();
			lineGeometryContext.Restore();
		}

		/// <summary>
		/// Draws flushed line geometry on the control: each segment is four vertices, two at its
		/// start and two at its end, in world positions; the outline goes under the line.
		/// </summary>
		private void Draw(LineGeometryContext.DrawCommand[] drawCommands, int drawCommandCount, LineGeometryContext.Vertex[] vertices, int vertexCount, int[] indices, int indexCount)
		{
			for (int i = 0; i + 3 < vertexCount; i += 4)
			{
				Vector2 start = ToMap(new Vector3D(vertices[i].X, vertices[i].Y, vertices[i].Z), out float startOpacity);
				Vector2 end = ToMap(new Vector3D(vertices[i + 2].X, vertices[i + 2].Y, vertices[i + 2].Z), out float endOpacity);
				if (startOpacity > 0 && endOpacity > 0)
				{
					if (vertices[i].OutlineWidth > 0)
					{
						renderingContext.DrawLine(ref start, ref end, vertices[i].OutlineColor, vertices[i].Width + vertices[i].OutlineWidth * 2);
					}
					renderingContext.DrawLine(ref start, ref end, vertices[i].Color, vertices[i].Width);
				}
			}
		}

		private void TileKeyToTileSize(TileKey tileKey)
		{
		}

		public double SplitDistanceFactor
		{
			set
			{
				splitDistanceFactor = value;
			}
		}

		public int MaxLevel
		{
			set
			{
				maxLevel = value;
			}
		}

		/// <summary>
		/// One root tile a cube face; a face's side is a quarter of the earth's circumference and
		/// halves with each level.
		/// </summary>
		public void InitTerrain(int rootTileCount)
		{
			this.rootTileCount = rootTileCount;
			tileSizes = new double[maxLevel + 1];
			for (int level = 0; level <= maxLevel; level++)
			{
				tileSizes[level] = MathHelperD.PiOver2 * Ellipsoid.Default.MeanRadius / (1 << level);
			}
		}

		private static void TransformPlane(PlaneD plane, ref MatrixD inverseTransform, out PlaneD transformedPlane)
		{
			MatrixD m = inverseTransform;
			transformedPlane = new PlaneD(
				plane.Normal.X * m.M11 + plane.Normal.Y * m.M12 + plane.Normal.Z * m.M13 + plane.D * m.M14,
				plane.Normal.X * m.M21 + plane.Normal.Y * m.M22 + plane.Normal.Z * m.M23 + plane.D * m.M24,
				plane.Normal.X * m.M31 + plane.Normal.Y * m.M32 + plane.Normal.Z * m.M33 + plane.D * m.M34,
				plane.Normal.X * m.M41 + plane.Normal.Y * m.M42 + plane.Normal.Z * m.M43 + plane.D * m.M44);
		}

		private void SetViewProjection(ref MatrixD view, ref MatrixD projection, ref MatrixD cameraSpaceViewProjection)
		{
			viewProjection = view * projection;
			frustum.Matrix = viewProjection;
			currentCamViewProjection = cameraSpaceViewProjection.ToMatrix();
		}

		private void DrawDebugTiles(RenderingContext context, LineGeometryContext lineGeometryContext, List<TileKey> tiles)
		{
		}

		/// <summary>
		/// Walks the tiles from the cube faces down: a tile beyond the horizon or outside the view
		/// is left out, a tile larger than its distance times the split factor is split once its
		/// four children are loaded; the tiles reached are the visible ones.
		/// </summary>
		public void DrawTerrain(RenderingContext context, LineGeometryContext lineGeometryContext)
		{
			var visibleTiles = new List<TileKey>();
			var queue = new Queue<TileKey>();
			for (int face = 0; face < rootTileCount; face++)
			{
				queue.Enqueue(new TileKey(face, 0, 0, 0));
			}
			double cameraAngleToHorizon = Math.Acos(Ellipsoid.Default.MeanRadius / Math.Max(cameraPosition.Length(), Ellipsoid.Default.MeanRadius));
			while (queue.Count > 0)
			{
				TileKey key = queue.Dequeue();
				double size = 1.0 / (1 << key.Level);
				Geodesy.CubefaceToWorld(Ellipsoid.Default, key.Face, (key.X + 0.5) * size, (key.Y + 0.5) * size, 0, out Vector3D center);
				double tileSize = tileSizes[key.Level];
				double angle = Math.Acos(MathHelperD.Clamp(Vector3D.Dot(Vector3D.Normalize(center), Vector3D.Normalize(cameraPosition)), -1, 1));
				if (angle > cameraAngleToHorizon + tileSize / Ellipsoid.Default.MeanRadius ||
					frustum.Near.DotCoordinate(center) > tileSize || frustum.Far.DotCoordinate(center) > tileSize ||
					frustum.Left.DotCoordinate(center) > tileSize || frustum.Right.DotCoordinate(center) > tileSize ||
					frustum.Top.DotCoordinate(center) > tileSize || frustum.Bottom.DotCoordinate(center) > tileSize)
				{
					continue;
				}
				var nw = new TileKey(key.Face, key.Level + 1, key.X * 2, key.Y * 2);
				var ne = new TileKey(key.Face, key.Level + 1, key.X * 2 + 1, key.Y * 2);
				var sw = new TileKey(key.Face, key.Level + 1, key.X * 2, key.Y * 2 + 1);
				var se = new TileKey(key.Face, key.Level + 1, key.X * 2 + 1, key.Y * 2 + 1);
				double distance = Math.Max(Vector3D.Distance(center, cameraPosition) - tileSize, 1);
				if (key.Level < maxLevel && tileSize / distance > splitDistanceFactor && LoadTiles(nw, ne, sw, se))
				{
					queue.Enqueue(nw);
					queue.Enqueue(ne);
					queue.Enqueue(sw);
					queue.Enqueue(se);
				}
				else
				{
					visibleTiles.Add(key);
				}
			}
			AddVisibleTiles(visibleTiles);
			Ready = IsReady();
		}

		public bool Ready { get; private set; }
	}
}
