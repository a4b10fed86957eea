/*
 * Keeps tiles as rows of one SQLite table keyed by tileset, face, level, x and y, each row holding
 * the blob, etag, expiry and access times. A single write connection, serialized by writeLock,
 * handles inserts, access-time updates, eviction and clearing. A fixed pool of read-only
 * connections in a blocking queue serves reads and size queries, and each connection is borrowed
 * and returned around one statement run. The database runs in WAL mode so readers and the writer
 * can work at the same time. Before each write, Evict deletes the least recently accessed rows
 * until the new data fits under MaxCacheSizeInBytes.
 */
using SQLitePCL;
using System;
using System.IO;
using System.Collections.Concurrent;

namespace Alvatec.Framework
{
    public class SqliteTileCache : PersistentTileCache
    {
        bool disposed;

        /// <summary>
        /// An existing file whose user_version differs from this value is deleted and rebuilt on
        /// open, so changing the constant discards every existing cache file.
        /// </summary>
        const int Version = 20170926;

        /// <summary>
        /// Pool of read connections. Take blocks while every connection is borrowed, so the pool's
        /// size caps how many reads and size queries run at once.
        /// </summary>
        BlockingCollection<ReadConnection> readConnectionsQueue;

        /// <summary>
        /// The only connection that modifies the database; it and the four statements below are
        /// used only while writeLock is held.
        /// </summary>
        sqlite3 writeConnection;
        sqlite3_stmt writeStatement;
        sqlite3_stmt updateAccessedStatement;
        sqlite3_stmt deleteOldStatement;
        sqlite3_stmt deleteAllStatement;
        /// <summary>
        /// Page size read from the database at open. SizeInBytes uses it to turn page counts into
        /// bytes, and Evict adds it as slack.
        /// </summary>
        int pageSize;

        ulong byteWritten;

        /// <summary>
        /// One read connection with its own prepared statements; a prepared statement belongs to
        /// one connection, so each pool entry carries its own copies.
        /// </summary>
        struct ReadConnection
        {
            public sqlite3 DatabaseConnection;
            public sqlite3_stmt ReadStatement;
            public sqlite3_stmt PageCountStatement;
            public sqlite3_stmt FreeListCountStatement;
        }

        /// <summary>
        /// A negative value turns eviction off; zero or more is the byte ceiling that Evict
        /// enforces before each write.
        /// </summary>
        public long MaxCacheSizeInBytes { get; set; }

        /// <summary>
        /// Sets up the SQLitePCL provider once per process, before any instance makes raw calls.
        /// </summary>
        static SqliteTileCache()
        {
            Batteries.Init();
            raw.sqlite3_initialize();
        }
        /// <summary>
        /// Serializes every use of writeConnection and its statements. Bound parameters live on the
        /// shared statements, so two threads binding at once would mix their values.
        /// </summary>
        object writeLock = new object();

        /// <summary>
        /// Opens or creates the database and validates its schema version. It then prepares the
        /// write statements and fills the read pool with maxConcurrentThreads connections.
        /// </summary>
        public SqliteTileCache(string rootPath, long maxCacheSizeInBytes = 100 * 1024 * 1024, long maxConcurrentThreads = 4)
        {
            MaxCacheSizeInBytes = maxCacheSizeInBytes;

            // ":memory:" skips the extension and file checks; it is opened as a named shared-cache
            // in-memory database, so the read connections see the same database as the writer.
            if (rootPath != ":memory:")
            {
                // force a .db extension and create directories if needed.
                rootPath = Path.ChangeExtension(rootPath, "db");
                Directory.CreateDirectory(Path.GetDirectoryName(rootPath));

                // An existing file is kept only if it opens read-write and its user_version equals
                // Version. Any failure along the way marks it for deletion, so a fresh schema is
                // created below.
                if (File.Exists(rootPath))
                {
                    bool failed = false;

                    sqlite3 connection = null;
                    if (raw.sqlite3_open_v2(rootPath, out connection, raw.SQLITE_OPEN_READWRITE, null) != raw.SQLITE_OK)
                    {
                        failed = true;
                    }
                    else
                    {
                        sqlite3_stmt pragmaRead = null;
                        if (raw.sqlite3_prepare_v2(connection, "PRAGMA user_version;", out pragmaRead) != raw.SQLITE_OK)
                        {
                            failed = true;
                        }
                        else
                        {
                            raw.sqlite3_step(pragmaRead);

                            int version = raw.sqlite3_column_int(pragmaRead, 0);
                            pragmaRead.Dispose();

                            if (version != Version)
                            {
                                failed = true;
                            }
                        }
                    }

                    // The probe connection is closed before a possible delete, so the file is not
                    // held open when it is removed.
                    if (connection != null)
                    {
                        raw.sqlite3_close_v2(connection);
                    }

                    if (failed)
                    {
                        File.Delete(rootPath);
                    }

                }
            }
            else
            {
                // A new GUID per instance gives each in-memory cache its own database name, so
                // separate instances never share tiles.
                rootPath = $"file:tiles{Guid.NewGuid():N}?mode=memory&cache=shared";
            }

            // SQLITE_OPEN_URI lets SQLite parse the file: URI form built above, and FULLMUTEX
            // makes SQLite serialize calls on this connection.
            CheckResult(raw.sqlite3_open_v2(rootPath, out writeConnection, raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE | raw.SQLITE_OPEN_FULLMUTEX | raw.SQLITE_OPEN_URI, null));
            // WAL lets the read connections read while the writer writes, and synchronous=NORMAL
            // below syncs less often in that mode.
            CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA journal_mode=WAL;"));
            CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA synchronous=NORMAL;"));
            // The composite primary key makes the INSERT OR REPLACE below overwrite an existing
            // tile instead of adding a duplicate. The accessed index serves the oldest-first scan
            // in deleteOldStatement.
            CheckResult(raw.sqlite3_exec(writeConnection, "CREATE TABLE IF NOT EXISTS tiles (tileset TEXT, face INTEGER, level INTEGER, x INTEGER, y INTEGER, data BLOB, etag TEXT, expires INTEGER, accessed INTEGER, modified INTEGER, PRIMARY KEY (tileset, face, level, x, y));"));
            CheckResult(raw.sqlite3_exec(writeConnection, "CREATE INDEX IF NOT EXISTS tiles_accessed ON tiles (accessed)"));
            // Stamps the schema version that the check above compares against on the next open.
            CheckResult(raw.sqlite3_exec(writeConnection, $"PRAGMA user_version={Version};"));

            CheckResult(raw.sqlite3_prepare_v2(writeConnection, "DELETE FROM tiles;", out deleteAllStatement));
            // Deletes rows whose accessed time is among the 100 oldest. All rows sharing one of
            // those timestamps are deleted, so one pass can remove more than 100 rows.
            CheckResult(raw.sqlite3_prepare_v2(writeConnection, "DELETE FROM tiles WHERE accessed IN (SELECT accessed FROM tiles ORDER BY accessed ASC LIMIT 100);", out deleteOldStatement));
            // Parameters bind by position, 1 to 10, in the table's column order.
            CheckResult(raw.sqlite3_prepare_v2(writeConnection, "INSERT OR REPLACE INTO tiles VALUES (@tileset, @face, @level, @x, @y, @data, @etag, @expires, @accessed, @modified);", out writeStatement));
            CheckResult(raw.sqlite3_prepare_v2(writeConnection, "UPDATE tiles SET accessed = ? WHERE tileset = ? AND face = ? AND level = ? AND x = ? AND y = ?;", out updateAccessedStatement));

            // Read once here and kept for all later size calculations.
            sqlite3_stmt pragmaPageSize = null;
            CheckResult(raw.sqlite3_prepare_v2(writeConnection, "PRAGMA page_size;", out pragmaPageSize));
            raw.sqlite3_step(pragmaPageSize);
            pageSize = raw.sqlite3_column_int(pragmaPageSize, 0);
            pragmaPageSize.Dispose();

            readConnectionsQueue = new BlockingCollection<ReadConnection>();
            for (int i = 0; i < maxConcurrentThreads; ++i)
            {
                Console.WriteLine("Opening DB {0}", rootPath);
                ReadConnection connection;
                CheckResult(raw.sqlite3_open_v2(rootPath, out connection.DatabaseConnection, raw.SQLITE_OPEN_READONLY | raw.SQLITE_OPEN_FULLMUTEX | raw.SQLITE_OPEN_URI, null));
                CheckResult(raw.sqlite3_prepare_v2(connection.DatabaseConnection, "SELECT data, etag, expires FROM tiles WHERE tileset = ? AND face = ? AND level = ? AND x = ? AND y = ?;", out connection.ReadStatement));
                CheckResult(raw.sqlite3_prepare_v2(connection.DatabaseConnection, "PRAGMA page_count;", out connection.PageCountStatement));
                CheckResult(raw.sqlite3_prepare_v2(connection.DatabaseConnection, "PRAGMA freelist_count;", out connection.FreeListCountStatement));
                readConnectionsQueue.Add(connection);
            }
        }

        /// <summary>
        /// Turns a non-OK SQLite result code into an exception carrying SQLite's message. A full
        /// database or disk becomes IOException, and any other error becomes
        /// InvalidOperationException.
        /// </summary>
        static void CheckResult(int result)
        {
            if (result != raw.SQLITE_OK)
            {
                string error = raw.sqlite3_errstr(result).utf8_to_string();
                if (result == raw.SQLITE_FULL)
                    throw new IOException(error);
                throw new InvalidOperationException(error);
            }
        }

        /// <summary>
        /// Copies the tile blob into data, which must hold at least count bytes, since Span.CopyTo
        /// throws when the destination is too short. On a miss, count is zero, etag is null and
        /// expires is the default value.
        /// </summary>
        public override bool Read(string tileset, int face, int level, int x, int y, byte[] data, out int count, out string etag, out DateTimeOffset expires)
        {
            // The access time is updated first, under writeLock, so a read counts as use for
            // eviction. For a missing tile the update matches no row and changes nothing.
            Touch(tileset, face, level, x, y);
            {
                // Blocks until a pool connection is free; the finally block below always returns
                // it.
                var c = readConnectionsQueue.Take();
                try
                {
                    var statement = c.ReadStatement;
                    CheckResult(raw.sqlite3_bind_text(statement, 1, tileset));
                    CheckResult(raw.sqlite3_bind_int(statement, 2, face));
                    CheckResult(raw.sqlite3_bind_int(statement, 3, level));
                    CheckResult(raw.sqlite3_bind_int(statement, 4, x));
                    CheckResult(raw.sqlite3_bind_int(statement, 5, y));
                    int result = raw.sqlite3_step(statement);
                    if (result == raw.SQLITE_ROW)
                    {
                        // A zero-length blob skips the copy but still counts as a hit.
                        count = raw.sqlite3_column_bytes(statement, 0);
                        if (count > 0)
                        {
                            raw.sqlite3_column_blob(statement, 0).CopyTo(data);
                        }

                        etag = raw.sqlite3_column_text(statement, 1).utf8_to_string();
                        // Expiry is stored as UTC ticks, so it is rebuilt with a zero offset.
                        expires = new DateTimeOffset(raw.sqlite3_column_int64(statement, 2), TimeSpan.Zero);
                        return true;
                    }
                    else
                    {
                        count = 0;
                        etag = null;
                        expires = default(DateTimeOffset);
                        return false;
                    }
                }
                finally
                {
                    // The statement is reset so its next user starts a fresh run, and the nested
                    // finally puts the connection back even if the reset throws.
                    try
                    {
                        if (c.ReadStatement != null)
                            CheckResult(raw.sqlite3_reset(c.ReadStatement));
                    }
                    finally
                    {
                        readConnectionsQueue.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the tile bytes into the stream at its current position and moves past them.
        /// Unlike the array overload, it writes any exception to the console and reports it as a
        /// miss.
        /// </summary>
        public bool Read(string tileset, int face, int level, int x, int y, MemoryStream data, out int count, out string etag, out DateTimeOffset expires)
        {
            Touch(tileset, face, level, x, y);
            {
                var c = readConnectionsQueue.Take();
                try
                {

                    CheckResult(raw.sqlite3_bind_text(c.ReadStatement, 1, tileset));
                    CheckResult(raw.sqlite3_bind_int(c.ReadStatement, 2, face));
                    CheckResult(raw.sqlite3_bind_int(c.ReadStatement, 3, level));
                    CheckResult(raw.sqlite3_bind_int(c.ReadStatement, 4, x));
                    CheckResult(raw.sqlite3_bind_int(c.ReadStatement, 5, y));
                    int result = raw.sqlite3_step(c.ReadStatement);
                    if (result == raw.SQLITE_ROW)
                    {
                        count = raw.sqlite3_column_bytes(c.ReadStatement, 0);
                        if (count > 0)
                        {
                            // Growing the length first makes GetBuffer expose room for the blob at
                            // Position. GetBuffer throws for a stream whose buffer is not publicly
                            // visible.
                            data.SetLength(data.Position + count + 1);
                            raw.sqlite3_column_blob(c.ReadStatement, 0).CopyTo(data.GetBuffer().AsSpan((int)data.Position));
                            // Trimming the length leaves the stream ending just after the copied
                            // bytes. For example, with Position 10 and count 500 the length goes
                            // to 511, then to 510, and Position ends at 510.
                            data.SetLength(data.Position + count);
                            data.Seek(count, SeekOrigin.Current);
                        }

                        etag = raw.sqlite3_column_text(c.ReadStatement, 1).utf8_to_string();
                        expires = new DateTimeOffset(raw.sqlite3_column_int64(c.ReadStatement, 2), TimeSpan.Zero);
                        return true;
                    }
                    else
                    {
                        count = 0;
                        etag = null;
                        expires = default(DateTimeOffset);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including exceptions from CheckResult, becomes a plain miss
                    // with the same defaults as a missing row.
                    Console.WriteLine(ex.Message);
                    count = 0;
                    etag = null;
                    expires = default(DateTimeOffset);
                    return false;
                }
                finally
                {
                    try
                    {
                        CheckResult(raw.sqlite3_reset(c.ReadStatement));
                    }
                    finally
                    {
                        readConnectionsQueue.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that discards the etag and expiry.
        /// </summary>
        public bool Read(string tileset, int face, int level, int x, int y, MemoryStream data, out int count)
        {
            string etag = null;
            DateTimeOffset expires = new DateTimeOffset();
            return Read(tileset, face, level, x, y, data, out count, out etag, out expires);
        }

        /// <summary>
        /// Stores the first count bytes of data, replacing any row with the same key and setting
        /// both accessed and modified to now.
        /// </summary>
        public void Write(string tileset, int face, int level, int x, int y, byte[] data, int count, string etag, DateTimeOffset expires)
        {
            // Evict takes writeLock on its own, so room is made in a separate locked step before
            // this insert.
            Evict(count);

            lock (writeLock)
            {
                CheckResult(raw.sqlite3_bind_text(writeStatement, 1, tileset));
                CheckResult(raw.sqlite3_bind_int(writeStatement, 2, face));
                CheckResult(raw.sqlite3_bind_int(writeStatement, 3, level));
                CheckResult(raw.sqlite3_bind_int(writeStatement, 4, x));
                CheckResult(raw.sqlite3_bind_int(writeStatement, 5, y));
                // Only the first count bytes are bound, so data may be a larger buffer.
                CheckResult(raw.sqlite3_bind_blob(writeStatement, 6, new ReadOnlySpan<byte>(data, 0, count)));
                CheckResult(raw.sqlite3_bind_text(writeStatement, 7, etag));
                // Stored as UTC ticks, the form in which Read rebuilds it.
                CheckResult(raw.sqlite3_bind_int64(writeStatement, 8, expires.UtcTicks));
                long accessed = DateTimeOffset.UtcNow.UtcTicks;
                long modified = accessed;
                CheckResult(raw.sqlite3_bind_int64(writeStatement, 9, accessed));
                CheckResult(raw.sqlite3_bind_int64(writeStatement, 10, modified));
                // The step's result is not checked here. For statements prepared with
                // sqlite3_prepare_v2, the reset that follows returns the error of a failed step,
                // and CheckResult raises it.
                raw.sqlite3_step(writeStatement);
                CheckResult(raw.sqlite3_reset(writeStatement));

                byteWritten += (ulong)count;
            }
        }

        /// <summary>
        /// Stores the whole array.
        /// </summary>
        public override void Write(string tileset, int face, int level, int x, int y, byte[] data, string etag, DateTimeOffset expires)
        {
            Write(tileset, face, level, x, y, data, data.Length, etag, expires);
        }

        /// <summary>
        /// Stores the bytes from the stream's Position to its end and leaves the position where it
        /// was.
        /// </summary>
        public void Write(string tileset, int face, int level, int x, int y, MemoryStream data, string etag, DateTimeOffset expires)
        {
            // For example, Length 1200 and Position 200 give 1000 bytes.
            int count = (int)(data.Length - data.Position);

            Evict(count);

            lock (writeLock)
            {
                byte[] pinnedData = data.GetBuffer();

                // The bytes are copied into a pooled array and bound from there, and only its
                // first count bytes are bound. The array goes back to the pool after the step and
                // reset.
                byte[] tileData = ArrayBufferPool<byte>.Shared.Rent((int)count);
                Array.Copy(pinnedData, data.Position, tileData, 0, count);

                CheckResult(raw.sqlite3_bind_text(writeStatement, 1, tileset));
                CheckResult(raw.sqlite3_bind_int(writeStatement, 2, face));
                CheckResult(raw.sqlite3_bind_int(writeStatement, 3, level));
                CheckResult(raw.sqlite3_bind_int(writeStatement, 4, x));
                CheckResult(raw.sqlite3_bind_int(writeStatement, 5, y));
                CheckResult(raw.sqlite3_bind_blob(writeStatement, 6, new ReadOnlySpan<byte>(tileData, 0, count)));
                CheckResult(raw.sqlite3_bind_text(writeStatement, 7, etag));
                CheckResult(raw.sqlite3_bind_int64(writeStatement, 8, expires.UtcTicks));
                long accessed = DateTimeOffset.UtcNow.UtcTicks;
                long modified = accessed;
                CheckResult(raw.sqlite3_bind_int64(writeStatement, 9, accessed));
                CheckResult(raw.sqlite3_bind_int64(writeStatement, 10, modified));
                raw.sqlite3_step(writeStatement);
                CheckResult(raw.sqlite3_reset(writeStatement));

                byteWritten += (ulong)count;
                ArrayBufferPool<byte>.Shared.Return(tileData);
            }
        }

        /// <summary>
        /// Borrows a read connection, so it blocks while the pool is empty.
        /// </summary>
        public long SizeInBytes()
        {
            var c = readConnectionsQueue.Take();
            try
            {
                sqlite3_stmt pageCountStatement = c.PageCountStatement;
                raw.sqlite3_step(pageCountStatement);
                long pageCount = raw.sqlite3_column_int64(pageCountStatement, 0);
                raw.sqlite3_reset(pageCountStatement);

                sqlite3_stmt freeListCountStatement = c.FreeListCountStatement;
                raw.sqlite3_step(freeListCountStatement);
                long freeListCount = raw.sqlite3_column_int64(freeListCountStatement, 0);
                raw.sqlite3_reset(freeListCountStatement);

                // Bytes in use are the pages in the file minus the pages on the free list, times
                // the page size; for example, 4096 × (300 − 20) gives 1,146,880.
                return (pageSize * (pageCount - freeListCount));
            }
            finally
            {
                readConnectionsQueue.Add(c);
            }
        }

        /// <summary>
        /// Sets the tile's accessed time to now so eviction treats the tile as recently used; a key
        /// with no row is left unchanged.
        /// </summary>
        public override void Touch(string tileset, int face, int level, int x, int y)
        {
            lock (writeLock)
            {
                long accessed = DateTimeOffset.UtcNow.UtcTicks;
                CheckResult(raw.sqlite3_bind_int64(updateAccessedStatement, 1, accessed));
                CheckResult(raw.sqlite3_bind_text(updateAccessedStatement, 2, tileset));
                CheckResult(raw.sqlite3_bind_int(updateAccessedStatement, 3, face));
                CheckResult(raw.sqlite3_bind_int(updateAccessedStatement, 4, level));
                CheckResult(raw.sqlite3_bind_int(updateAccessedStatement, 5, x));
                CheckResult(raw.sqlite3_bind_int(updateAccessedStatement, 6, y));
                raw.sqlite3_step(updateAccessedStatement);
                CheckResult(raw.sqlite3_reset(updateAccessedStatement));
            }
        }

        /// <summary>
        /// Deletes every row, then VACUUM rebuilds the file without the freed pages and the
        /// truncating checkpoint empties the WAL file, so the disk space is released.
        /// </summary>
        public override void Clear()
        {
            lock (writeLock)
            {
                raw.sqlite3_step(deleteAllStatement);
                CheckResult(raw.sqlite3_reset(deleteAllStatement));
                CheckResult(raw.sqlite3_exec(writeConnection, "VACUUM"));
                int numLog = 0;
                int numCkpt = 0;
                raw.sqlite3_wal_checkpoint_v2(writeConnection, null, raw.SQLITE_CHECKPOINT_TRUNCATE, out numLog, out numCkpt);
            }
        }

        /// <summary>
        /// Deletes the least recently accessed rows in batches until the used size, plus the
        /// incoming bytes, plus one page of slack, fits under MaxCacheSizeInBytes.
        /// </summary>
        void Evict(int neededFreeSizeInByte)
        {
            if (MaxCacheSizeInBytes >= 0)
            {
                lock (writeLock)
                {
                    // With a 4096-byte page, a 104,857,600-byte limit and 10,000 incoming bytes,
                    // batches are deleted while the used size is above 104,843,504.
                    while ((SizeInBytes() + (neededFreeSizeInByte + pageSize)) > MaxCacheSizeInBytes)
                    {
                        // Deleted rows move their pages to the free list, which SizeInBytes
                        // subtracts, so the next test sees the smaller size.
                        raw.sqlite3_step(deleteOldStatement);
                        CheckResult(raw.sqlite3_reset(deleteOldStatement));

                        int numLog = 0;
                        int numCkpt = 0;
                        // A truncating checkpoint copies the WAL contents into the database file
                        // and cuts the WAL file to zero length after each batch.
                        raw.sqlite3_wal_checkpoint_v2(writeConnection, null, raw.SQLITE_CHECKPOINT_TRUNCATE, out numLog, out numCkpt);
                    }
                }
            }
        }

        /// <summary>
        /// While disposing, releases each pooled connection's statements before the connection
        /// itself, then the writer's insert, eviction and clear statements before the write
        /// connection. On the finalizer path only the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Enumeration does not remove entries; it visits the connections currently in the
                // pool.
                foreach (var connection in readConnectionsQueue)
                {
                    connection.PageCountStatement.Dispose();
                    connection.FreeListCountStatement.Dispose();
                    connection.ReadStatement.Dispose();
                    connection.DatabaseConnection.Dispose();
                }

                writeStatement.Dispose();
                deleteOldStatement.Dispose();
                deleteAllStatement.Dispose();
                writeConnection.Dispose();
            }

            disposed = true;

            // Lets the base class set its own disposed flag.
            base.Dispose(disposing);
        }

        ~SqliteTileCache()
        {
            Dispose(false);
        }
    }
}
