/*
 * Writes tiles into a SqliteTileCache and reads them back by a layer name and four integer key
 * parts. One test uses a file in a temporary directory and the other uses ":memory:". The file
 * test checks the bytes, etag and expiry read back, the stream form of Read, and that a key
 * differing only in x misses with a count of 0.
 */
using System;
using System.IO;
using Alvatec.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class TileCacheTests
    {
        [Fact]
        public void TileWrittenToTheSqliteCacheReadsBackWithItsEtagAndExpiry()
        {
            // Each run gets a fresh directory, so the finally block can delete it whole.
            string path = Path.Combine(Path.GetTempPath(), "tiles_" + Guid.NewGuid().ToString("N"), "cache.db");
            var expires = new DateTimeOffset(2030, 1, 2, 3, 4, 5, TimeSpan.Zero);
            byte[] tile = { 1, 2, 3, 250, 0, 7 };
            try
            {
                using (var cache = new SqliteTileCache(path, maxConcurrentThreads: 1))
                {
                    cache.Write("elevation", 2, 9, 100, 200, tile, "\"abc\"", expires);

                    // The buffer is larger than the tile, and count tells how many of its bytes
                    // hold it: here 6 of 16.
                    var read = new byte[16];
                    Assert.True(cache.Read("elevation", 2, 9, 100, 200, read, out int count, out string etag, out DateTimeOffset readExpires));
                    Assert.Equal(tile, read[..count]);
                    Assert.Equal("\"abc\"", etag);
                    Assert.Equal(expires, readExpires);

                    // The stream form appends at the stream's position.
                    var stream = new MemoryStream();
                    // The byte written before the read shows the tile lands after it: 9, then 1,
                    // 2, 3, 250, 0, 7.
                    stream.WriteByte(9);
                    Assert.True(cache.Read("elevation", 2, 9, 100, 200, stream, out count));
                    Assert.Equal(new byte[] { 9, 1, 2, 3, 250, 0, 7 }, stream.ToArray());

                    // Another key (here another x) misses.
                    Assert.False(cache.Read("elevation", 2, 9, 101, 200, read, out count, out etag, out readExpires));
                    Assert.Equal(0, count);
                }
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [Fact]
        public void InMemorySqliteCacheReadsBackWhatItWrote()
        {
            byte[] tile = { 4, 5, 6 };
            using (var cache = new SqliteTileCache(":memory:", maxConcurrentThreads: 2))
            {
                // An expiry at the Unix epoch still reads back as a hit, so a past expiry does not
                // stop Read.
                cache.Write("imagery", 0, 3, 1, 2, tile, "e", DateTimeOffset.UnixEpoch);

                var read = new byte[8];
                Assert.True(cache.Read("imagery", 0, 3, 1, 2, read, out int count, out string etag, out DateTimeOffset expires));
                Assert.Equal(tile, read[..count]);
            }
        }
    }
}
