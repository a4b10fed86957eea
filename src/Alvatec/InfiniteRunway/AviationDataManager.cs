/*
 * Loads a packed aviation database file and exposes readers over its sections: airports,
 * airspaces, a spatial index of waypoints, coastline arrays and per-airport procedures. The
 * constructor starts a background task that prepares the Caches directory and copies the bundled
 * database and URL files there if absent. That task then opens the database through a
 * DatabaseFilesystem, hands it to ParseAviationDB and schedules LoadCoastLines for the next
 * update. The nested providers read header values from a section offset, register arrays with the
 * shared DatabaseFilesystem and decode records on demand through small caches. A completed
 * download replaces the database file and repeats the same open, parse and coastline sequence,
 * with LoadingState recording the outcome.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using ProcedureId = System.UInt32;
using ProcedureDefinition = Alvatec.Framework.AviationData.Procedure;

namespace Alvatec.InfiniteRunway
{
    public partial class AviationDataManager : IAviationDataManager
    {
        private RTree<IWaypoint>.SerializableRTree _dataTree;
        /// <summary>
        /// Writable from outside but readable only inside this class.
        /// </summary>
        public RTree<IWaypoint>.SerializableRTree DataTree { private get => _dataTree; set => _dataTree = value; }

        public AirportDefinitionProvider AirportDefinitions { get; private set; }

        public AirspaceDefinitionProvider AirspaceDefinitions { get; private set; }

        public AviationDataProvider AviationData { get; private set; }

        public VectorTileFetcher VectorAviationTileFetcher;
        public VectorTileFetcher VectorAdminTileFetcher;

        public float[] EarthCoastlines { get; private set; }
        public float[] EarthCoastlinesWorld { get; private set; }

        private Dictionary<ATCEntityType, float> rangeByFrequency;

        /// <summary>
        /// The reader over the open database file; a completed download replaces it whole, and
        /// LoadCoastLines reads from it, so coastlines can only load after it is assigned.
        /// </summary>
        private DatabaseFilesystem AviationDataFilesystem;

        public partial class AviationDataProvider
        {
            private DatabaseFilesystem dataSource;
            /// <summary>
            /// Holds up to 5000 decoded waypoints keyed by id, so repeated searches skip the
            /// reflective GetById call for ids already seen.
            /// </summary>
            private LifoCache<uint, IWaypoint> cache;
            private RTree<IWaypoint>.SerializableRTree aviationDataRtree;
            /// <summary>
            /// Handles returned by AddArray for the node array and the names byte array; they are
            /// passed back to dataSource on each read.
            /// </summary>
            private string aviationArray;
            private string namesArray;
            /// <summary>
            /// Reused by SearchWaypoints to hold tree search ids without allocating a list per
            /// query.
            /// </summary>
            private List<int> reusableResultsList;
            /// <summary>
            /// Maps each DataSource subclass in this assembly to its public static GetById method,
            /// found once by reflection in the constructor.
            /// </summary>
            private Dictionary<Type, System.Reflection.MethodInfo> typeMethodArray;
            /// <summary>
            /// The section offset passed to the constructor; the constructor advances only its
            /// parameter, so this field keeps the starting value that SearchWaypointsByName begins
            /// from.
            /// </summary>
            private long startId;
            /// <summary>
            /// Reads the R-tree header (root, node count, data count) from startId, registers the
            /// node array and the names array, reads the data ids, then aligns the cursor.
            /// </summary>
            public AviationDataProvider(DatabaseFilesystem dataSource, long startId)
            {
                this.dataSource = dataSource;
                this.cache = new LifoCache<uint, IWaypoint>(5000);
                this.startId = startId;
                this.aviationDataRtree = new RTree<IWaypoint>.SerializableRTree();
                this.reusableResultsList = new List<int>();
                this.typeMethodArray = new Dictionary<Type, System.Reflection.MethodInfo>();

                // Only subclasses of DataSource are registered; a subclass with no public static
                // GetById is stored with a null method.
                foreach (var ctype in this.GetType().Assembly.GetTypes()) {
                    if (!ctype.IsSubclassOf(typeof(DataSource))) continue;
                    typeMethodArray.Add(ctype, ctype.GetMethod("GetById", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public));
                }

                // The stored root index is decremented by one here, whereas the airspace tree uses
                // it as read.
                this.aviationDataRtree.RootNode = dataSource.ReadGlobal<int>(ref startId) - 1;
                this.aviationDataRtree.NodeCount = dataSource.ReadGlobal<int>(ref startId);
                this.aviationDataRtree.DataCount = dataSource.ReadGlobal<int>(ref startId);
                // Sized to DataCount but filled below only when that count is above zero.
                this.aviationDataRtree.Data = new uint[this.aviationDataRtree.DataCount];

                // The node array's offset is the cursor minus RootNode, taken after the three
                // header reads have advanced it.
                this.aviationArray = dataSource.AddArray<RTree<IWaypoint>.Node>((int) (startId - this.aviationDataRtree.RootNode), this.aviationDataRtree.NodeCount);

                // The names array length is the next uint in the header.
                this.namesArray = dataSource.AddArray<byte>((int) dataSource.ReadGlobal<uint>(ref startId));

                if (this.aviationDataRtree.DataCount > 0) {
                    this.dataSource.ReadArray(ref startId, this.aviationDataRtree.Data);

                    // Rounds the cursor up to the next 512-byte boundary counted from the end of
                    // the header and its padding; e.g. 1000 bytes past it gives 1000 % 512 = 488,
                    // so 24 is added to reach 1024, while an exact multiple is left alone.
                    if ((startId - dataSource.Header - dataSource.HeaderPadding) % 512 != 0) //Padding is necessary
                        startId += 512 - ((startId - dataSource.Header - dataSource.HeaderPadding) % 512);
                }
            }

            /// <summary>
            /// A linear scan: reads a count and that many ids, decodes each id through the cache or
            /// GetById, and appends those whose SearchName contains the lower-cased query. Cost
            /// grows with the whole list, not the number of matches, and results is appended to,
            /// not cleared.
            /// </summary>
            public void SearchWaypointsByName(string name, IList<IWaypoint> results)
            {
                IWaypoint waypoint;

                // Contains compares ordinally, so matching ignores case only when SearchName is
                // itself stored lower-case.
                var lName = name.ToLower();

                long cursor = startId;
                // The first int at the section start is itself an offset; it replaces the cursor
                // before the count is read.
                cursor = dataSource.Read<int>(ref cursor, namesArray, (ulong) 0);
                var count = dataSource.Read<int>(ref cursor, namesArray, (ulong) 0);

                for (int i = 0; i < count; ++i) {
                    var id = dataSource.Read<uint>(ref cursor, namesArray, (ulong) 0);
                    if (!cache.Get(id, out waypoint)) {
                        // The id's top four bits choose the decoder: 0xA selects
                        // AirportDefinition's GetById and any other value selects Airspace's; e.g.
                        // 0xA0000012 >> 28 is 0xA.
                        var method = (System.Reflection.MethodInfo) typeMethodArray[(Type) ((id >> 28) == 0xA ? typeof(AirportDefinition) : typeof(Airspace))];
                        waypoint = (IWaypoint) method.Invoke(null, new object[] { dataSource, id });
                        // Newly decoded waypoints enter the cache, so later searches reuse the
                        // same object until it is evicted.
                        cache.AddToCache(id, waypoint);
                    }

                    if (waypoint.SearchName.Contains(lName)) {
                        results.Add(waypoint);
                    }
                }
            }

            /// <summary>
            /// Collects the waypoints whose ids the R-tree returns for the given rectangle, whose
            /// coordinates are narrowed to float; results is appended to, not cleared.
            /// </summary>
            public void SearchWaypoints(double minX, double minY, double maxX, double maxY, IList<IWaypoint> results)
            {
                int states = 0;
                var box = new RTree<IWaypoint>.BoundingBox((float) minX, (float) minY, (float) maxX,
                    (float) maxY);

                // The in-memory tree is searched first; only when it yields nothing is the node
                // array searched through dataSource.
                aviationDataRtree.Search(box, ref states, reusableResultsList);

                if (reusableResultsList.Count == 0)
                    this.aviationDataRtree.Search(box, ref states, reusableResultsList, dataSource, aviationArray);

                IWaypoint waypoint;

                for (int i = 0; i < reusableResultsList.Count; ++i) {
                    // Ids are stored as ints and cast back to uint, so ids with the top bit set,
                    // such as those starting 0xA, round-trip unchanged.
                    var id = (uint) reusableResultsList[i];
                    if (!cache.Get(id, out waypoint)) {
                        var method = (System.Reflection.MethodInfo) typeMethodArray[(Type) ((id >> 28) == 0xA ? typeof(AirportDefinition) : typeof(Airspace))];
                        waypoint = (IWaypoint) method.Invoke(null, new object[] { dataSource, id });
                        cache.AddToCache(id, waypoint);
                    }
                    results.Add(waypoint);
                }
            }
        }
        public partial class AirspaceDefinitionProvider
        {
            private DatabaseFilesystem dataSource;
            /// <summary>
            /// Holds up to 200 decoded airspaces.
            /// </summary>
            private LifoCache<int, Airspace> cache;
            private string airspaceArray;
            private RTree<uint>.SerializableRTree rTree;
            public uint AirspaceCount { get; private set; }

            /// <summary>
            /// Reads section 1 for the airspace count and the byte-array length, then section 4 for
            /// the R-tree header.
            /// </summary>
            public AirspaceDefinitionProvider(DatabaseFilesystem dataSource)
            {
                this.dataSource = dataSource;
                this.cache = new LifoCache<int, Airspace>(200);

                long startId = dataSource.BaseOffset(1);

                var count = dataSource.ReadGlobal<int>(ref startId);
                // Pads the header by count * 4 bytes; e.g. 150 airspaces pad 600 bytes.
                dataSource.PadHeader(count * sizeof(int));

                AirspaceCount = (uint) count;

                this.airspaceArray = dataSource.AddArray<byte>((int) dataSource.ReadGlobal<uint>(ref startId));

                //init rtree
                startId = dataSource.BaseOffset(4);

                // Unlike the waypoint tree, the root index is used here as read, with no
                // decrement.
                var rootNode = dataSource.ReadGlobal<int>(ref startId);
                var nodeCount = dataSource.ReadGlobal<int>(ref startId);
                var dataCount = dataSource.ReadGlobal<int>(ref startId);

                this.rTree = new RTree<uint>.SerializableRTree()
                {
                    RootNode = (uint) rootNode,
                    NodeCount = (uint) nodeCount,
                    DataCount = (uint) dataCount,
                    Data = new uint[dataCount]
                };

                var array = dataSource.AddArray<RTree<uint>.Node>((int) (startId - rTree.RootNode), rTree.NodeCount);

                if (rTree.DataCount > 0) {
                    this.dataSource.ReadArray(ref startId, this.rTree.Data);

                    // Same 512-byte alignment as the waypoint tree: round the cursor up to the
                    // next multiple counted past the header and its padding.
                    if ((startId - dataSource.Header - dataSource.HeaderPadding) % 512 != 0) //Padding is necessary
                        startId += 512 - ((startId - dataSource.Header - dataSource.HeaderPadding) % 512);
                }
            }
        }
        public partial class AirportDefinitionProvider
        {
            private DatabaseFilesystem dataSource;
            private LifoCache<int, AirportDefinition> cache;
            private string airportArray;
            private string airportNames;
            private string airportICAOs;
            public uint AirportCount { get; private set; }
            public uint ToweredAirportCount { get; private set; }

            /// <summary>
            /// Reads section 2: the airport count, then three byte arrays registered with that
            /// count, then the figure from which the towered count is derived.
            /// </summary>
            public AirportDefinitionProvider(DatabaseFilesystem dataSource)
            {
                this.dataSource = dataSource;
                this.cache = new LifoCache<int, AirportDefinition>(200);

                var startId = dataSource.BaseOffset(2);

                var count = dataSource.ReadGlobal<int>(ref startId);

                AirportCount = (uint) count;

                this.airportArray = dataSource.AddArray<byte>(this.AirportCount);

                this.airportNames = dataSource.AddArray<byte>(this.AirportCount);

                this.airportICAOs = dataSource.AddArray<byte>((uint) this.AirportCount);

                // The next int is subtracted from the total; e.g. 1200 airports and a read value
                // of 900 give 300 towered airports.
                ToweredAirportCount = (uint)(this.AirportCount - dataSource.ReadGlobal<int>(ref startId));
            }
        }

        /// <summary>
        /// Pending is set while a download runs; after a download completes, the state becomes
        /// Ready or LoadFailed depending on whether AviationData exists.
        /// </summary>
        public enum DatabaseLoadingState
        {
            Uninitialized = 0,
            Pending = 1,
            Ready = 2,
            LoadFailed = 3,
        }

        /// <summary>
        /// Distinct single bits, so they combine with |; e.g. TOWER_FLAG | APPROACH_FLAG is 0x5.
        /// </summary>
        public readonly static byte TOWER_FLAG = 0x1;
        public readonly static byte GROUND_FLAG = 0x2;
        public readonly static byte APPROACH_FLAG = 0x4;
        public readonly static byte DEPARTURE_FLAG = 0x8;
        public readonly static byte CENTER_FLAG = 0x10;

        public ConcurrentDictionary<int, byte> ActiveAirportFacilities;
        public List<Airspace> ActiveAirspaces;

        /// <summary>
        /// Bare file names; the constructor joins them to the Caches directory and deletes any
        /// copies lying directly in the app data root.
        /// </summary>
        private static readonly string aviationDB = "aviation.db";
        private static readonly string aviationDBURL = "aviation.xml";
        private static readonly string oldDBPath = "aviation_old.db";

        private string aviationDBFilename;
        private string aviationDBURLFilename;

        public AviationDataManager.DatabaseLoadingState LoadingState;

        /// <summary>
        /// The download target, the database path plus ".download"; on success it is moved over the
        /// database.
        /// </summary>
        private string tmpFilename;
        private string newAviationDBURL;
        /// <summary>
        /// The length of the open database file, passed to ParseAviationDB together with the
        /// filesystem.
        /// </summary>
        private int avDBLength;

        /// <summary>
        /// Creates the collections and both tile fetchers synchronously; all file work runs inside
        /// the Runnable, so construction returns before any database is parsed.
        /// </summary>
        public AviationDataManager()
        {
            ActiveAirportFacilities = new ConcurrentDictionary<int, byte>();
            ActiveAirspaces = new List<Airspace>();

            VectorAviationTileFetcher = OpenVectorTiles("https://tiles.example/aviation", 13);
            VectorAdminTileFetcher = OpenVectorTiles("https://tiles.example/admin", 13);

            rangeByFrequency = new Dictionary<ATCEntityType, float>();

            new Runnable(false,
                async () => {
                    var cacheDir = Path.Combine(FileSystem.AppDataRoot, "Caches");

                    Directory.CreateDirectory(cacheDir);
                    aviationDBFilename = Path.Combine(cacheDir, aviationDB);
                    aviationDBURLFilename = Path.Combine(cacheDir, aviationDBURL);

                    // Files with these names directly in the app data root are removed, leaving
                    // only the Caches copies in use.
                    if (File.Exists(Path.Combine(FileSystem.AppDataRoot, oldDBPath)))
                        File.Delete(Path.Combine(FileSystem.AppDataRoot, oldDBPath));

                    if (File.Exists(Path.Combine(FileSystem.AppDataRoot, aviationDB)))
                        File.Delete(Path.Combine(FileSystem.AppDataRoot, aviationDB));

                    if (File.Exists(Path.Combine(FileSystem.AppDataRoot, aviationDBURL)))
                        File.Delete(Path.Combine(FileSystem.AppDataRoot, aviationDBURL));

                    // The bundled copy from the content directory seeds the cache only when no
                    // cached file exists, so a database already placed in the cache is kept.
                    if (!File.Exists(aviationDBFilename)) {
                        using var bundleStream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, InfiniteRunwayGame.Instance.Content.RootDirectory, aviationDB));

                        using var stream = new FileStream(aviationDBFilename, FileMode.Create);
                        await bundleStream.CopyToAsync(stream);
                    }

                    if (!File.Exists(aviationDBURLFilename))
                    {
                        using var bundleStream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, InfiniteRunwayGame.Instance.Content.RootDirectory, aviationDBURL));

                        using var stream = new FileStream(aviationDBURLFilename, FileMode.Create);
                        await bundleStream.CopyToAsync(stream);
                    }

                    // This stream is held by the DatabaseFilesystem and is not disposed in this
                    // method.
                    var avDBFileStream = new FileStream(aviationDBFilename, FileMode.Open);
                    avDBLength = (int) avDBFileStream.Length;
                    AviationDataFilesystem = new DatabaseFilesystem(avDBFileStream);

                    ParseAviationDB(avDBLength, AviationDataFilesystem);
                    // Coastlines are read on the next update, after ParseAviationDB has run on
                    // this task.
                    Runnable.RunOnNextUpdate(LoadCoastLines);
                }).Run();
        }

        public void Update(float dt)
        {
        }

        private void World_ActiveATCListReceived(object sender, ActiveATCListEventArgs e)
        {
        }

        /// <summary>
        /// Departure and moving are opposite values, both derived from IsFinalApproach; runway
        /// stays null when RunwayDefinition is null.
        /// </summary>
        private void FillSituation(ref LocationSearchItems searchItems, SituationStartLocation situation)
        {
            searchItems.airport = situation.AirportIdentifier;
            searchItems.runway = situation.RunwayDefinition?.ToString();
            searchItems.departure = !situation.IsFinalApproach;
            searchItems.latitude = (float) situation.Location.Latitude;
            searchItems.longitude = (float) situation.Location.Longitude;
            searchItems.facility = situation.ICAO;
            searchItems.moving = situation.IsFinalApproach;
        }

        internal void DownloadAirportData()
        {
            try
            {
                // The current tick count is passed to Load; any exception, including a null
                // AirportDefinitions, is reported to analytics and swallowed.
                AirportDefinitions.Load((uint) Environment.TickCount);
            }
            catch (Exception e)
            {
                Analytics.TrackError(e);
            }
        }

        /// <summary>
        /// Marks loading as Pending and starts an asynchronous download of newAviationDBURL into
        /// tmpFilename, with completion handled by DownloadClient_DownloadFileCompleted; new Uri
        /// throws if the URL is null.
        /// </summary>
        private void DownloadNewAviationDB()
        {
            LoadingState = AviationDataManager.DatabaseLoadingState.Pending;
            tmpFilename = aviationDBFilename + ".download";
            var downloadClient = new WebClient();
            downloadClient.DownloadFileCompleted += DownloadClient_DownloadFileCompleted;
            downloadClient.DownloadProgressChanged += Client_DownloadProgressChanged;
            downloadClient.DownloadFileAsync(new Uri(newAviationDBURL), tmpFilename);
        }

        private void StartAVDBDownload()
        {
            // With no URL known, the internet error message is shown and the method returns.
            if (this.newAviationDBURL == null) {
                DatabaseErrorMessage(INTERNET_ERROR_TITLE, INTERNET_ERROR_MESSAGE);
                return;
            }
        }

        private static readonly string INTERNET_ERROR_TITLE = "Internet error";
        private static readonly string INTERNET_ERROR_MESSAGE = "Failed to check for new aviation data.";
        private void DatabaseErrorMessage(string title, string message)
        {
        }

        /// <summary>
        /// On error or cancellation, the URL file is created or truncated and whatever database was
        /// already parsed stays in use; on success, the download replaces the database.
        /// </summary>
        private void DownloadClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled) {
                File.Create(aviationDBURLFilename);
                // The database read so far stays in use.
                LoadingState = AviationData != null ? DatabaseLoadingState.Ready : DatabaseLoadingState.LoadFailed;
                DatabaseErrorMessage(EXTRACTION_ERROR_TITLE, EXTRACTION_ERROR_MESSAGE);
                return;
            }

            try {
                // The URL file takes the download's write time before the move.
                new FileInfo(aviationDBURLFilename).LastWriteTime = new FileInfo(tmpFilename).LastWriteTime;
                // The download becomes the database and is read as the one found at start;
                // parsing it sets LoadingState to Ready.
                File.Move(tmpFilename, aviationDBFilename, true);
                // The new stream and filesystem replace the previous ones, so LoadCoastLines then
                // reads from the downloaded file.
                var avDBFileStream = new FileStream(aviationDBFilename, FileMode.Open);
                avDBLength = (int) avDBFileStream.Length;
                AviationDataFilesystem = new DatabaseFilesystem(avDBFileStream);
                ParseAviationDB(avDBLength, AviationDataFilesystem);
                Runnable.RunOnNextUpdate(LoadCoastLines);
            }
            catch {
                // A failure in the move, open or parse falls back as a failed download does: Ready
                // if a database was parsed before, otherwise LoadFailed.
                LoadingState = AviationData != null ? DatabaseLoadingState.Ready : DatabaseLoadingState.LoadFailed;
                DatabaseErrorMessage(EXTRACTION_ERROR_TITLE, EXTRACTION_ERROR_MESSAGE);
                return;
            }
        }
        private static readonly string EXTRACTION_ERROR_TITLE = "Failed to load new aviation data";
        private static readonly string EXTRACTION_ERROR_MESSAGE = "Please restart the app and try again.";
        private static readonly string LOAD_ERROR_TITLE = "Failed to load aviation data";
        private static readonly string LOAD_ERROR_MESSAGE = "Please reinstall the app and try again.";

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Reads EarthCoastlinesWorld from section 12 and EarthCoastlines from section 13 of the
        /// current database; it must run after AviationDataFilesystem is assigned.
        /// </summary>
        public void LoadCoastLines()
        {
            this.EarthCoastlinesWorld =
                AviationDataFilesystem.ReadArray<float>(AviationDataFilesystem.BaseOffset(12));

            var followingBlockLength = new long[1];
            // Reads the 8 bytes just before section 13 into a one-element long array.
            AviationDataFilesystem.ReadBytes(AviationDataFilesystem.BaseOffset(13) - 8, followingBlockLength);
           
            this.EarthCoastlines = AviationDataFilesystem.ReadArray<float>(AviationDataFilesystem.BaseOffset(13));
        }

        /// <summary>
        /// Decodes the airport's procedure buffer. Section 0 holds procedures as point lists;
        /// section 1 holds an R-tree keyed by runway-end id whose results are indices into
        /// Procedures. Each end's Departures and Arrivals lists are rebuilt, and every procedure
        /// they reference takes that end's location, so Procedures must be assigned before the
        /// second block runs.
        /// </summary>
        public void LoadProcedureData(AirportDefinition airport)
        {
            //create filesystem from airport
            var airportFilesystem = new DatabaseFilesystem(new MemoryStream(airport.ProcedureBuffer));

            //populate procedure array and build rtree
            {
                var startId = airportFilesystem.BaseOffset(0);
                var proceduresCount = airportFilesystem.ReadGlobal<int>(ref startId);

                ProcedureDefinition[] proceduresArray = new ProcedureDefinition[proceduresCount];

                for (uint i = 0; i < proceduresCount; ++i) {
                    // Each record is a byte point count, so at most 255 points, followed by x, y
                    // float pairs; e.g. 3 points read 6 floats.
                    byte pointCount = airportFilesystem.ReadGlobal<byte>(ref startId);

                    Vector2[] points = new Vector2[pointCount];

                    int len = 2;
                    var array = new float[pointCount * len];

                    airportFilesystem.ReadArray(ref startId, array);

                    // j walks the points while k steps through the flat array two floats at a
                    // time.
                    for (int j = 0, k = 0; j < pointCount; ++j, k += len) {
                        points[j] = new Vector2(array[k], array[k + 1]);
                    }

                    proceduresArray[i] = new ProcedureDefinition { points = points };
                }

                airport.Procedures = proceduresArray;
            }

            {
                var startId = airportFilesystem.BaseOffset(1);

                // The header order here is node count, data count, then root, unlike the other
                // trees, and the root is again decremented by one.
                var nodeCount = airportFilesystem.ReadGlobal<int>(ref startId);
                var dataCount = airportFilesystem.ReadGlobal<int>(ref startId);
                var rootNode = airportFilesystem.ReadGlobal<int>(ref startId);

                RTree<ProcedureId>.SerializableRTree rtree = new RTree<ProcedureId>.SerializableRTree(dataCount, nodeCount, rootNode - 1) {
                    Data = new ProcedureId[dataCount]
                };

                var treeArray = airportFilesystem.AddArray<RTree<ProcedureId>.Node>((int) (startId - rtree.RootNode), rtree.NodeCount);

                if (rtree.DataCount > 0) {
                    airportFilesystem.ReadArray(ref startId, rtree.Data);
                    // Aligns the cursor to 512 bytes through PadHeader.
                    airportFilesystem.PadHeader(startId, 512); //padding
                }

                //populate departures and arrivals
                for (int i = 0; i < airport.Runways.Count; ++i) {
                    var runway = airport.Runways[i];

                    runway.Primary.Departures.Clear();
                    // Departures are keyed by the bare runway-end id, and arrivals by the same id
                    // with bit 28 set; e.g. id 0x25 becomes 0x10000025.
                    rtree.Query(new int[] { (int) runway.Primary.Id }, runway.Primary.Departures);

                    for (int j = 0; j < runway.Primary.Departures.Count; ++j)
                        airport.Procedures[(int)runway.Primary.Departures[j]].location = runway.Primary.Location.AsVector2;

                    runway.Primary.Arrivals.Clear();
                    rtree.Query(new int[] { (int) (runway.Primary.Id | 0x10000000) }, runway.Primary.Arrivals);

                    for (int j = 0; j < runway.Primary.Arrivals.Count; ++j)
                        airport.Procedures[(int) runway.Primary.Arrivals[j]].location = runway.Primary.Location.AsVector2;

                    runway.Secondary.Departures.Clear();
                    rtree.Query(new int[] { (int) runway.Secondary.Id }, runway.Secondary.Departures);

                    for (int j = 0; j < runway.Secondary.Departures.Count; ++j)
                        airport.Procedures[(int) runway.Secondary.Departures[j]].location = runway.Secondary.Location.AsVector2;

                    runway.Secondary.Arrivals.Clear();
                    rtree.Query(new int[] { (int) (runway.Secondary.Id | 0x10000000) }, runway.Secondary.Arrivals);

                    for (int j = 0; j < runway.Secondary.Arrivals.Count; ++j)
                        airport.Procedures[(int) runway.Secondary.Arrivals[j]].location = runway.Secondary.Location.AsVector2;
                }
            }
        }
    }
}
