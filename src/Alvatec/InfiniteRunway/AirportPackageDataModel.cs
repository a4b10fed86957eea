/*
 * Holds one airport's scenery as parallel sparse and packed arrays indexed by scenery object IDs,
 * and fills them from a GeoJSON FeatureCollection. The static FileSource decides where that
 * collection comes from: a compressed file cache shared by every instance and keyed by ICAO, or a
 * file path. LoadAirport compares the cached etag with the server manifest Id and, when needed,
 * downloads the package zip and unpacks it into the cache. It then creates a fresh model and calls
 * Load and LoadTaxiwayGraph, retrying up to three times. Load and LoadJson both call Clear, pass
 * the parsed collection to LoadFeatureCollection and then run LoadDynamicObjects, which binds
 * stand guidance instruments to matching models; WriteAirportPackage zips the cached files back
 * up, and the MoveItem methods reorder the taxi line and pavement ID lists before calling
 * Invalidate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alvatec.Framework;
using GeoJSON.Net;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json.Linq;
using RenleLix.Cloud.Models.DataTransfer;
using Microsoft.Xna.Framework;
using System.IO.Compression;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportPackageDataModel
    {
        #region Definitions/Constants- airportl files loading itself 

        /// <summary>
        /// Static, so it is shared by every instance and by the static loaders. Database routes
        /// IsAirportFilePresent, Load and LoadAirport through the cache. Any other value makes Load
        /// treat its argument as a file path, and makes LoadAirport return null at once.
        /// </summary>
        public static AirportFileSource FileSource { get; set; } = AirportFileSource.Database;
        public bool DisableFastInvalidate { get; set; } = true;
        #endregion

        #region Sparse array lookup tables & packed arrays for accelerated polymorphism avoidance 
        private AirportLightsBuilder airportLightsBuilder = new AirportLightsBuilder();
        private IndexPool modelIndexPool = new IndexPool(ushort.MaxValue);
        /// <summary>
        /// Sparse map from scenery instance ID to the model's slot in the packed arrays below. The
        /// value -1 means the ID has no model; the constructor and EnsureSparseArrayCapacity write
        /// it into every slot, because 0 would read as a valid packed slot.
        /// </summary>
        private int[] instanceIDtoPackedModelIDs = new int[128];
        /// <summary>
        /// These five packed arrays are parallel: one slot index refers to the same model in each
        /// of them, which is why EnsureModelsPackedArrayCapacity resizes all five together. Models
        /// exposes this first array directly.
        /// </summary>
        private SceneryManagerModelItem[] packedModelsArray = new SceneryManagerModelItem[128];
        private MatrixD[] packedModelTransforms = new MatrixD[128];
        private int[] packedModelIDs = new int[128];
        private double[] packedGroundElevations = new double[128];
        private int[] packedModelIDtoSceneryObjectID = new int[128];
        private List<SceneryManagerModelItem> animatedInstances = new List<SceneryManagerModelItem>();
        public List<Tuple<int, int>> ATCTowerModelIDs { get => atcTowerModelIDs; set => atcTowerModelIDs = value; }
        /// <summary>
        /// Buildings are indexing ranges from 0 to n, straight up as long as they are there. 
        /// Marking the correct indices in instanceIDtoLocalBuildingIDs should be pretty fast out the gate
        /// </summary>
        private IndexPool buildingIndexPool = new IndexPool(ushort.MaxValue);
        /// <summary>
        /// Sparse map from instance ID to local building index, with -1 when absent.
        /// EnsureSparseArrayCapacity grows it alongside instanceIDtoPackedModelIDs.
        /// </summary>
        private int[] instanceIDtoLocalBuildingIDs = new int[128];
        /// <summary>
        /// Parallel with buildingsArray: the same local building index addresses both, and
        /// EnsureBuildingsPackedArrayCapacity resizes the two together.
        /// </summary>
        private int[] localBuildingIDtoSceneryObjectID = new int[128];
        private PathBasedSceneryItem[] buildingsArray = new PathBasedSceneryItem[128];
        
        /// <summary>
        /// Dense table of every scenery item, indexed by object ID. GetObjectInfo indexes it
        /// directly, so every ID held in Objects, Runways, Pavements and the other ID lists must
        /// fall below its length and point at a non-null slot before callers read ObjectType.
        /// </summary>
        private SceneryManagerItemBase[] allItemsArray = new SceneryManagerItemBase[1024];
        #endregion
        public ProceduralBuildingManager BuildingManager
        {
            get => buildingManager;
            set => buildingManager = value;
        }
        #region Save-Load Members
        public SceneryManagerModelItem[] Models { get => packedModelsArray; }
        public int ItemsCount { get => allItemsCount; set => allItemsCount = value; }
        public SceneryManagerItemBase[] AllItemsArray { get => allItemsArray; }
        /// <summary>
        /// Each of these lists holds IDs into allItemsArray. The order of TaxiwayLines and
        /// Pavements is exactly what the MoveItem methods change.
        /// </summary>
        public List<int> Runways = new List<int>();
        public List<int> Pavements = new List<int>();
        public List<int> TaxiwayLines = new List<int>();        
        public List<int> LandingGuidanceLights = new List<int>();        
        public List<int> Beacons = new List<int>();
        public List<int> StartLocations = new List<int>();
        /// <summary>
        /// A single item ID rather than a list; -1 means no boundary item.
        /// </summary>
        public int Boundary = -1;
        public List<int> Objects { get => objects; set => objects = value; }
        public float AirportElevation { get; private set; }
        public Airport Airport
        {
            get => airport;
            // Elevation is copied only for a non-null airport, so assigning null keeps the
            // previous AirportElevation. LoadDynamicObjects uses that value as the height for
            // every position it converts.
            set
            {
                airport = value;
                if (value != null)
                {
                    AirportElevation = airport.ElevationInMeters;
                }
            }
        }
        public AirportFileManifest Manifest { get; internal set; }
        public bool Modified { get; internal set; }
        public bool AutoSaveModified { get; internal set; }
        public AirportProperties AirportProperties { get; internal set; }

        public List<RectangleD> CurrentSatelliteTileBounds = new List<RectangleD>();
        public List<string> CurrentSatelliteTilePaths = new List<string>();
        public List<Texture2D> CurrentSatelliteTiles = new List<Texture2D>();
        private List<Tuple<int, int>> atcTowerModelIDs = new List<Tuple<int, int>>();

        private List<int> objects = new List<int>();
        private Dictionary<int, Feature> loadedFeaturesDictionary = new Dictionary<int, Feature>();
        private List<Feature> unknownFeaturesList = new List<Feature>();
        private ProceduralBuildingManager buildingManager;
        private int packedModelsCount;
        private int allItemsCount;
        private int taxiwayLinesCount;
        private int pavementCount;
        private Airport airport;
        /// <summary>
        /// The two bounds start at opposite extremes, with 180 and 90 in MinBounds and -180 and -90
        /// in MaxBounds. Any real coordinate therefore lies above MinBounds and below MaxBounds.
        /// </summary>
        public Coordinate MinBounds = new Coordinate(180, 90);
        public Coordinate MaxBounds = new Coordinate(-180, -90);
        public BoundingBoxD BoundingBoxD;
        /// <summary>
        /// Filled by LoadDynamicObjects with one definition per matched stand guidance model. The
        /// list is kept for the lifetime of this model.
        /// </summary>
        private List<AircraftBase.InternalInstrumentDefinition> instruments = new List<AircraftBase.InternalInstrumentDefinition>();
        /// <summary>
        /// A single cache serves every instance and all the static methods. The GeoJSON is stored
        /// under the ICAO, and the taxi data under the ICAO followed by "_taxidata".
        /// </summary>
        private static AirportFilesCache cache = new AirportFilesCache(4L);
        private List<int> airportFeatures = new List<int>();
        private List<GraphEdge> graphEdges = new List<GraphEdge>();
        private List<GraphNode> graphNodes = new List<GraphNode>();
        private List<AStarNode> aStarNodes = new List<AStarNode>();

        #region Airport Info 
        #endregion
        #endregion

        #region Rendering/UI- airport files loading itself 
        private int lineCount;

        public static TextRenderer textRenderer;
        public static Texture2D runwayDesignationFontTexture;
        private static int runwayDesignationTypeFace, runwayDesignationFont;        
        #endregion

        #region Supported GeoJson propertied & defaults.
        /// <summary>
        /// Public static table grouping property key names by category. Every instance shares it,
        /// and any code can change it.
        /// </summary>
        public static Dictionary<string, string[]> supportedProperties = new Dictionary<string, string[]>()
        {
            { 
                "Misc",
                new string []
                {
                        "Elevation", "Flatten",
                }
            },
            {
                "Model",
                new string []
                {
                        "ModelRefName", "Orientation", "Scale",
                }
            },
            {
                "Procedural Building", new string[] {

                    "facade", "num_floors", "floor_height", "seed"
                }
            },
            {
                "Runway", new string[]
                {
                    "Width", "Designator1", "Designator2",
                }
            },
            {
                "Taxi Line", new string[]
                {
                     "TaxiwayName",
                }
            },
            {
                "PAPI", new string[]
                {
                    "Name"
                }
            },
            {
                "ATC", new string[]
                {
                    "Controllers"
                }
            }
        };

        #endregion
        #region Static Members ( something that is going to get centralized to some "rendering manager" at some point)
        public string TaxiwayProcessingState { get; private set; } = "N/A";
        #endregion
        private static int globalNodeID = 0;

        /// <summary>
        /// New int arrays start at 0, which is a valid packed index, so both sparse maps are first
        /// set to -1 in every slot. The building manager receives a back-reference to this model.
        /// </summary>
        public AirportPackageDataModel()
        {
            for (int i = 0; i < instanceIDtoLocalBuildingIDs.Length; i++)
            {
                instanceIDtoLocalBuildingIDs[i] = -1;
            }
            for (int i = 0; i < instanceIDtoPackedModelIDs.Length; i++)
            {
                instanceIDtoPackedModelIDs[i] = -1;
            }
            buildingManager = new ProceduralBuildingManager(this);
        }

        public SceneryManagerItemBase GetObjectInfo(int id)
        {
            return allItemsArray[id];
        }

        /// <summary>
        /// Grows the building arrays only when capacity exceeds the current length. Array.Resize
        /// keeps the existing entries, and the new slots are null or 0.
        /// </summary>
        public void EnsureBuildingsPackedArrayCapacity(int capacity)
        {
            if (capacity > buildingsArray.Length)
            {
                // Growth is at least 1.5 times the current length, so a run of small increases
                // does not resize every time. For length 128 and a request of 129, the new size is
                // max(129, 192) = 192; a request of 500 gives 500.
                int newSize = (int)Math.Max(capacity, buildingsArray.Length * 1.5);
                Array.Resize(ref buildingsArray, newSize);
                Array.Resize(ref localBuildingIDtoSceneryObjectID, newSize);
            }
        }

        /// <summary>
        /// Same growth rule as the building arrays, applied to all five packed model arrays at once
        /// so they keep the same length.
        /// </summary>
        public void EnsureModelsPackedArrayCapacity(int capacity)
        {
            if (capacity > packedModelsArray.Length)
            {
                int newSize = (int)Math.Max(capacity, packedModelsArray.Length * 1.5);
                Array.Resize(ref packedModelsArray, newSize);
                Array.Resize(ref packedModelTransforms, newSize);
                Array.Resize(ref packedModelIDs, newSize);
                Array.Resize(ref packedGroundElevations, newSize);
                Array.Resize(ref packedModelIDtoSceneryObjectID, newSize);
            }
        }

        public void EnsureAllItemsCapacity(int capacity)
        {
            // A null table is recreated at the default 1024 slots before the capacity test.
            if (allItemsArray == null)
            {
                allItemsArray = new SceneryManagerItemBase[1024];
            }
            if (capacity > allItemsArray.Length)
            {
                int newSize = (int)Math.Max(capacity, allItemsArray.Length * 1.5);
                Array.Resize(ref allItemsArray, newSize);
            }
        }

        /// <summary>
        /// Each sparse map grows independently, and only the newly added tail is filled with -1.
        /// For example, growing from 128 to 192 sets slots 128 to 191 to -1 and leaves existing
        /// mappings untouched.
        /// </summary>
        public void EnsureSparseArrayCapacity(int capacity)
        {
            if (capacity > instanceIDtoPackedModelIDs.Length)
            {
                int oldSize = instanceIDtoPackedModelIDs.Length;
                int newSize = (int)Math.Max(capacity, instanceIDtoPackedModelIDs.Length * 1.5);
                Array.Resize(ref instanceIDtoPackedModelIDs, newSize);
                for (int i = oldSize; i < newSize; i++)
                {
                    instanceIDtoPackedModelIDs[i] = -1;
                }
            }
            if (capacity > instanceIDtoLocalBuildingIDs.Length)
            {
                int oldSize = instanceIDtoLocalBuildingIDs.Length;
                int newSize = (int)Math.Max(capacity, instanceIDtoLocalBuildingIDs.Length * 1.5);
                Array.Resize(ref instanceIDtoLocalBuildingIDs, newSize);
                for (int i = oldSize; i < newSize; i++)
                {
                    instanceIDtoLocalBuildingIDs[i] = -1;
                }
            }
        }

        #region Instanced version declarations- things that will eventually be ported to the polyphony avoidance packed array

        /// <summary>
        /// Empties the static cache that every instance and the static loaders share.
        /// </summary>
        public static void ClearCache()
        {
            if (cache != null)
            {
                cache.Clear();
            }
        }

        public static void LoadLocalCache_Dev()
        {
        }

        /// <summary>
        /// In Database mode, presence means the cache holds a non-empty etag for the upper-cased
        /// ICAO. Otherwise the method checks for &lt;ICAO&gt;.geojson under the content root, and
        /// creates that folder if it is missing, as a side effect.
        /// </summary>
        public static bool IsAirportFilePresent(string icao)
        {
            if (FileSource == AirportFileSource.Database)
            {
                cache.ReadEtag(icao.ToUpper(), out var etag);
                return !string.IsNullOrEmpty(etag);
            }
            else
            {
                string normalForm = FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot, string.Format("Content/Airport Assets/Airport Files/{0}.geojson", icao.ToUpper())));
                string diretory = Path.GetDirectoryName(normalForm);
                if (!FileSystem.DirectoryExists(diretory))
                {
                    FileSystem.CreateDirectory(diretory);
                }
                return FileSystem.FileExists(normalForm);
            }
        }

        /// <summary>
        /// Returns the cached GeoJSON text for the upper-cased ICAO, or an empty string when the
        /// cache has no entry. The version read from the cache is not used.
        /// </summary>
        public static string GetAirportJson(string icao)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                if (cache.Read(icao.ToUpper(), stream, out var version))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    using (var reader = new StreamReader(stream))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        return reader.ReadToEnd();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns true at the first item in Objects whose type is Model or None, and false for an
        /// empty list. Each ID in Objects must have an entry in allItemsArray.
        /// </summary>
        public bool Is3DAirport()
        {
            for (int i = 0; i < Objects.Count; ++i)
            {
                var item = GetObjectInfo(Objects[i]);
                if (item.ObjectType == SceneryObjectType.Model || item.ObjectType == SceneryObjectType.None)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires AirportProperties to be set. The cached GeoJSON and taxi data are copied into a
        /// new GUID-named temp folder, which is zipped to &lt;path&gt;/&lt;ICAO&gt;.zip, replacing
        /// any existing file. The temp folder is then deleted and the zip path returned. A missing
        /// cache entry simply leaves that file out of the zip.
        /// </summary>
        public string WriteAirportPackage(string path)
        {
            string icao = AirportProperties.ICAO;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // The folder is deleted if it already exists, so the CreateNew opens below start in an
            // empty folder.
            string tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }
            Directory.CreateDirectory(tempPath);

            using (MemoryStream stream = new MemoryStream())
            {
                if (cache.Read(icao.ToUpper(), stream, out var version))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    using (var reader = new StreamReader(stream))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        // FileMode.CreateNew throws if the file already exists; the freshly
                        // created temp folder rules that out.
                        using (var fileStream = File.Open(Path.Combine(tempPath, icao + ".geojson"), FileMode.CreateNew))
                        {
                            stream.CopyTo(fileStream);
                        }
                    }
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                if (cache.Read(icao.ToUpper() + "_taxidata", stream, out var version2))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    using (var reader = new StreamReader(stream))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        using (var fileStream = File.Open(Path.Combine(tempPath, icao + ".taxidata"), FileMode.CreateNew))
                        {
                            stream.CopyTo(fileStream);
                        }
                    }
                }
            }
            string filename = Path.Combine(path, string.Format("{0}.zip", icao.ToUpper()));
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            // With includeBaseDirectory set to false, the entries sit at the zip root under their
            // own file names. DownloadAirport recognises them by name suffix.
            System.IO.Compression.ZipFile.CreateFromDirectory(tempPath, filename, System.IO.Compression.CompressionLevel.Optimal, false);

            Directory.Delete(tempPath, true);
            return filename;
        }

        /// <summary>
        /// Load Airport from cache, DB- but local file for UWP DEV.
        /// </summary>
        public bool Load(string item, Airport airport = null, double elevationInMeters = double.MinValue)
        {
            // The Airport setter runs first, so AirportElevation is in place before
            // LoadDynamicObjects converts positions. Passing null keeps whatever elevation was set
            // earlier.
            Airport = airport;

            // In Database mode, item is an ICAO looked up in the cache, and a cache miss returns
            // false. In any other mode, item is a file path handed to LoadJson.
            if (FileSource == AirportFileSource.Database)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    if (cache.Read(item.ToUpper(), stream, out var version))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        using (var reader = new StreamReader(stream))
                        {
                            stream.Seek(0, SeekOrigin.Begin);
                            string json = reader.ReadToEnd();
                            // Clear runs only after a cache hit, so a miss leaves the objects list
                            // and the feature maps as they were.
                            Clear();
                            FeatureCollection featureCollection = JsonConvert.DeserializeObject<FeatureCollection>(json);
                            LoadFeatureCollection(elevationInMeters, featureCollection, false);
                            // Runs after LoadFeatureCollection because it scans allItemsArray, so
                            // it only sees items that are already stored there.
                            LoadDynamicObjects();
                        }

                        ShowTypeCounts();
                        return true;
                    }
                }
                return false;
            }
            var didLoad = LoadJson(item, elevationInMeters);
            if (didLoad)
            {
                ShowTypeCounts();
            }
            void ShowTypeCounts()
            {
                var types = allItemsArray.Where(x => x != null).GroupBy(x => x.ObjectType);
                foreach (var type in types)
                {
                }
            }
            return didLoad;
        }

        public bool LoadJson(string filename, double elevationInMeters = double.MinValue)
        {
            // A missing file throws from File.ReadAllText, and malformed JSON throws from the
            // deserializer; both exceptions reach the caller. An empty file returns false without
            // clearing anything.
            string data = File.ReadAllText(filename);
            if (!string.IsNullOrEmpty(data))
            {
                Clear();
                FeatureCollection featureCollection = JsonConvert.DeserializeObject<FeatureCollection>(data);
                LoadFeatureCollection(elevationInMeters, featureCollection, false);
                LoadDynamicObjects();
                return true;
            }
            return false;
        }

        /// <summary>
        /// LoadAirport assigns its filter argument here before calling Load.
        /// </summary>
        public SceneryObjectType[] LoadFilter { get; set; }

        /// <summary>
        /// Returns a loaded model for the ICAO, or null. In Database mode it makes up to three
        /// attempts. The first attempt downloads only when the manifest has a URL and the local
        /// etag is missing or differs from the manifest Id; every later attempt downloads
        /// unconditionally. A download exception skips straight to the next attempt, and an
        /// exception from Load or LoadTaxiwayGraph is recorded and retried as well. After three
        /// failures the last reason is sent to Analytics and null is returned.
        /// </summary>
        public static AirportPackageDataModel LoadAirport(string icao, Airport airport,
                                                          AirportFileManifest serverManifest,
                                                          SceneryObjectType[] filter = null)
        {
            if (FileSource == AirportFileSource.Database)
            {
                bool doDownload = false;

                AirportLoadFailureReason failureReason = AirportLoadFailureReason.Unknown;
                int retries = 3;
                for (int i = 0; i < retries; ++i)
                {
                    if (i > 0)
                    {
                        //redownload anyhow even if etag matches since something failed on previous loop
                        doDownload = true;
                    }

                    // The return value says whether a cache entry exists at all, separately from
                    // the etag text. The empty-etag branch below depends on that distinction.
                    bool hasLocalCopy = cache.ReadEtag(icao, out var localEtag);
                    if (serverManifest.Url != null)
                    {
                        bool loggedIn = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn;
                        // True only for a logged-in user who holds the SceneryEditors role.
                        bool editorSceneryPack = loggedIn &&
                            InfiniteRunwayGame.Instance.AuthManager.Status.User.HasRole(Role.SceneryEditors);
                        if (!hasLocalCopy || serverManifest.Id.ToString() != localEtag)
                        {
                            // For a scenery editor whose cached entry has an empty etag, the first
                            // attempt keeps the cached copy instead of downloading. Anyone else
                            // with a missing or different etag downloads. Example: manifest Id 42
                            // against a local etag "41" downloads, while an editor's entry with an
                            // empty etag does not.
                            if (hasLocalCopy && string.IsNullOrEmpty(localEtag) && editorSceneryPack)
                            {
                                //etag is empty resulting false etag comparison , so  don't die constantly .. really just need some 
                                //way to update etags grr , otherwise first update will lock us out in reset , the server version wil ALWAYS be newer resulting even 
                                // fresh installs constantly updating
                            }
                            else
                            {
                                doDownload = true;
                            }
                        }
                    }

                    if (doDownload)
                    {
                        try
                        {
                            // Wait blocks until the async download finishes. A failure surfaces as
                            // an AggregateException, which the catch below handles as a download
                            // failure.
                            DownloadAirport(icao, serverManifest).Wait();
                        }
                        catch (Exception)
                        {
                            failureReason = AirportLoadFailureReason.DownloadFailure;
                            continue;
                        }
                    }

                    try
                    {
                        // Each attempt builds a new instance, so data from a failed attempt is
                        // never part of the model that is returned.
                        var airportPackageDataModel = new AirportPackageDataModel();
                        airportPackageDataModel.LoadFilter = filter;
                        if (!airportPackageDataModel.Load(icao, airport))
                        {
                            throw new Exception("Error loading geojson file");
                        }
                        // Manifest is assigned only after Load succeeds, and before the taxiway
                        // graph is loaded.
                        airportPackageDataModel.Manifest = serverManifest;

                        airportPackageDataModel.LoadTaxiwayGraph();
                        return airportPackageDataModel;
                    }
                    catch (Exception)
                    {
                        failureReason = AirportLoadFailureReason.ModelLoadFailure;
                    }
                }

                Analytics.TrackError(new Exception($"Warning-  Airport loading failed {retries} times with reason {failureReason.ToString()}"));

                return null;
            }
            return null;
        }

        /// <summary>
        /// Downloads the package zip into the temp AirportPackages folder, named by manifest Id,
        /// and skips the download if that file already exists. Each .geojson entry is written to
        /// the cache under the ICAO, and each .taxidata entry under the ICAO plus "_taxidata". Both
        /// are tagged with the manifest Id as etag and with LastUploaded. If the zip cannot be
        /// read, the file is deleted; when it was already on disk before this call, a recursive
        /// call downloads it again, and a failure in that call ends the chain.
        /// </summary>
        public static async Task DownloadAirport(string icao, AirportFileManifest serverManifest)
        {
            string tempPath = Path.Combine(FileSystem.GetTempFolder(), "AirportPackages");
            string filename = Path.Combine(tempPath, string.Format("{0}.zip", serverManifest.Id));
            bool hasTriedOnce = false;
            if (!File.Exists(filename))
            {
                string folder = Path.GetDirectoryName(filename);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                var stream = await ApiCall.DownloadAirportPackage(serverManifest.Url.OriginalString);
                using (var fileStream = File.OpenWrite(filename))
                {
                    await stream.CopyToAsync(fileStream);
                }

                // Ensures the file exists after writing; if it is absent, the method throws before
                // any unpacking starts.
                if (!File.Exists(filename))
                {
                    throw new FileNotFoundException("Zip file download and write failed");
                }
                // Set only when this call downloaded the zip itself. The catch below uses it to
                // allow at most one fresh download.
                hasTriedOnce = true;
            }
            try
            {
                // A LastUploaded year below the cutoff checked here is replaced with 30 days
                // before the current UTC time. This changes the caller's manifest object before
                // its value is stored with the cache entries.
                if (serverManifest.LastUploaded.Year < 2020)
                {
                    serverManifest.LastUploaded = DateTime.UtcNow - TimeSpan.FromDays(30);
                }
                using (var zip = System.IO.Compression.ZipFile.OpenRead(filename))
                foreach (var entry in zip.Entries)
                {
                    // The test is on the entry's file name suffix only. If several entries match,
                    // each later one overwrites the same cache key.
                    if (entry.Name.EndsWith("geojson"))
                    {
                        using (var entryStream = entry.Open())
                        {
                            using (var entryMem = new MemoryStream())
                            {
                                entryStream.CopyTo(entryMem);
                                entryMem.Seek(0, SeekOrigin.Begin);
                                cache.Write(icao, entryMem, serverManifest.Id.ToString(),
                                    serverManifest.LastUploaded); ;
                            }
                        }
                    }
                    else if (entry.Name.EndsWith("taxidata"))
                    {
                        using (var entryStream = entry.Open())
                        {
                            using (var entryMem = new MemoryStream())
                            {
                                entryStream.CopyTo(entryMem);
                                entryMem.Seek(0, SeekOrigin.Begin);
                                cache.Write(icao + "_taxidata", entryMem, serverManifest.Id.ToString(),
                                    serverManifest.LastUploaded); ;
                            }
                        }
                    }
                }

                return;
            }
            catch (InvalidDataException e)
            {
                File.Delete(filename);
                //redownload, try once 
                if (!hasTriedOnce)
                {
                    await DownloadAirport(icao, serverManifest);
                }
            }
        }

        /// <summary>
        /// Writes an empty FeatureCollection and a "Local Only" manifest into the content airport
        /// files folder, then loads it back straight from the written geojson file.
        /// </summary>
        public static AirportPackageDataModel CreateAirportFile(Airport airport)
        {
            // Formatting with no arguments leaves the path text as written. The folder is created
            // when it is missing.
            string folder = FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot, string.Format("Content/Airport Assets/Airport Files/", new object[0])));
            if (!FileSystem.DirectoryExists(folder))
            {
                FileSystem.CreateDirectory(folder);
            }
            AirportFileManifest airportFileManifest = new AirportFileManifest();
            airportFileManifest.Name = airport.Definition.ICAO;
            string manifestFilename = Path.Combine(folder, airportFileManifest.Name + ".json");
            string geojsonFilename = Path.Combine(folder, airportFileManifest.Name + ".geojson");
            // Any existing GeoJSON for this ICAO is overwritten with an empty feature collection.
            File.WriteAllText(geojsonFilename, "{\"type\": \"FeatureCollection\",\"features\": [] }");
            // The manifest is marked "Local Only" and dated from the file's write time only when
            // the write produced a file.
            if (FileSystem.FileExists(geojsonFilename))
            {
                airportFileManifest.Status = "Local Only";
                airportFileManifest.Date = new FileInfo(geojsonFilename).LastWriteTime;
            }
            Serializer.SerializeJsonToFile_NewtonSoft(manifestFilename, airportFileManifest);
            AirportPackageDataModel airportPackageDataModel = new AirportPackageDataModel();
            airportPackageDataModel.Airport = airport;
            // Loads through LoadJson directly, whatever FileSource is set to. Airport was assigned
            // just before, so AirportElevation comes from it.
            if (!airportPackageDataModel.LoadJson(geojsonFilename))
            {
                throw new Exception("Error loading geojson file");
            }
            airportPackageDataModel.Manifest = airportFileManifest;
            return airportPackageDataModel;
        }
        #endregion

        /// <summary>
        /// Resets only the objects list and the two feature collections. allItemsArray, the packed
        /// and sparse arrays, and lists such as Runways and Pavements are left as they are.
        /// </summary>
        private void Clear()
        {
            objects.Clear();
            loadedFeaturesDictionary.Clear();
            unknownFeaturesList.Clear();
        }

        #region Load Dynamic Objects

        private void DestroyDynamicObjects()
        {
        }

        /// <summary>
        /// For each model item whose ModelRefName equals the name compared below, the method finds
        /// the start location nearest the line the model faces. It then creates a stand guidance
        /// instrument carrying that gate's position and name, or a placeholder gate when none
        /// qualifies, and applies the instrument to the model's display node.
        /// </summary>
        private void LoadDynamicObjects()
        {
            for (int i = 0; i < allItemsArray.Length; i++)
            {
                SceneryManagerModelItem schedulerModelItem2 = allItemsArray[i] as SceneryManagerModelItem;
                if (schedulerModelItem2 != null && string.Compare(schedulerModelItem2.ModelRefName, "safedock_t1") == 0)
                {
                    // Latitude and longitude are cast to float before conversion to radians. Every
                    // point uses AirportElevation as its height, so all the points lie at one
                    // level.
                    Alvatec.Framework.Geodesy.LatLonToWorld(Alvatec.Framework.Ellipsoid.Default, Alvatec.Framework.MathHelperD.ToRadians((float)schedulerModelItem2.latitude),
                        Alvatec.Framework.MathHelperD.ToRadians((float)schedulerModelItem2.longitude), AirportElevation, out Alvatec.Framework.Vector3D position2, out Alvatec.Framework.Vector3D _);

                    // Projects a point 100.0 along the model's orientation; only that point's
                    // normal is kept. position2 and normal2 are then the reference for every
                    // cross-track test below.
                    Alvatec.Framework.Geodesy.Destination(Alvatec.Framework.Ellipsoid.Default, position2, 100.0, Alvatec.Framework.MathHelperD.ToRadians(schedulerModelItem2.Orientation), out Alvatec.Framework.Vector3D position5);
                    Alvatec.Framework.Geodesy.WorldToNormal(Alvatec.Framework.Ellipsoid.Default, ref position5, out Alvatec.Framework.Vector3D normal2, out double _);
                    double smallestCrossTrackDistance2 = double.MaxValue;
                    double crossTrackDistance3 = double.MaxValue;
                    SceneryManagerStartLocation newGateSceneryManagerStartLocation2 = null;
                    for (int j = 0; j < allItemsArray.Length; j++)
                    {
                        if (!(allItemsArray[j] is SceneryManagerStartLocation schedulerStartLocation2))
                        {
                            continue;
                        }
                        Alvatec.Framework.Geodesy.LatLonToWorld(Alvatec.Framework.Ellipsoid.Default, Alvatec.Framework.MathHelperD.ToRadians((float)schedulerStartLocation2.latitude),
                            Alvatec.Framework.MathHelperD.ToRadians((float)schedulerStartLocation2.longitude), AirportElevation, out Alvatec.Framework.Vector3D position3, out Alvatec.Framework.Vector3D _);
                        Alvatec.Framework.Vector3D crossTrackPoint2 = Alvatec.Framework.Vector3D.Zero;
                        double crossTrackDistance1 = Math.Abs(Alvatec.Framework.Geodesy.CrossTrackDistance(Alvatec.Framework.Ellipsoid.Default, ref position2, ref normal2, ref position3));
                        Alvatec.Framework.Geodesy.GetCrossTrackPoint(Alvatec.Framework.Ellipsoid.Default, ref position2, ref normal2, ref position3, ref crossTrackPoint2);
                        Alvatec.Framework.Geodesy.WorldToNormal(Alvatec.Framework.Ellipsoid.Default, ref crossTrackPoint2, out Alvatec.Framework.Vector3D normal3, out double _);
                        var distanceToModel2 = Math.Abs(Alvatec.Framework.Geodesy.Distance(Alvatec.Framework.Ellipsoid.Default, position2, normal3));
                        // A start location wins only if its cross-track distance is below 3.0, its
                        // distance from the model is below 40.0, and both values are smaller than
                        // the best so far. Example: a candidate at 1.0 and 25 replaces a best of
                        // 2.0 and 30, but one at 0.5 and 35 does not, because its distance is
                        // larger.
                        if (crossTrackDistance1 < smallestCrossTrackDistance2 && distanceToModel2 < crossTrackDistance3 && crossTrackDistance1 < 3.0 && distanceToModel2 < 40.0)
                        {
                            newGateSceneryManagerStartLocation2 = schedulerStartLocation2;
                            smallestCrossTrackDistance2 = crossTrackDistance1;
                            crossTrackDistance3 = distanceToModel2;
                        }
                    }

                    SceneryManagerStartLocation schedulerStartLocation3 = newGateSceneryManagerStartLocation2;
                    InstrumentConfiguration instrumentConfiguration = new InstrumentConfiguration();
                    // No matching gate, this will show an error (only in your instrument, you can't see other instruments
                    // with the wrong gate name)
                    instrumentConfiguration.Name = schedulerStartLocation3 != null ? schedulerStartLocation3.Name : "__unassigned_gate_";
                    instrumentConfiguration.Instrument = "stand_guidance_safedock_t1";
                    instrumentConfiguration.NodeNames = new string[] { "display" };
                    if (schedulerStartLocation3 != null)
                    {
                        instrumentConfiguration.InitialStates = new StateConfiguration[]
                        {
                            new StateConfiguration() { Name = "latitude", Value = schedulerStartLocation3.latitude.ToString() },
                            new StateConfiguration() { Name = "longitude", Value = schedulerStartLocation3.longitude.ToString() },
                            new StateConfiguration() { Name = "orientation", Value = schedulerStartLocation3.Orientation.ToString() },
                            new StateConfiguration() { Name = "gate_name", Value = schedulerStartLocation3.Name }
                        };
                    }
                    else
                    {
                        instrumentConfiguration.InitialStates = new StateConfiguration[]
                        {
                            new StateConfiguration() { Name = "gate_name", Value = "GATE AUTO DETECT ERROR" }
                        };
                    }
                    var l = new AircraftBase.InternalInstrumentDefinition();
                    // The path joins a fixed prefix, the airport ICAO and the gate name. Two
                    // models matched to the same gate, or two unmatched models, therefore produce
                    // the same path. Airport must be set for this line.
                    var path = $"renlelix/{Airport.Definition.ICAO}/{instrumentConfiguration.Name}";
                    l.Path = path;
                    l.Configuration = instrumentConfiguration;
                    instruments.Add(l);
                    // Initial states are applied after Create, and only for handles that resolve.
                    // States whose type is neither double nor string are skipped. Values were
                    // written with ToString and are read back with double.Parse, both in the
                    // current culture.
                    l.Handle = InstrumentManager.Create(l.Configuration.Instrument, l.Path, l.Inputs.ToArray());
                    foreach (StateConfiguration state in l.Configuration.InitialStates)
                    {
                        StateHandle stateHandle = StateManager.GetHandle($"{l.Path}/{state.Name}");
                        if (stateHandle != StateHandle.Invalid)
                        {
                            Type stateType = StateManager.GetStateType(stateHandle);
                            if (stateType == typeof(double))
                            {
                                StateManager.SetValue(stateHandle, double.Parse(state.Value));
                            }
                            else if (stateType == typeof(string))
                            {
                                StateManager.SetValue(stateHandle, state.Value);
                            }
                        }
                    }

                    if (l.Configuration.NodeNames != null)
                    {
                        foreach (string nodeName in l.Configuration.NodeNames)
                        {
                            // Binds the instrument to each listed node of this model's ModelID;
                            // here the only node is "display".
                            InstrumentManager.ApplyInstrument(l.Path, nodeName, schedulerModelItem2.ModelID);
                        }
                    }
                }
            }
        }
        #endregion

        #region Scenary Manager Item Handling

        /// <summary>
        /// Moves the ID to the end of its type's list; Remove followed by Add leaves exactly one
        /// copy. IDs of any other type only trigger Invalidate.
        /// </summary>
        internal void MoveItemToTop(int id)
        {
            SceneryManagerItemBase sceneryObject = GetObjectInfo(id);
            if (sceneryObject.ObjectType == SceneryObjectType.TaxiLine)
            {
                TaxiwayLines.Remove(id);
                TaxiwayLines.Add(id);
            }
            else if (sceneryObject.ObjectType == SceneryObjectType.Pavement)
            {
                Pavements.Remove(id);
                Pavements.Add(id);
            }
            Invalidate(false);
        }

        /// <summary>
        /// Up means one position toward the end of the list. Example: in [5, 7, 9], moving 7 up
        /// gives [5, 9, 7]. Moving 9 changes nothing, because it is already last.
        /// </summary>
        internal void MoveItemUp(int id)
        {
            SceneryManagerItemBase sceneryObject = GetObjectInfo(id);
            if (sceneryObject.ObjectType == SceneryObjectType.TaxiLine)
            {
                int index = TaxiwayLines.IndexOf(id);
                if (index < TaxiwayLines.Count && index < (TaxiwayLines.Count - 1))
                {
                    TaxiwayLines.Remove(id);
                    TaxiwayLines.Insert(index + 1, id);
                }
            }
            else if (sceneryObject.ObjectType == SceneryObjectType.Pavement)
            {
                int index = Pavements.IndexOf(id);
                if (index < Pavements.Count && index < (Pavements.Count - 1))
                {
                    Pavements.Remove(id);
                    Pavements.Insert(index + 1, id);
                }
            }
            Invalidate(false);
        }

        /// <summary>
        /// Down means one position toward the start of the list. Example: in [5, 7, 9], moving 7
        /// down gives [7, 5, 9]. Moving 5 changes nothing, because it is at index 0.
        /// </summary>
        internal void MoveItemDown(int id)
        {
            SceneryManagerItemBase sceneryObject = GetObjectInfo(id);
            if (sceneryObject.ObjectType == SceneryObjectType.TaxiLine)
            {
                int index = TaxiwayLines.IndexOf(id);
                if (index > 0)
                {
                    TaxiwayLines.Remove(id);
                    TaxiwayLines.Insert(index - 1, id);
                }
            }
            else if (sceneryObject.ObjectType == SceneryObjectType.Pavement)
            {
                int index = Pavements.IndexOf(id);
                if (index > 0)
                {
                    Pavements.Remove(id);
                    Pavements.Insert(index - 1, id);
                }
            }
            Invalidate(false);
        }

        /// <summary>
        /// The bottom is index 0, the opposite end from MoveItemToTop.
        /// </summary>
        internal void MoveItemToBottom(int id)
        {
            var sceneryObject = GetObjectInfo(id);
            if (sceneryObject.ObjectType == SceneryObjectType.TaxiLine)
            {
                TaxiwayLines.Remove(id);
                TaxiwayLines.Insert(0, id);
            }
            else if (sceneryObject.ObjectType == SceneryObjectType.Pavement)
            {
                Pavements.Remove(id);
                Pavements.Insert(0, id);
            }
            Invalidate(false);
        }
        #endregion

        #region Scenery Manager XML Methods

        #region Scenery Manager Item Management


        /// <summary>
        /// Adds features from a GeoJSON file through LoadFeatureCollection without calling Clear,
        /// so the existing scenery stays. An empty file returns false. Any exception, such as a
        /// missing file, bad JSON or an unset Airport, is caught and also returns false.
        /// </summary>
        public bool AddJsonFromFile(string filename, SceneryObjectType objectType)
        {
            try
            {
                string data = File.ReadAllText(filename);
                if (!string.IsNullOrEmpty(data))
                {
                    FeatureCollection featureCollection = JsonConvert.DeserializeObject<FeatureCollection>(data);

                    //Only apply default facade if the building is loaded from non GeoJSON file
                    foreach (var feature in featureCollection.Features)
                    {
                        // Only non-point features imported as type None with no "renlelix"
                        // property get the default facade. Points, and features that already carry
                        // settings, are left alone.
                        if (objectType == SceneryObjectType.None && feature.Geometry.Type != GeoJSONObjectType.Point && !feature.Properties.ContainsKey("renlelix"))
                        {
                            // Default settings attached under the property key checked above.
                            // Non-point features imported as type None get this facade when they
                            // carry no settings of their own.
                            string defaultFacade = "{   \"FacadeAssignments\": [ ],    \"Facade\": \"Small Office Building\"}";
                            feature.Properties.Add("renlelix", defaultFacade);
                        }
                    }
                    LoadFeatureCollection(Airport.ElevationInMeters, featureCollection, true, objectType);
                    return true;
                }
            }
            catch (Exception)
            {

            }
            return false;
        }

        #endregion
        #endregion
    }
}
