/*
 * Loads vector map tiles for the sampler's cache. Load checks the tile's quad key against the
 * manifest in the database filesystem, then fetches the compressed bytes from the tile source. It
 * LZ4-decodes them after a 4-byte little-endian length prefix, deserializes a VectorTile and
 * stamps it with the tile key's U, V and face. Each load borrows an input and output MemoryStream
 * from blocking pools and returns them in finally, so loads beyond the pool size wait for a free
 * pair. If decoding throws, the tile is fetched once more with the last Load argument set to true
 * and decoded again. Static helpers expand a layer's vertices into absolute coordinates, find
 * attributes and build quad keys.
 */
using Alvatec.Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public class VectorDataTileSampler : TileSampler<VectorTile, VectorTile>
    {
        /// <summary>
        /// Read once in the constructor; the level properties read through to it, and their private
        /// setters do nothing.
        /// </summary>
        private TilesInfo tilesInfo;

        BlockingCollection<MemoryStream> inputMemoryStreamPool;
        BlockingCollection<MemoryStream> outputMemoryStreamPool;
        DatabaseFilesystem dataSource;
        TileSource tileSource;
        string tileset;
        public int MinTileLevel { get { return tilesInfo.MinTileLevel; } private set { } }
        public int MaxTileLevel { get { return tilesInfo.MaxTileLevel; } private set { } }
        public int TileLevelIncrement { get { return tilesInfo.TileLevelIncrement; } private set { } }
        public VectorDataTileSampler(DatabaseFilesystem dataSource, TileSource tileSource, string tileset, int cacheCapacity = 100)
            : base(1, cacheCapacity, 0)
        {
            this.dataSource = dataSource;
            this.tileSource = tileSource;
            this.tileset = tileset;

            // The data source must already contain this info file, because it is read during
            // construction.
            tilesInfo = dataSource.ReadFile<TilesInfo>(TILES_INFO_FILENAME, false);


            inputMemoryStreamPool = new BlockingCollection<MemoryStream>();
            outputMemoryStreamPool = new BlockingCollection<MemoryStream>();
            // One input/output pair is created per MaxDegreeOfParallelism, which limits how many
            // Loads can run at once.
            for (int i = 0; i < MaxDegreeOfParallelism; i++)
            {
                inputMemoryStreamPool.Add(new MemoryStream());
                outputMemoryStreamPool.Add(new MemoryStream());
            }
        }
        /// <summary>
        /// Reads a little-endian 32-bit value: bytes 0x10, 0x27, 0, 0 give 10000. If fewer than
        /// four bytes remain it throws EndOfStreamException, which inside Load leads to the retry
        /// path.
        /// </summary>
        private int ReadInt(Stream stream)
        {
            int a = stream.ReadByte();
            int b = stream.ReadByte();
            int c = stream.ReadByte();
            int d = stream.ReadByte();
            if (a == -1 || b == -1 || c == -1 || d == -1)
            {
                throw new EndOfStreamException();
            }
            return a | (b << 8) | (c << 16) | (d << 24);
        }
        /// <summary>
        /// Returns false without touching the pools when the manifest lacks the tile. The status is
        /// set to OK whenever the source answers Ok, even if decoding then fails and false is
        /// returned; it is set to Error only when the source does not answer Ok.
        /// </summary>
        protected override bool Load(TileKey tileKey, VectorTile[] tileData, ref object tileMetadata)
        {
            if (!TileExists(tileKey))
            {
                return false;
            }
            var compressedBuffer = inputMemoryStreamPool.Take();
            var loadTileBuffer = outputMemoryStreamPool.Take();
            try
            {
                int nUncompressedByteSize = 0;
                bool loaded = false;
                // The pooled streams are reused, so they must be rewound and emptied before each
                // fetch.
                compressedBuffer.Seek(0, SeekOrigin.Begin);
                compressedBuffer.SetLength(0);
                if (tileSource.Load(tileset, tileKey, compressedBuffer, out nUncompressedByteSize, false) == TileSourceResponseCode.Ok)
                {
                    // This size is only tested for being positive; the decode size comes from the
                    // stream's own prefix.
                    if (nUncompressedByteSize > 0)
                    {
                        try
                        {
                            compressedBuffer.Seek(0, SeekOrigin.Begin);
                            int uncompressedByteSize = ReadInt(compressedBuffer);
                        loadTileBuffer.SetLength(uncompressedByteSize);
                        loadTileBuffer.Seek(0, SeekOrigin.Begin);
                        // GetBuffer exposes the backing array: the first 4 bytes are the prefix,
                        // so the compressed data is Length minus 4. The earlier SetLength makes
                        // the output array big enough for the decoded bytes.
                        LZ4.LZ4Codec.Decode(compressedBuffer.GetBuffer(), 4, (int)(compressedBuffer.Length - 4),
                            loadTileBuffer.GetBuffer(), 0, uncompressedByteSize, true);
                        tileData[0] = Serializer.Deserialize<VectorTile>(loadTileBuffer);
                        // U and V are the tile's normalized corner: at level 3 there are 8 tiles
                        // per axis, so X = 5 gives U = 0.625.
                        var levelCount = 1 << tileKey.Level;
                        tileData[0].U = tileKey.X / (double)levelCount;
                        tileData[0].V = tileKey.Y / (double)levelCount;
                        tileData[0].Face = tileKey.Face;
                            loaded = true;
                        }
                        catch (Exception)
                        {
                            // A second failure, whether from the fetch or from decoding, is not
                            // caught here, so it propagates out of Load after finally returns the
                            // streams.
                            compressedBuffer.Seek(0, SeekOrigin.Begin);
                            compressedBuffer.SetLength(0);
                            if (tileSource.Load(tileset, tileKey, compressedBuffer, out nUncompressedByteSize, true) == TileSourceResponseCode.Ok)
                            {
                                if (nUncompressedByteSize > 0)
                                {
                                    compressedBuffer.Seek(0, SeekOrigin.Begin);
                                    int uncompressedByteSize = ReadInt(compressedBuffer);
                                    loadTileBuffer.SetLength(uncompressedByteSize);
                                    loadTileBuffer.Seek(0, SeekOrigin.Begin);
                                    LZ4.LZ4Codec.Decode(compressedBuffer.GetBuffer(), 4, (int)(compressedBuffer.Length - 4),
                                        loadTileBuffer.GetBuffer(), 0, uncompressedByteSize, true);
                                    tileData[0] = Serializer.Deserialize<VectorTile>(loadTileBuffer);
                                    var levelCount = 1 << tileKey.Level;
                                    tileData[0].U = tileKey.X / (double)levelCount;
                                    tileData[0].V = tileKey.Y / (double)levelCount;
                                    tileData[0].Face = tileKey.Face;
                                    loaded = true;
                                }
                            }

                        }

                    }

                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.OK, null);
                    return loaded;
                }
                else
                {
                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.Error, null);
                    return false;
                }
            }
            finally
            {
                inputMemoryStreamPool.Add(compressedBuffer);
                outputMemoryStreamPool.Add(loadTileBuffer);
            }
        }

        public static readonly string TILES_INFO_FILENAME = "vectorTilesInfo";
        public static readonly string TILES_MANIFEST_FILENAME = "vectorTilesManifest";

        //vertices are stored as offsets relative to the tile,
        //where the (u,v) position of the tile is it's center(not it's top,left).
        //This method will return the absolute spherical coordinates in [-0.5,0.5]
        public static void AddAllPoints(ref VectorTile tile, int layerId, int level, List<Vector2D> target)
        {
            var layer = tile.Layers[layerId];
            // Half a tile's width at this level: level 2 gives 1/4/2 = 0.125, shifting the stored
            // corner to the tile center.
            var layerDivider = 1.0 / (1 << level) / 2.0;
            var tileU = tile.U + layerDivider;
            var tileV = tile.V + layerDivider;
            uint commandStartIndex = 0;
            uint verticesStartIndex = 0;
            Vector2D pt = new Vector2D();
            // AttributeOffsets.Length is used as the feature count, so CommandOffsets must have an
            // entry for each feature. Each feature owns CommandOffsets[i] commands, and every
            // command except ClosePath consumes the next x,y pair in Vertices.
            for (var i = 0; i < layer.AttributeOffsets.Length; i++)
            {
                var geometryCount = layer.CommandOffsets[i];
                for (uint k = commandStartIndex, ub = commandStartIndex + geometryCount; k < ub; k++)
                {
                    if (layer.Commands[(int)k] == VectorLayer.CommandType.ClosePath)
                    {
                        continue;
                    }
                    pt.X = layer.Vertices[(int)verticesStartIndex] + tileU;
                    pt.Y = layer.Vertices[(int)verticesStartIndex + 1] + tileV;
                    verticesStartIndex += 2;
                    target.Add(pt);
                }
                commandStartIndex += geometryCount;
            }
        }

        /// <summary>
        /// Attributes is a flat list of (key index, value index) pairs, and AttributeOffsets[i] is
        /// the number of ints for feature i. Returns the value of the first match anywhere in the
        /// layer, or null if no feature has the attribute. AttributeValues must hold an object[].
        /// </summary>
        public static Object GetAttribute(ref VectorLayer layer, VectorDataAttribute attribute)
        {
            uint pos = 0;
            for (var i = 0; i < layer.AttributeOffsets.Length; i++)
            {
                var attrCount = layer.AttributeOffsets[i];
                for (uint j = pos; j < pos + attrCount; j += 2)
                {
                    var typeId = layer.Attributes[(int)j];
                    var valueId = layer.Attributes[(int)j + 1];
                    var type = layer.AttributeKeys[(int)typeId];
                    var value = ((object[])layer.AttributeValues)[(int)valueId];
                    if (type == (int)attribute)
                    {
                        return value;
                    }
                }
                pos += attrCount;
            }
            return null;
        }
        /// <summary>
        /// Looks up the tile's quad key under the manifest name; -1 means the tile is absent. The
        /// tile's face is not part of the key.
        /// </summary>
        public bool TileExists(TileKey tile)
        {
            var manifestName = TILES_MANIFEST_FILENAME;
            var id = dataSource.GetIdForName(manifestName, TileXYToQuadKey(tile.X, tile.Y, tile.Level));
            return id != -1;
        }
        /// <summary>
        /// Protobuf field numbers tie this struct to the stored info file, so changing them breaks
        /// reading it.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public struct TilesInfo
        {
            [ProtoBuf.ProtoMember(1)]
            public int MinTileLevel;
            [ProtoBuf.ProtoMember(2)]
            public int MaxTileLevel;
            [ProtoBuf.ProtoMember(3)]
            public int TileLevelIncrement;
        }
        /// <summary>
        /// Shared by all callers, hence the lock around each use.
        /// </summary>
        private static StringBuilder quadKeyBuilder = new StringBuilder();
        /// <summary>
        /// Emits one digit per level, most significant bit first, adding 1 for the x bit and 2 for
        /// the y bit. For x = 3, y = 5 at level 3 the digits are '2', '1', '3', giving "213". Level
        /// 0 gives an empty string.
        /// </summary>
        public static string TileXYToQuadKey(int tileX, int tileY, int levelOfDetail)
        {
            string quadKey;
            lock (quadKeyBuilder)
            {
                quadKeyBuilder.Clear();
                for (int i = levelOfDetail; i > 0; i--)
                {
                    char digit = '0';
                    int mask = 1 << (i - 1);
                    if ((tileX & mask) != 0)
                    {
                        digit++;
                    }
                    if ((tileY & mask) != 0)
                    {
                        digit++;
                        digit++;
                    }
                    quadKeyBuilder.Append(digit);
                }
                quadKey = quadKeyBuilder.ToString();
            }
            return quadKey;
        }
    }
}
