/*
 * Finds airports within a radius of a longitude/latitude point by reading small tiles of airport
 * ids from a quadtree stored in the database filesystem. Search chooses a quadtree level from the
 * radius and fetches the block of tiles around the point, wrapping tile indices at the edges.
 * LoadTileAndItsChildren measures each airport's planar distance in degrees and inserts matches
 * into a SortedList keyed by that distance. With deepSearch it also descends into child tiles down
 * to MaxLevel. Load finds a tile's record through the decimal key built by TileXYToQuadKey, and
 * whole search results are memoized as (distance, airport id) pairs.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class AirportLocationTileSampler : TileSampler<AirportDefinition, AirportDefinition>
    {
        public int MaxLevel { get; private set; }
        public int MinLevel { get; private set; }

        private DatabaseFilesystem dataSource;
        private AviationDataManager.AirportDefinitionProvider airportDefinitions;
        /// <summary>
        /// Keys are the query rounded to degreeDigitPrecision decimals plus the deepSearch flag.
        /// Values hold airport ids rather than definitions, so a hit resolves each id again through
        /// airportDefinitions.
        /// </summary>
        private LifoCache<Tuple<float, float, float, bool>, List<Tuple<double, int>>> searchCache;

        private static readonly int maxItemPerTile = 5;
        private static readonly int degreeDigitPrecision = 2; // 2 decimal places is about 0.001 degrees visually accurate

        public AirportLocationTileSampler(DatabaseFilesystem dataSource, AviationDataManager.AirportDefinitionProvider airportDefinitions, int cacheCapacity = 100)
            : base((int)(Math.Sqrt(maxItemPerTile) + 1), cacheCapacity, 0, 1)
        {
            this.dataSource = dataSource;
            this.airportDefinitions = airportDefinitions;
            // Search clamps the level it computes into the range read from this stored TilesInfo
            // record.
            var ti = dataSource.ReadFile<TilesInfo>("airportTilesInfo", false);
            MinLevel = ti.minLevel;
            MaxLevel = ti.maxLevel;

            searchCache = new LifoCache<Tuple<float, float, float, bool>, List<Tuple<double, int>>>(30);
        }

        public void Search(double lon, double lat, double radiusDegrees, SortedList<double, AirportDefinition> results, bool deepSearch = false)
        {
            var sw = Stopwatch.StartNew();

            var key = new Tuple<float, float, float, bool>(
                (float)System.Math.Round(lat, degreeDigitPrecision),
                (float)System.Math.Round(lon, degreeDigitPrecision),
                (float)System.Math.Round(radiusDegrees, degreeDigitPrecision),
                deepSearch);

            List<Tuple<double, int>> cachedResults;

            // On a hit, a pair whose distance key is already in results is skipped, so entries the
            // caller passed in are kept.
            if (searchCache.Get(key, out cachedResults))
            {
                // this is a cache hit
                for (int j = 0; j < cachedResults.Count; j++)
                {
                    if (!results.ContainsKey(cachedResults[j].Item1))
                    {
                        results.Add(cachedResults[j].Item1, airportDefinitions.GetAirportFromId(cachedResults[j].Item2));
                    }
                }
                return;
            }

            // The bit-counting loop leaves levelMask at floor(log2(360 / radius)), with a count of
            // at least 2. Example: radius 1 gives 360, which has 9 bits, so levelMask is 8; that
            // is 256 tiles per side, each 1.40625 degrees wide and 0.703125 degrees high, before
            // clamping to MinLevel..MaxLevel.
            uint tileBoundaryCount = (uint)Math.Max(Math.Abs((360 / radiusDegrees)), 2);
            int levelMask = 0;
            while (tileBoundaryCount > 0)
            {
                levelMask++;
                tileBoundaryCount >>= 1;
            }
            levelMask--;

            int level = Math.Max(Math.Min(levelMask, MaxLevel), MinLevel);
            int tilesPerSide = 1 << level;
            double tileWidth = 360.0 / tilesPerSide; //lon
            double tileHeight = 180.0 / tilesPerSide; // lat

            // Indices count from the (-180, -90) corner. A point at exactly lon 180 lands one past
            // the last tile, and the modulo below wraps it back.
            int tileX = (int)((lon + 180) / tileWidth);
            int tileY = (int)((lat + 90) / tileHeight);

            TileKey tileKey = new TileKey
            {
                Level = level
            };

            AirportDefinition[] buffer = new AirportDefinition[maxItemPerTile];

            int upperX = tileX + 1;
            int upperY = tileY + 1;
            // With one or two tiles per side, a 3-wide window would wrap onto tiles it has already
            // visited, so only index-1..index is scanned. With a single tile both indices wrap to
            // 0, and the Id check in LoadTileAndItsChildren absorbs the repeat.
            if (tilesPerSide <= 2)
            {
                upperX = tileX;
                upperY = tileY;
            }

            // y0 steps through X indices and x0 through Y indices. Adding tilesPerSide before the
            // modulo keeps -1 from going negative; with 256 tiles, -1 becomes 255.
            for (int y0 = tileX - 1; y0 <= upperX; ++y0)
            {
                tileKey.X = (y0 + tilesPerSide) % tilesPerSide;
                for (int x0 = tileY - 1; x0 <= upperY; ++x0)
                {
                    tileKey.Y = (x0 + tilesPerSide) % tilesPerSide;
                    LoadTileAndItsChildren(tileKey, buffer, lon, lat, radiusDegrees, results, deepSearch);
                }
            }

            // if not found in cache, search and add to cache to be used next time
            if (!searchCache.ContainsKey(key))
            {
                // Every entry now in results is stored, including entries the caller supplied,
                // with Id narrowed to int.
                cachedResults = new List<Tuple<double, int>>(results.Count);
                for (int i = 0; i < results.Count; i++)
                {
                    cachedResults.Add(new Tuple<double, int>(results.Keys[i], (int)results.Values[i].Id));
                }

                searchCache.AddToCache(key, cachedResults);
            }
        }

        /// <summary>
        /// The buffer holds up to maxItemPerTile airports, and the first null ends the list. Load
        /// writes a null after the last id when a tile is not full.
        /// </summary>
        private void LoadTileAndItsChildren(TileKey tileKey, AirportDefinition[] buffer, double lon, double lat, double radiusDegrees, SortedList<double, AirportDefinition> results, bool deepSearch)
        {
            object meta = null;
            if (Fetch(tileKey, buffer, out meta))
            {
                foreach (AirportDefinition ad in buffer)
                {
                    if (ad == null)
                        break;

                    // Airports across the antimeridian still come out close: lon 179 against -179
                    // gives 358, which reduces to -2, and squaring removes the sign. The distance
                    // is Euclidean in degrees, not great-circle.
                    var dx = Math.Abs(ad.Location.Longitude - lon);
                    while (dx > 180)
                        dx -= 360;

                    var dy = Math.Abs(ad.Location.Latitude - lat);
                    while (dy > 90)
                        dy -= 180;


                    var distance = Math.Sqrt((dy * dy) + (dx * dx));

                    if (distance < radiusDegrees)
                    {
                        AirportDefinition matchingAp = null;
                        // SortedList needs unique keys. If a different airport already holds this
                        // distance, the key is nudged up by 1e-6 until it is free. If the same
                        // airport is found at that key, it is not added again.
                        while (results.TryGetValue(distance, out matchingAp) && matchingAp.Id != ad.Id)
                            distance += 0.000001;

                        if (matchingAp == null || matchingAp.Id != ad.Id)
                            results.Add(distance, ad);
                    }
                }

                // Children are visited only after this tile's buffer loop ends, which is what lets
                // the recursion reuse one buffer. The children are visited in the order (2X,2Y),
                // (2X+1,2Y), (2X+1,2Y+1), (2X,2Y+1), and each child descends further only if its
                // own Fetch succeeds.
                if (deepSearch && tileKey.Level < MaxLevel)
                {
                    // search child tiles:
                    var nextLevel = tileKey.Level + 1;
                    var tilesPerSide = 1 << nextLevel;
                    var nextTileWidth = 360.0 / tilesPerSide; //lon
                    var nextTileHeight = 180.0 / tilesPerSide; // lat

                    var childTileKey = new TileKey(nextLevel, tileKey.X * 2, tileKey.Y * 2);

                    LoadTileAndItsChildren(childTileKey, buffer, lon, lat, radiusDegrees, results, deepSearch);
                    childTileKey.X += 1;
                    LoadTileAndItsChildren(childTileKey, buffer, lon, lat, radiusDegrees, results, deepSearch);
                    childTileKey.Y += 1;
                    LoadTileAndItsChildren(childTileKey, buffer, lon, lat, radiusDegrees, results, deepSearch);
                    childTileKey.X -= 1;
                    LoadTileAndItsChildren(childTileKey, buffer, lon, lat, radiusDegrees, results, deepSearch);
                }
            }
        }

        protected override bool Load(TileKey tileKey, AirportDefinition[] tileData, ref object tileMetaData)
        {
            var boltName = TileXYToQuadKey(tileKey.X, tileKey.Y, tileKey.Level);

            // Clearing slot 0 first makes a tile with no record read as empty to readers that stop
            // at the first null.
            tileData[0] = null;
            var locations = dataSource.ReadArrayItem<ushort[]>("airportLocations", boltName, true);

            if (locations != null && locations.Length > 0)
            {
                var i = 0;
                foreach (var loc in locations)
                    tileData[i++] = airportDefinitions.GetAirportFromId(loc);

                if (i < maxItemPerTile)
                    tileData[i] = null;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a base-10 key with one digit, 1 to 4, per level, taken from that level's x and y
        /// bits; bit 0 becomes the units digit. Example: x=2, y=1, level 2: bit 0 gives 0+2+1 = 3,
        /// bit 1 gives (1+0+1)*10 = 20, so the key is 23. Level 0 returns 0.
        /// </summary>
        public static long TileXYToQuadKey(int x, int y, int level)
        {
            long result = 0;
            int decimalPowerMultiplier = 1;
            for (int i = 1; i <= level; i++)
            {
                long digit = 0;
                long quadrant = (1 << (i - 1));
                if ((x & quadrant) != 0)
                    digit++;
                if ((y & quadrant) != 0)
                    digit += 2;

                // digit range is now 1-4 for quad key calculation, 0 is ignored.
                // This ensure that all levels are constant number of digits.
                digit += 1;

                // For readability - decimal system
                digit *= decimalPowerMultiplier;

                result += digit;
                decimalPowerMultiplier *= 10;    // start next digit
            }

            // Catches only an overflow that wraps the long negative.
            if (result < 0)
                throw new Exception($"Max value reached for QuadKey");

            return result;
        }

        /// <summary>
        /// Protobuf record that the constructor reads from airportTilesInfo; member numbers 1 and 2
        /// fix the wire format.
        /// </summary>
        [ProtoContract]
        public class TilesInfo
        {
            [ProtoMember(1)]
            public int minLevel;
            [ProtoMember(2)]
            public int maxLevel;
        }
    }
}
