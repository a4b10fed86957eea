using System;
using System.IO;
using System.Threading;

namespace Alvatec.InfiniteRunway
{

    /// <summary>
    /// Terrain imagery tile sampler.
    /// </summary>
    public class TerrainImageryTileSampler : Alvatec.Framework.TileSampler<uint, uint>
    {
        /// <summary>
        /// The tile server.
        /// </summary>
        private Alvatec.Framework.TileSource tileSource;
        /// <summary>
        /// Name of the tile set.
        /// </summary>
        private string tileSet;
        /// <summary>
        /// The scratch stream for encoded data.
        /// </summary>
        private ThreadLocal<MemoryStream> scratchEncodedStream;
        /// <summary>
        /// The scratch stream for decoded data.
        /// </summary>
        private ThreadLocal<MemoryStream> scratchDecodedStream;

        /// <summary>
        /// Initializes a new instance of the <see cref="Alvatec.InfiniteRunway.TerrainImageryTileSampler"/> class.
        /// </summary>
        /// <param name="tileSource">Tile server.</param>
        /// <param name="tileSet">Name of the tile set.</param>
        /// <param name="tileSize">The size of each tile.</param>
        /// <param name="tileCacheCapacity">The tile cache capacity.</param>
        /// <param name="maxDegreeOfParallelism">Maximum degree of parallelism.</param>
        public TerrainImageryTileSampler(Alvatec.Framework.TileSource tileSource, string tileSet, int tileSize, int tileCacheCapacity, int maxDegreeOfParallelism = 2) : base(tileSize, tileCacheCapacity, 1, maxDegreeOfParallelism)
        {
            // Requests above this level are rejected in Load without contacting the tile source.
            MaximumLevel = 11;
            this.tileSource = tileSource;
            this.tileSet = tileSet;

            // Decoded size assumes 8 bytes per 4x4 block; with a tile size of 256 that is 64 * 64
            // * 8 = 32768 bytes.
            int decodedStreamSize = tileSize / 4 * (tileSize / 4) * 8;
            // Each thread gets its own scratch streams, so concurrent loads never share buffers;
            // the encoded stream is sized for the worst-case LZ4 output.
            scratchEncodedStream = new ThreadLocal<MemoryStream>(() => new MemoryStream(LZ4.LZ4Codec.MaximumOutputLength(decodedStreamSize)));
            scratchDecodedStream = new ThreadLocal<MemoryStream>(() => new MemoryStream(decodedStreamSize));
        }
        /// <summary>
        /// Loads the specified tile.
        /// </summary>
        /// <returns><c>true</c>, if load was successful, <c>else</c> false.</returns>
        /// <param name="tileKey">The tile key.</param>
        /// <param name="tileData">The tile data buffer.</param>
        /// <param name="tileMetaData">The tile metadata.</param>
        protected override bool Load(Alvatec.Framework.TileKey tileKey, uint[] tileData, ref object tileMetaData)
        {
            if (tileKey.Level > MaximumLevel)
                return false;
            int readLength = 0;
            bool loadedData = false;
            MemoryStream encodedStream = scratchEncodedStream.Value;
            // The stream is reused per thread, so it is emptied before each load.
            encodedStream.SetLength(0);
            Alvatec.Framework.TileSourceResponseCode responseCode = tileSource.Load(tileSet, tileKey, encodedStream, out readLength, false);
            if (responseCode == Framework.TileSourceResponseCode.Ok)
            {
                if (readLength > 0)
                {
                    MemoryStream decodedStream = scratchDecodedStream.Value;
                    decodedStream.SetLength(0);
                    try
                    {
                        // Decoding writes straight into the stream's backing buffer, so output is
                        // bounded by its capacity rather than its length.
                        int length = LZ4.LZ4Codec.Decode(encodedStream.GetBuffer(), 0, readLength, decodedStream.GetBuffer(), 0, decodedStream.Capacity, true);
                        Buffer.BlockCopy(decodedStream.GetBuffer(), 0, tileData, 0, length);
                        loadedData = true;
                    }
                    catch
                    {
                        encodedStream.SetLength(0);
                        if (tileSource.Load(tileSet, tileKey, encodedStream, out readLength, true) == Alvatec.Framework.TileSourceResponseCode.Ok && readLength > 0)
                        {
                            decodedStream.SetLength(0);
                            int length = LZ4.LZ4Codec.Decode(encodedStream.GetBuffer(), 0, readLength, decodedStream.GetBuffer(), 0, decodedStream.Capacity, true);
                            Buffer.BlockCopy(decodedStream.GetBuffer(), 0, tileData, 0, length);
                            loadedData = true;
                        }
                    }
                }
                // Any OK response marks the tile server healthy, even when the tile was empty or
                // not decoded.
                SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.OK);
                return loadedData;
            }
            else if (responseCode == Framework.TileSourceResponseCode.DiskException)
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
    }
}
