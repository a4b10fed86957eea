using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Reading the aviation database into its providers, and the searches the game makes in it:
    /// airports by name, by area and by distance, their frequencies, airspaces and waypoints.
    /// </summary>
    public partial class AviationDataManager
    {
        /// <summary>
        /// Metres per degree of latitude, to turn a range into a search box.
        /// </summary>
        private const double MetersPerDegree = 111320.0;

        /// <summary>
        /// The database's sections: 1 airspaces, 2 airports, 3 the waypoint tree, 4 the airspace
        /// tree, 10 the airport records, 12 and 13 the coastlines.
        /// </summary>
        private void ParseAviationDB(int length, DatabaseFilesystem dataSource)
        {
            AirspaceDefinitions = new AirspaceDefinitionProvider(dataSource);
            AirportDefinitions = new AirportDefinitionProvider(dataSource);
            AviationData = new AviationDataProvider(dataSource, dataSource.BaseOffset(3));
            LoadingState = DatabaseLoadingState.Ready;
        }

        public partial class AirportDefinitionProvider
        {
            public uint LoadTime { get; private set; }

            /// <summary>
            /// Forgets the airports read so far; they are read again from the database.
            /// </summary>
            public void Load(uint time)
            {
                LoadTime = time;
                cache = new LifoCache<int, AirportDefinition>(200);
            }

            public AirportDefinition GetAirportFromId(int id)
            {
                if (!cache.Get(id, out AirportDefinition airport))
                {
                    airport = AirportDefinition.GetById(dataSource, 0xA0000000 | (uint)id);
                    cache.AddToCache(id, airport);
                }
                return airport;
            }

            public string GetICAOFromId(int id)
            {
                return GetAirportFromId(id)?.ICAO;
            }
        }

        public partial class AirspaceDefinitionProvider
        {
            public void SearchAirspaces(double minX, double minY, double maxX, double maxY, List<Airspace> results)
            {
                var ids = new List<int>();
                int states = 0;
                rTree.Search(new RTree<uint>.BoundingBox((float)minX, (float)minY, (float)maxX, (float)maxY), ref states, ids, dataSource, airspaceArray);
                foreach (int id in ids)
                {
                    if (!cache.Get(id, out Airspace airspace))
                    {
                        airspace = Airspace.GetById(dataSource, (uint)id);
                        cache.AddToCache(id, airspace);
                    }
                    if (airspace != null)
                        results.Add(airspace);
                }
            }
        }

        private bool Ready => LoadingState == DatabaseLoadingState.Ready;

        /// <summary>
        /// The vector tile set named by the end of uri (e.g. "aviation"), its tiles from the tile
        /// server of the settings, its levels and manifest from its database in the content
        /// (aviation.tiles.db, beside the aviation database aviation.db); null while that database
        /// is not there.
        /// </summary>
        private static VectorTileFetcher OpenVectorTiles(string uri, int maxTileLevel)
        {
            string tileSet = uri.Substring(uri.LastIndexOf('/') + 1);
            string path = Path.Combine(AppContext.BaseDirectory, "Content", tileSet + ".tiles.db");
            if (!File.Exists(path) || !Uri.IsWellFormedUriString(ApplicationSettings.Instance.TileServer, UriKind.Absolute))
                return null;
            var database = new DatabaseFilesystem();
            database.Open(path);
            var tileSource = new HttpTileSource(new SqliteTileCache(Path.Combine(FileSystem.ContentRoot, "TileCache"), 256 * 1024 * 1024, 4L));
            tileSource.SetUri(new Uri(ApplicationSettings.Instance.TileServer), "{tileset}/{face}/{level}/{x}/{y}");
            return new VectorTileFetcher(database, tileSource, tileSet, "manifest", "metadata");
        }

        /// <summary>
        /// The waypoint of that name nearest to near (any of that name when near is null).
        /// </summary>
        public IWaypoint FindWaypoint(string name, IWaypoint near)
        {
            if (!Ready)
                return null;
            var found = new List<IWaypoint>();
            AviationData.SearchWaypointsByName(name, found);
            return found.Where(w => string.Equals(w.ICAO, name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(w => near == null ? 0 : Coordinate.Distance(near.Location, w.Location)).FirstOrDefault();
        }

        /// <summary>
        /// Airports whose ICAO code or name holds the query (the first ones when it is empty),
        /// and unless airportsOnly the other waypoints of that name; at most maxResults.
        /// </summary>
        public List<IWaypoint> SearchNavdata(bool airportsOnly, string query, int maxResults)
        {
            var results = new List<IWaypoint>();
            if (!Ready)
                return results;
            if (string.IsNullOrWhiteSpace(query))
            {
                for (int id = 0; id < AirportDefinitions.AirportCount && results.Count < maxResults; id++)
                    results.Add(AirportDefinitions.GetAirportFromId(id));
                return results;
            }
            AviationData.SearchWaypointsByName(query, results);
            return results.Where(w => !airportsOnly || w is AirportDefinition).Take(maxResults).ToList();
        }

        public void DownloadSceneryManifest()
        {
        }

        public AirportDefinition GetAirportDefinition(string ICAOCode)
        {
            if (!Ready)
                return null;
            var found = new List<IWaypoint>();
            AviationData.SearchWaypointsByName(ICAOCode, found);
            return found.OfType<AirportDefinition>().FirstOrDefault(a => string.Equals(a.ICAO, ICAOCode, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Range in metres, nearest first.
        /// </summary>
        public IList<AirportDefinition> GetAirportsInRange(Coordinate coord, float range)
        {
            if (!Ready)
                return new List<AirportDefinition>();
            double degrees = range / MetersPerDegree;
            var found = new List<IWaypoint>();
            AviationData.SearchWaypoints(coord.Longitude - degrees, coord.Latitude - degrees, coord.Longitude + degrees, coord.Latitude + degrees, found);
            return found.OfType<AirportDefinition>().Where(a => Coordinate.Distance(coord, a.Location) <= range)
                .OrderBy(a => Coordinate.Distance(coord, a.Location)).ToList();
        }

        public AirportDefinition GetNearestAirport(Coordinate coordinate)
        {
            return GetAirportsInRange(coordinate, 50000.0f).FirstOrDefault();
        }

        public Dictionary<Guid, Frequency> GetFrequenciesInRange(Coordinate coordinate, int range)
        {
            var frequencies = new Dictionary<Guid, Frequency>();
            foreach (AirportDefinition airport in GetAirportsInRange(coordinate, range))
                foreach (Frequency frequency in airport.Frequencies)
                    frequencies[Identify(airport, frequency)] = frequency;
            return frequencies;
        }

        /// <summary>
        /// The frequency of that id: the id holds its airport's id and the frequency. Every id
        /// names its airport, so there is nothing more to search.
        /// </summary>
        public Frequency GetFrequencyById(Guid id, bool searchAll = false)
        {
            if (!Ready)
                return null;
            byte[] bytes = id.ToByteArray();
            var airport = AirportDefinitions.GetAirportFromId(BitConverter.ToInt32(bytes, 0) & 0x0FFFFFFF);
            long integerFrequency = BitConverter.ToInt64(bytes, 8);
            var frequency = airport?.Frequencies.Find(f => f.IntegerFrequency == integerFrequency);
            if (frequency != null)
                Identify(airport, frequency);
            return frequency;
        }

        private static Guid Identify(AirportDefinition airport, Frequency frequency)
        {
            frequency.Airport = airport;
            frequency.FrequencyID = new Guid((int)airport.Id, 0, 0, BitConverter.GetBytes((long)frequency.IntegerFrequency));
            return frequency.FrequencyID;
        }

        public Airspace[] GetAirspacesInRange(Coordinate coord, int range)
        {
            var airspaces = new List<Airspace>();
            if (Ready)
            {
                double degrees = range / MetersPerDegree;
                AirspaceDefinitions.SearchAirspaces(coord.Longitude - degrees, coord.Latitude - degrees, coord.Longitude + degrees, coord.Latitude + degrees, airspaces);
            }
            return airspaces.ToArray();
        }

        public double GetMaxRange(ATCEntityType type)
        {
            return rangeByFrequency.TryGetValue(type, out float range) ? range : 0;
        }
    }
}
