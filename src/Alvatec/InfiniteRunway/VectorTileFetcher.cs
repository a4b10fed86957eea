using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alvatec.Framework;
using LZ4;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Fetcher of vector tiles.
    /// </summary>
    public class VectorTileFetcher
    {
        /// <summary>
        /// Description of the tileset.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public struct TilesInfo
        {
            /// <summary>
            /// The minimum supported tile level.
            /// </summary>
            [ProtoBuf.ProtoMember(1)]
            public int MinTileLevel;
            /// <summary>
            /// The maximum supported tile level.
            /// </summary>
            [ProtoBuf.ProtoMember(2)]
            public int MaxTileLevel;
            /// <summary>
            /// The level of detail increment between quadtree levels.
            /// </summary>
            [ProtoBuf.ProtoMember(3)]
            public int TileLevelIncrement;
        }
        /// <summary>
        /// The name of the aviation tileset of vector tiles.
        /// </summary>
        public static readonly String AVIATION_TILESET_NAME = "VectorAviationTileSet";
        /// <summary>
        /// The file name that contains the description of the aviation tileset.
        /// </summary>
        public static readonly String AVIATION_TILES_INFO_FILENAME = "vectorAviationTilesInfo";
        /// <summary>
        /// The file name that contains the manifest of the  aviation tileset.
        /// </summary>
        public static readonly String AVIATION_TILES_MANIFEST_FILENAME = "vectorAviationTilesManifest";
        /// <summary>
        /// The name of the administrative boundary tileset of vector tiles.
        /// </summary>
        public static readonly String ADMIN_TILESET_NAME = "VectorAdminTileSet";
        /// <summary>
        /// The file name that contains the description of the administrative boundary tileset.
        /// </summary>
        public static readonly String ADMIN_TILES_INFO_FILENAME = "vectorAdminTilesInfo";
        /// <summary>
        /// The file name that contains the manifest of the tileset administrative boundary tileset.
        /// </summary>
        public static readonly String ADMIN_TILES_MANIFEST_FILENAME = "vectorAdminTilesManifest";
        /// <summary>
        /// A builder used to transform tile xy to quad key.
        /// </summary>
        private static StringBuilder quadKeyBuilder = new StringBuilder();

        /// <summary>
        /// Properties of the tile sets.
        /// </summary>
        private TilesInfo tilesInfo;

        /// <summary>
        /// Gets the minimum tile level.
        /// </summary>
        /// <value>The minimum tile level.</value>
        public int MinTileLevel { get { return tilesInfo.MinTileLevel; } private set { } }
        /// <summary>
        /// Gets the maximum tile level.
        /// </summary>
        /// <value>The maximum tile level.</value>
        public int MaxTileLevel { get { return tilesInfo.MaxTileLevel; } private set { } }
        /// <summary>
        /// Gets the increment of the tile level.
        /// </summary>
        /// <value>The increment of the tile level.</value>
        public int TileLevelIncrement { get { return tilesInfo.TileLevelIncrement; } private set { } }
        /// <summary>
        /// Gets the maximum degree of parallelism.
        /// </summary>
        /// <value>The maximum degree of parallelism.</value>
        public int MaxDegreeOfParallelism { get; private set; }

        /// <summary>
        /// The per tile lock, shared across threads to avoid wasted work.
        /// </summary>
        private ConcurrentDictionary<TileKey, object> locks = new ConcurrentDictionary<TileKey, object>();
        /// <summary>
        /// Thread safe pool of memory streamers.
        /// </summary>
        private BlockingCollection<MemoryStream> inputMemoryStreamPool;
        /// <summary>
        /// Thread safe pool of memory streamers.
        /// </summary>
        private BlockingCollection<MemoryStream> outputMemoryStreamPool;

        /// <summary>
        /// Filesystem containing GGIZ files.
        /// </summary>
        private DatabaseFilesystem dataSource;
        /// <summary>
        /// Tile cache.
        /// </summary>
        private TileCache<VectorTile> tileCache;
        /// <summary>
        /// Source for vector tiles.
        /// </summary>
        private TileSource tileSource;
        /// <summary>
        /// The active tileset.
        /// </summary>
        private string tileSet;
        /// <summary>
        /// The name of the file containing the manifest of the tileset.
        /// </summary>
        private string manifestFileName;

        /// <summary>
        /// Initializes a new instance of the <see cref="Alvatec.InfiniteRunway.VectorTileFetcher"/> class.
        /// </summary>
        /// <param name="dataSource">Filesystem containing GGIZ files.</param>
        /// <param name="tileSource">Source for vector tiles.</param>
        /// <param name="tileSet">The active tileset.</param>
        /// <param name="manifestFileName">The name of the file containing the manifest of the tileset.</param>
        /// <param name="metadataFileName">Name of the file containing tileset metadata.</param>
        /// <param name="cacheCapacity">Tile cache capacity.</param>
        /// <param name="maxDegreeOfParallelism">Maximum degree of parallelism.</param>
        public VectorTileFetcher(DatabaseFilesystem dataSource, TileSource tileSource, string tileSet, string manifestFileName, string metadataFileName, int cacheCapacity = 100, int maxDegreeOfParallelism = 2)
        {
            this.dataSource = dataSource;
            this.tileSource = tileSource;
            this.tileSet = tileSet;
            this.manifestFileName = manifestFileName;
            MaxDegreeOfParallelism = maxDegreeOfParallelism;
            // Tileset levels come from the metadata file, so the level properties hold no
            // meaningful values until this read succeeds.
            tilesInfo = dataSource.ReadFile<TilesInfo>(metadataFileName);

            // The pools are unbounded but hold only MaxDegreeOfParallelism streams, so Take blocks
            // while all streams are in use.
            inputMemoryStreamPool = new BlockingCollection<MemoryStream>();
            outputMemoryStreamPool = new BlockingCollection<MemoryStream>();
            for (int i = 0; i < MaxDegreeOfParallelism; i++)
            {
                inputMemoryStreamPool.Add(new MemoryStream());
                outputMemoryStreamPool.Add(new MemoryStream());
            }
            
            tileCache = new TileCache<VectorTile>(cacheCapacity, 1);
        }
        /// <summary>
        /// Fetch tile data for the specified key.
        /// </summary>
        /// <returns><c>true</c>, if tile data was fetched, <c>else</c> <c>false</c>.</returns>
        /// <param name="tileKey">Tile key.</param>
        /// <param name="tileData">The tile data buffer.</param>
        public bool Fetch(TileKey tileKey, VectorTile[] tileData)
        {
            // A first cache read without the lock keeps the common hit path uncontended.
            if (!tileCache.Read(tileKey, tileData))
            {
                // Threads asking for the same key share one lock object, so only one of them loads
                // the tile.
                object lockobj = locks.GetOrAdd(tileKey, new object());
                lock (lockobj)
                {
                    try
                    {
                        // Checked again under the lock because another thread may have loaded the
                        // tile while this one waited.
                        if (!tileCache.Read(tileKey, tileData))
                        {
                            if (Load(tileKey, tileData))
                                tileCache.Write(tileKey, tileData);
                            else
                                return false;
                        }
                    }
                    finally
                    {
                        object temp;
                        // The entry is removed even on failure so a later fetch can retry the
                        // load.
                        locks.TryRemove(tileKey, out temp);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Read a little endian integer from the specified stream.
        /// </summary>
        /// <returns>The integer.</returns>
        /// <param name="stream">Stream.</param>
        private int ReadInt(Stream stream)
        {
            int b0 = stream.ReadByte();
            int b1 = stream.ReadByte();
            int b2 = stream.ReadByte();
            int b3 = stream.ReadByte();
            if (b0 == -1 || b1 == -1 || b2 == -1 || b3 == -1)
                throw new EndOfStreamException();
            // Little-endian: bytes 01 00 00 00 give 1, and bytes 00 01 00 00 give 256.
            return b0 | (b1 << 8) | (b2 << 16) | (b3 << 24);
        }

        /// <summary>
        /// Loads the specified tile key.
        /// </summary>
        /// <returns><c>true</c>, if loaded, <c>false</c> otherwise.</returns>
        /// <param name="tileKey">The tile key.</param>
        protected bool Load(TileKey tileKey, VectorTile[] tileData)
        {
            // The manifest is checked first so tiles absent from the tileset never reach the tile
            // source.
            if (!TileExists(tileKey))
                return false;

            var stream = inputMemoryStreamPool.Take();
            var outStream = outputMemoryStreamPool.Take();
            try
            {
                int readLength = 0;
                var found = false;
                // Pooled streams keep earlier contents, so position and length are reset before
                // each use.
                stream.Seek(0, SeekOrigin.Begin);
                stream.SetLength(0);
                var responseCode = tileSource.Load(tileSet, tileKey, stream, out readLength);
                if (responseCode == TileSourceResponseCode.Ok)
                {
                    if (readLength > 0)
                    {
                        try
                        {
                            stream.Seek(0, SeekOrigin.Begin);
                            // The payload starts with a 4-byte decompressed length followed by LZ4
                            // data.
                            int decompressedLength = ReadInt(stream);
                            // Setting the length grows the backing buffer so GetBuffer can take
                            // the decoded bytes in place.
                            outStream.SetLength(decompressedLength);
                            outStream.Seek(0, SeekOrigin.Begin);
                            LZ4Codec.Decode(stream.GetBuffer(), 4, (int)stream.Length - 4, outStream.GetBuffer(), 0, decompressedLength, true);

                            // Deserialization reads from the position reset to zero above, since
                            // Decode writes to the buffer without moving it.
                            tileData[0] = Serializer.Deserialize<VectorTile>(outStream);

                            // Tile coordinates become the face UV of the tile corner; at level 2
                            // tile X = 3 gives U = 0.75.
                            double tileLevelScale = (1 << tileKey.Level);
                            tileData[0].U = tileKey.X / tileLevelScale;
                            tileData[0].V = tileKey.Y / tileLevelScale;
                            tileData[0].Face = tileKey.Face;
                            found = true;
                        }
                        catch
                        {
                            // Data is corrupted
                            stream.Seek(0, SeekOrigin.Begin);
                            stream.SetLength(0);
                            if (tileSource.Load(tileSet, tileKey, stream, out readLength, true) == TileSourceResponseCode.Ok && readLength > 0)
                            {
                                stream.Seek(0, SeekOrigin.Begin);
                                int decompressedLength = ReadInt(stream);
                                outStream.SetLength(decompressedLength);
                                outStream.Seek(0, SeekOrigin.Begin);
                                LZ4Codec.Decode(stream.GetBuffer(), 4, (int)stream.Length - 4, outStream.GetBuffer(), 0, decompressedLength, true);

                                tileData[0] = Serializer.Deserialize<VectorTile>(outStream);

                                double tileLevelScale = (1 << tileKey.Level);
                                tileData[0].U = tileKey.X / tileLevelScale;
                                tileData[0].V = tileKey.Y / tileLevelScale;
                                tileData[0].Face = tileKey.Face;
                                found = true;
                            }
                        }
                    }
                    // Any OK response marks the tile server healthy, even when no tile could be
                    // decoded.
                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.OK);
                    return found;
                }
                else if (responseCode == TileSourceResponseCode.DiskException)
                {
                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.Error, ErrorManager.TileSystemDiskFull);
                    return false;
                }
                else
                {
                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.Error);
                    return false;
                }
            }
            finally
            {
                inputMemoryStreamPool.Add(stream);
                outputMemoryStreamPool.Add(outStream);
            }
        }

        /// <summary>
        /// Add all points in the specified tile to the list of points.
        /// </summary>
        /// <param name="tile">Tile.</param>
        /// <param name="layerId">Layer id.</param>
        /// <param name="level">Level.</param>
        /// <param name="target">Target list.</param>
        public static void AddAllPoints(ref VectorTile tile, int layerId, int level, List<Vector2D> target)
        {
            VectorLayer layer = tile.Layers[layerId];
            double tileSizeUV = 1.0 / (1 << level);
            // Vertices are offset from the tile centre, half a tile from its corner.
            double sampleSizeUV = tileSizeUV / 2;
            double faceU = tile.U + sampleSizeUV;
            double faceV = tile.V + sampleSizeUV;
            uint commandIndex = 0;
            uint vertexIndex = 0;
            Vector2D p = new Vector2D();
            float multiplier = tile.Multiplier;
            for (int a = 0; a < layer.AttributeOffsets.Length; a++)
            {
                // CommandOffsets holds a count per feature, not a cumulative offset; the running
                // start is kept in commandIndex.
                uint numberOfCommands = layer.CommandOffsets[a];
                for (uint i = commandIndex; i < commandIndex + numberOfCommands; i++)
                {
                    // ClosePath carries no vertex, so only other commands consume a coordinate
                    // pair.
                    if (layer.Commands[i] != VectorLayer.CommandType.ClosePath)
                    {
                        // Coordinates are stored as scaled values and divided by the tile
                        // multiplier to return to face UV.
                        p.X = layer.Vertices[vertexIndex] / multiplier + faceU;
                        p.Y = layer.Vertices[vertexIndex + 1] / multiplier + faceV;
                        vertexIndex += 2;
                        target.Add(p);
                    }
                }
                commandIndex += numberOfCommands;
            }
        }

        /// <summary>
        /// Gets the attribute of a specific type in the specified vector layer.
        /// </summary>
        /// <returns>The attribute.</returns>
        /// <param name="layer">Layer.</param>
        /// <param name="attribute">The attribute to get.</param>
        public static object GetAttribute(ref VectorLayer layer, VectorDataAttribute attribute)
        {
            uint attributeIndex = 0;
            for (int a = 0; a < layer.AttributeOffsets.Length; a++)
            {
                uint numberOfAttributes = layer.AttributeOffsets[a];
                // Attributes are stored as key-index and value-index pairs, so the loop steps by
                // two.
                for (uint i = attributeIndex; i < attributeIndex + numberOfAttributes; i += 2)
                {
                    uint keyIndex = layer.Attributes[i];
                    uint valueIndex = layer.Attributes[i + 1];
                    byte key = layer.AttributeKeys[(int)keyIndex];
                    object value = layer.AttributeValues[(int)valueIndex];
                    // The first match across all features is returned; null means no feature
                    // carries the attribute.
                    if (key == (int)attribute)
                        return value;
                }
                attributeIndex += numberOfAttributes;
            }
            return null;
        }

        /// <summary>
        /// Check if the specified tile exists in the manifest.
        /// </summary>
        /// <returns><c>true</c>, if tile exists, <c>false</c> otherwise</returns>
        /// <param name="tile">Tile.</param>
        public bool TileExists(TileKey tile)
        {
            // GetIdForName returns -1 for a name not in the manifest.
            return !(dataSource.GetIdForName(manifestFileName, VectorTileFetcher.TileXYToQuadKey(tile.Face, tile.X, tile.Y, tile.Level)) == -1);
        }

        /// <summary>
        /// Convert the specified tile to a quad key.
		/// See TileXYToQuadKey in http://msdn.microsoft.com/en-us/library/bb259689.aspx.
        /// </summary>
        /// <returns>The quad key.</returns>
        /// <param name="face">Cube face.</param>
        /// <param name="tileX">Tile x-coordinate.</param>
        /// <param name="tileY">Tile y-coordinate.</param>
        /// <param name="levelOfDetail">Level of detail.</param>
        public static string TileXYToQuadKey(int face, int tileX, int tileY, int levelOfDetail)
        {
            // The builder is shared and static, so it is locked to keep concurrent callers from
            // mixing digits.
            lock (quadKeyBuilder)
            {
                quadKeyBuilder.Clear();
                // Digits run from the most significant bit down; X adds 1 and Y adds 2, so X = 3,
                // Y = 1 at level 2 gives "13". The face is not encoded, so the same X, Y and level
                // on different faces give the same key.
                for (int i = levelOfDetail; i > 0; i--)
                {
                    char digit = '0';
                    int mask = 1 << (i - 1);
                    if ((tileX & mask) != 0)
                        digit++;

                    if ((tileY & mask) != 0)
                    {
                        digit++;
                        digit++;
                    }
                    quadKeyBuilder.Append(digit);
                }
                return quadKeyBuilder.ToString();
            }
        }

    }
}
