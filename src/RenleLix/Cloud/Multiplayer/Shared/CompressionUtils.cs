/*
 * Gzip-compresses or decompresses a whole MemoryStream into a new one, rewound to position 0 so
 * callers can read it at once.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;
using System;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    public class CompressionUtils
    {
        public static MemoryStream Decompress(MemoryStream inputStream)
        {
            MemoryStream outStream = new MemoryStream();
            // leaveOpen true keeps the stream passed in open after the GZipStream is disposed;
            // input is read from its current position.
            using (var gzipStream = new GZipStream(inputStream, CompressionMode.Decompress, true))
                gzipStream.CopyTo(outStream);

            outStream.Position = 0;
            return outStream;
        }

        public static MemoryStream Compress(MemoryStream inputStream)
        {
            MemoryStream outStream = new MemoryStream();
            using (var gzipStream = new GZipStream(outStream, CompressionMode.Compress, true))
               inputStream.CopyTo(gzipStream);

            outStream.Position = 0;
            return outStream;
        }
    }
}
