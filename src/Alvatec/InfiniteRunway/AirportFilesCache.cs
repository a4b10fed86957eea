/*
 * Stores airport file blobs keyed by an icao string in a SQLite database on disk, evicting the
 * rows with the oldest access time once the database would grow past a byte limit. The constructor
 * deletes an existing file whose user_version differs from Version. It then opens one write
 * connection with its prepared statements, plus a pool of read-only connections held in a
 * BlockingCollection. Reads take a pooled connection, bind and step its select, then reset it and
 * return the connection; most reads call Touch first to refresh the access time. Writes call
 * Evict, then run the insert under writeLock, which serializes all use of the write connection's
 * statements.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Alvatec.Framework;
using SQLitePCL;

/*
 * Persists airport files on disk using a SQLite DB. This allows to create
 * a cache that exceeds the available RAM.
 *
 * Typical usage:
 *
 * var cache = new AirportFilesCache();
 * cache.MaxCacheSizeInBytes = 1L * (1 << 30); // set eviction limit to 1GB.
 *
 * As the app runs:
 *
 * // Read a file from the cache and store it in a MemoryStream.
 * cache.Read(icao, memoryStream, out var count, out var etag, out var expires);
 *
 * // Write the file from memoryStream.
 * cache.Write(icao, memoryStream, etag, expiration);
 *
 */

namespace Alvatec.InfiniteRunway
{
    public class AirportFilesCache
    {
        /// <summary>
        /// Set at the end of Dispose(bool); once true, later calls return without touching the
        /// handles again.
        /// </summary>
        private bool disposed;

        // Version must be a number, not semantic versioning (i.e. 1.0.0).
        // Version is used on startup to check if a db on disk is compatible with current implementation.
        // If tables are changed in any way, increment this value.
        private const int Version = 20170926;

        /// <summary>
        /// Runs once before the first instance is built, so the native SQLite library is ready
        /// before the constructor's first sqlite3_open_v2.
        /// </summary>
        static AirportFilesCache()
        {
            // SQLite needs this to initialize
            SQLitePCL.Batteries.Init();
            SQLitePCL.raw.sqlite3_initialize();
        }

        /// <summary>
        /// maxConcurrentThreads is the number of pooled read connections, and so the number of
        /// reads that can run at once; further readers block in Take.
        /// </summary>
        public AirportFilesCache(long maxConcurrentThreads = 4)
        {
            // Default max cache size
            MaxCacheSizeInBytes = 10000L * (1 << 20);

            // The name has no extension yet; ChangeExtension below turns "AirportCache" into
            // "AirportCache.db".
            var dbPath = Path.Combine(FileSystem.ContentRoot, "AirportCache");

            // ":memory:" is SQLite's name for a database with no file, so the file checks,
            // directory creation and extension are skipped for it.
            bool IsInMemory()
            {
                return dbPath == ":memory:";
            }

            if (IsInMemory() == false)
            {
                dbPath = Path.ChangeExtension(dbPath, "db");
                // The database directory is created if needed, because SQLITE_OPEN_CREATE makes
                // the file but not its parent directories.
                Directory.CreateDirectory(Path.GetDirectoryName(dbPath));

                if (File.Exists(dbPath))
                {
                    // Declared outside the local function so the code after it can close the
                    // handle whichever way the check returned.
                    SQLitePCL.sqlite3 conn = null;

                    bool DeleteOnVersionMismatch()
                    {
                        // A file that cannot be opened read-write is treated as unusable and
                        // deleted; conn is still closed below whenever it is non-null.
                        if (SQLitePCL.raw.sqlite3_open_v2(dbPath, out conn, SQLitePCL.raw.SQLITE_OPEN_READWRITE, null) != SQLitePCL.raw.SQLITE_OK)
                        {
                            return true;
                        }

                        SQLitePCL.sqlite3_stmt stmt = null;
                        // user_version returns one integer row: 0 for a database never stamped, or
                        // the Version written at the end of table setup.
                        CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(conn, "PRAGMA user_version;", out stmt));
                        SQLitePCL.raw.sqlite3_step(stmt);
                        var version = SQLitePCL.raw.sqlite3_column_int(stmt, 0);
                        stmt.Dispose();

                        return version != Version;
                    }
                    var needsDelete = DeleteOnVersionMismatch();

                    // The handle is closed before File.Delete so the file is not held open while
                    // it is removed.
                    if (conn != null)
                        SQLitePCL.raw.sqlite3_close_v2(conn);

                    if (needsDelete)
                    {
                        File.Delete(dbPath);
                    }
                }
            }

            // Write connection
            CheckResult(SQLitePCL.raw.sqlite3_open_v2(dbPath,
                out writeConnection,
                SQLitePCL.raw.SQLITE_OPEN_READWRITE | SQLitePCL.raw.SQLITE_OPEN_CREATE | SQLitePCL.raw.SQLITE_OPEN_FULLMUTEX,
                null));

            // Enable WAL (persists to disk)
            CheckResult(SQLitePCL.raw.sqlite3_exec(writeConnection, "PRAGMA journal_mode=WAL;"));

            // Enable NORMAL synchronization
            CheckResult(SQLitePCL.raw.sqlite3_exec(writeConnection, "PRAGMA synchronous=NORMAL;"));

            // DB setup
            CheckResult(SQLitePCL.raw.sqlite3_exec(writeConnection, "CREATE TABLE IF NOT EXISTS files (icao TEXT, data BLOB, etag TEXT, expires INTEGER, accessed INTEGER, modified INTEGER, PRIMARY KEY (icao));"));
            // The index on accessed serves the ORDER BY accessed in the eviction statement.
            CheckResult(SQLitePCL.raw.sqlite3_exec(writeConnection, "CREATE INDEX IF NOT EXISTS files_accessed ON files (accessed)"));
            // Stamps the file so the next start's version check accepts it.
            CheckResult(SQLitePCL.raw.sqlite3_exec(writeConnection, $"PRAGMA user_version={Version};"));

            // Prepared statements
            CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(writeConnection, "DELETE FROM files;", out deleteAllStatement));
            // Deletes every row whose accessed value is among the 100 smallest; it matches on
            // values, so rows sharing one of those ticks go as well.
            CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(writeConnection, "DELETE FROM files WHERE accessed IN (SELECT accessed FROM files ORDER BY accessed ASC LIMIT 100);", out deleteOldStatement));
            // icao is the primary key, so writing an existing icao replaces the whole row, and its
            // accessed and modified times become the new write time.
            CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(writeConnection, "INSERT OR REPLACE INTO files VALUES (@icao, @data, @etag, @expires, @accessed, @modified);", out writeStatement));
            // Parameter 1 is the access time and 2 the icao; an icao with no row updates nothing.
            CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(writeConnection, "UPDATE files SET accessed = ? WHERE icao = ?;", out updateAccessedStatement));

            // Cache <page_size> for performance reasons
            sqlite3_stmt stmt = null;
            CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(writeConnection, "PRAGMA page_size;", out stmt));
            SQLitePCL.raw.sqlite3_step(stmt);
            // Stored once so SizeInBytes can turn page counts into bytes without a query.
            pageSize = SQLitePCL.raw.sqlite3_column_int(stmt, 0);
            stmt.Dispose();

            // Connection and prepared statements pool for reading
            readConnectionsQueue = new BlockingCollection<ReadConnection>();
            // Prepared statements belong to a single connection, so each pooled connection carries
            // its own set in the struct.
            for (int i = 0; i < maxConcurrentThreads; ++i)
            {
                Console.WriteLine("Opening DB {0}", dbPath);
                ReadConnection connection = new ReadConnection();

                // Opened after the write connection has created the table and set WAL mode, which
                // lets these readers read while the writer writes.
                CheckResult(SQLitePCL.raw.sqlite3_open_v2(dbPath, out connection.DatabaseConnection, SQLitePCL.raw.SQLITE_OPEN_READONLY | SQLitePCL.raw.SQLITE_OPEN_FULLMUTEX, null));
                // Column order used by the readers: 0 data, 1 etag, 2 expires, 3 modified.
                CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(connection.DatabaseConnection, "SELECT data, etag, expires, modified FROM files WHERE icao = ?;", out connection.ReadStatement));
                CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(connection.DatabaseConnection, "PRAGMA page_count;", out connection.PageCountStatement));
                CheckResult(SQLitePCL.raw.sqlite3_prepare_v2(connection.DatabaseConnection, "PRAGMA freelist_count;", out connection.FreeListCountStatement));

                readConnectionsQueue.Add(connection);
            }
        }

        // This type is for returning a SQLite DB and its prepared statements from a queue.
        private struct ReadConnection
        {
            public SQLitePCL.sqlite3 DatabaseConnection;
            public SQLitePCL.sqlite3_stmt ReadStatement;
            public SQLitePCL.sqlite3_stmt PageCountStatement;
            public SQLitePCL.sqlite3_stmt FreeListCountStatement;
        }

        /// <summary>
        /// Take blocks while every connection is out, so each one must be Added back after use or
        /// later readers wait forever.
        /// </summary>
        private BlockingCollection<ReadConnection> readConnectionsQueue;
        private SQLitePCL.sqlite3 writeConnection;
        /// <summary>
        /// Guards the write connection's shared prepared statements, whose bind, step and reset
        /// from two threads would mix their parameters.
        /// </summary>
        private readonly object writeLock = new object();
        private SQLitePCL.sqlite3_stmt writeStatement;
        private SQLitePCL.sqlite3_stmt updateAccessedStatement;
        private SQLitePCL.sqlite3_stmt deleteOldStatement;
        private SQLitePCL.sqlite3_stmt deleteAllStatement;

        private int pageSize;
        private ulong byteWritten;

        /// <summary>
        /// A negative value makes Evict return at once, turning eviction off; the constructor's
        /// default is 10000 MiB.
        /// </summary>
        public long MaxCacheSizeInBytes { get; set; }

        // Public methods

        // Get the last modified date for a given icao code.
        public bool LastModified(string icao, out DateTimeOffset lastModified)
        {
            // Unlike the other reads, this one does not Touch, so checking the modified time does
            // not count as an access for eviction.
            ReadConnection connection = readConnectionsQueue.Take();
            SQLitePCL.sqlite3_stmt stmt = null;

            try
            {
                stmt = connection.ReadStatement;
                CheckResult(SQLitePCL.raw.sqlite3_bind_text(stmt, 1, icao));
                var success = SQLitePCL.raw.sqlite3_step(stmt) == SQLitePCL.raw.SQLITE_ROW;

                // Column 3 holds UTC ticks and is rebuilt with a zero offset; a missing icao
                // yields the default DateTimeOffset and false.
                lastModified = success ? new DateTimeOffset(SQLitePCL.raw.sqlite3_column_int64(stmt, 3), TimeSpan.Zero) : new DateTimeOffset();
                return success;
            }
            finally
            {
                // The statement is reset before the connection goes back so the next user gets it
                // unbound-ready; the inner finally returns the connection even if reset throws.
                try
                {
                    if (stmt != null)
                        CheckResult(SQLitePCL.raw.sqlite3_reset(stmt));
                }
                finally
                {
                    readConnectionsQueue.Add(connection);
                }
            }
        }

        // Read only the ETag for a given icao code.
        public bool ReadEtag(string icao, out string etag)
        {
            // Touch runs under writeLock before a read connection is taken, so the two never wait
            // on each other here.
            Touch(icao);
            ReadConnection connection = readConnectionsQueue.Take();
            SQLitePCL.sqlite3_stmt stmt = null;

            try
            {
                stmt = connection.ReadStatement;
                CheckResult(SQLitePCL.raw.sqlite3_bind_text(stmt, 1, icao));
                var success = SQLitePCL.raw.sqlite3_step(stmt) == SQLitePCL.raw.SQLITE_ROW;

                // Column 1 is the etag; it is null when the icao has no row.
                etag = success ? SQLitePCL.raw.sqlite3_column_text(stmt, 1).utf8_to_string() : null;
                return success;
            }
            finally
            {
                try
                {
                    if (stmt != null)
                        CheckResult(SQLitePCL.raw.sqlite3_reset(stmt));
                }
                finally
                {
                    readConnectionsQueue.Add(connection);
                }
            }
        }

        // Read everything for a given icao code.
        public bool Read(string icao, byte[] data, out int count, out string etag, out DateTimeOffset expires)
        {
            // The caller's array must be at least as long as the stored blob, since CopyTo throws
            // when the destination is shorter.
            Touch(icao);
            ReadConnection connection = readConnectionsQueue.Take();
            SQLitePCL.sqlite3_stmt stmt = null;

            try
            {
                stmt = connection.ReadStatement;
                CheckResult(SQLitePCL.raw.sqlite3_bind_text(stmt, 1, icao));
                var success = SQLitePCL.raw.sqlite3_step(stmt) == SQLitePCL.raw.SQLITE_ROW;

                // count is 0 both for a missing row and for a stored empty blob; only the return
                // value tells them apart.
                count = success ? SQLitePCL.raw.sqlite3_column_bytes(stmt, 0) : 0;
                if (count > 0)
                {
                    SQLitePCL.raw.sqlite3_column_blob(stmt, 0).CopyTo(data);
                }

                etag = success ? SQLitePCL.raw.sqlite3_column_text(stmt, 1).utf8_to_string() : null;
                expires = success ? new DateTimeOffset(SQLitePCL.raw.sqlite3_column_int64(stmt, 2), TimeSpan.Zero) : new DateTimeOffset();

                return success;
            }
            finally
            {
                try
                {
                    if (stmt != null)
                        CheckResult(SQLitePCL.raw.sqlite3_reset(stmt));
                }
                finally
                {
                    readConnectionsQueue.Add(connection);
                }
            }
        }

        // Read everything for a given icao code, with the contents written to a MemoryStream instead of a buffer.
        public bool Read(string icao, MemoryStream data, out int count, out string etag, out DateTimeOffset expires)
        {
            // The blob is appended at the stream's current Position and the stream is left
            // positioned just after it.
            Touch(icao);
            ReadConnection connection = readConnectionsQueue.Take();

            try
            {
                CheckResult(SQLitePCL.raw.sqlite3_bind_text(connection.ReadStatement, 1, icao));
                var success = SQLitePCL.raw.sqlite3_step(connection.ReadStatement) == SQLitePCL.raw.SQLITE_ROW;

                count = success ? SQLitePCL.raw.sqlite3_column_bytes(connection.ReadStatement, 0) : 0;
                if (count > 0)
                {
                    // Growing the length first makes GetBuffer long enough to copy into; with
                    // Position 10 and count 100 the length becomes 111, bytes land at 10 to 109,
                    // then length is set to 110 and Position advances to 110.
                    data.SetLength(data.Position + count + 1);
                    SQLitePCL.raw.sqlite3_column_blob(connection.ReadStatement, 0).CopyTo(data.GetBuffer().AsSpan((int)data.Position));
                    // set the position back to where we want the application code to write
                    data.SetLength(data.Position + count);
                    data.Seek(count, SeekOrigin.Current);
                }

                etag = success ? SQLitePCL.raw.sqlite3_column_text(connection.ReadStatement, 1).utf8_to_string() : null;
                expires = success ? new DateTimeOffset(SQLitePCL.raw.sqlite3_column_int64(connection.ReadStatement, 2), TimeSpan.Zero) : new DateTimeOffset();

                return success;
            }
            catch (Exception ex)
            {
                // Any exception, such as GetBuffer on a stream whose buffer is not exposable, is
                // logged and reported as a miss with the outputs cleared.
                Console.WriteLine(ex.Message);
                count = 0;
                etag = null;
                expires = new DateTimeOffset();
                return false;
            }
            finally
            {
                try
                {
                    // ReadStatement is always assigned here, so the reset needs no null check.
                    CheckResult(SQLitePCL.raw.sqlite3_reset(connection.ReadStatement));
                }
                finally
                {
                    readConnectionsQueue.Add(connection);
                }
            }
        }

        /// <summary>
        /// Drops the etag and expiry for callers that only need the bytes.
        /// </summary>
        public bool Read(string icao, MemoryStream data, out int count)
        {
            string etag = null;
            DateTimeOffset expires = default;
            return Read(icao, data, out count, out etag, out expires);
        }

        public void Write(string icao, byte[] data, int count, string etag, DateTimeOffset expires)
        {
            // Makes room for count bytes before taking writeLock, since Evict takes the same lock
            // itself.
            Evict(count);

            lock (writeLock)
            {
                CheckResult(SQLitePCL.raw.sqlite3_bind_text(writeStatement, 1, icao));
                // Only the first count bytes of data are stored.
                CheckResult(SQLitePCL.raw.sqlite3_bind_blob(writeStatement, 2, new ReadOnlySpan<byte>(data, 0, count)));
                CheckResult(SQLitePCL.raw.sqlite3_bind_text(writeStatement, 3, etag));
                // Expiry is stored as UTC ticks and read back with a zero offset, so the original
                // offset is not kept.
                CheckResult(SQLitePCL.raw.sqlite3_bind_int64(writeStatement, 4, expires.UtcTicks));
                // One timestamp fills both accessed and modified so a new row starts with them
                // equal.
                long now = DateTimeOffset.UtcNow.UtcTicks;
                CheckResult(SQLitePCL.raw.sqlite3_bind_int64(writeStatement, 5, now));
                CheckResult(SQLitePCL.raw.sqlite3_bind_int64(writeStatement, 6, now));
                SQLitePCL.raw.sqlite3_step(writeStatement);
                // The step's result is not checked; sqlite3_reset returns the error of a failed
                // step, so CheckResult here reports it.
                CheckResult(SQLitePCL.raw.sqlite3_reset(writeStatement));
                byteWritten += (ulong)count;
            }
        }

        public void Write(string icao, byte[] data, string etag, DateTimeOffset expires)
        {
            // Stores the whole array.
            Write(icao, data, data.Length, etag, expires);
        }

        public void Write(string icao, MemoryStream data, string etag, DateTimeOffset expires)
        {
            // Stores the bytes from Position to Length without moving Position; a 500-byte stream
            // at Position 100 stores 400 bytes.
            var count = (int)(data.Length - data.Position);

            Evict(count);

            lock (writeLock)
            {
                var memoryStreamData = data.GetBuffer();

                // The rented array can be longer than count, so only its first count bytes are
                // bound.
                var localData = ArrayBufferPool<byte>.Shared.Rent(count);
                Array.Copy(memoryStreamData, data.Position, localData, 0, count);

                CheckResult(SQLitePCL.raw.sqlite3_bind_text(writeStatement, 1, icao));
                CheckResult(SQLitePCL.raw.sqlite3_bind_blob(writeStatement, 2, new ReadOnlySpan<byte>(localData, 0, count)));
                CheckResult(SQLitePCL.raw.sqlite3_bind_text(writeStatement, 3, etag));
                CheckResult(SQLitePCL.raw.sqlite3_bind_int64(writeStatement, 4, expires.UtcTicks));
                long now = DateTimeOffset.UtcNow.UtcTicks;
                CheckResult(SQLitePCL.raw.sqlite3_bind_int64(writeStatement, 5, now));
                CheckResult(SQLitePCL.raw.sqlite3_bind_int64(writeStatement, 6, now));

                SQLitePCL.raw.sqlite3_step(writeStatement);
                CheckResult(SQLitePCL.raw.sqlite3_reset(writeStatement));
                byteWritten += (ulong)count;

                ArrayBufferPool<byte>.Shared.Return(localData);
            }
        }

        // Calculate the DB file size
        public long SizeInBytes()
        {
            // Counts live pages only: with 4096-byte pages, 1000 pages and 200 on the free list,
            // the result is 4096 × 800 = 3,276,800 bytes.
            ReadConnection connection = readConnectionsQueue.Take();
            try
            {
                var stmt = connection.PageCountStatement;
                SQLitePCL.raw.sqlite3_step(stmt);
                var pageCount = SQLitePCL.raw.sqlite3_column_int64(stmt, 0);
                SQLitePCL.raw.sqlite3_reset(stmt);

                stmt = connection.FreeListCountStatement;
                SQLitePCL.raw.sqlite3_step(stmt);
                var freeListCount = SQLitePCL.raw.sqlite3_column_int64(stmt, 0);
                SQLitePCL.raw.sqlite3_reset(stmt);

                // Free-list pages are subtracted because deleted rows leave pages in the file that
                // SQLite reuses rather than returns.
                return pageSize * (pageCount - freeListCount);
            }
            finally
            {
                readConnectionsQueue.Add(connection);
            }
        }

        // Updates the accessed time for a given record.
        public void Touch(string icao)
        {
            // Shares writeLock with writes, since updateAccessedStatement lives on the write
            // connection.
            lock (writeLock)
            {
                long now = DateTimeOffset.UtcNow.UtcTicks;
                CheckResult(SQLitePCL.raw.sqlite3_bind_int64(updateAccessedStatement, 1, now));
                CheckResult(SQLitePCL.raw.sqlite3_bind_text(updateAccessedStatement, 2, icao));
                SQLitePCL.raw.sqlite3_step(updateAccessedStatement);
                CheckResult(SQLitePCL.raw.sqlite3_reset(updateAccessedStatement));
            }
        }

        public void Clear()
        {
            lock (writeLock)
            {
                SQLitePCL.raw.sqlite3_step(deleteAllStatement);
                CheckResult(SQLitePCL.raw.sqlite3_reset(deleteAllStatement));

                // This is because sqlite does not free space.
                CheckResult(SQLitePCL.raw.sqlite3_exec(writeConnection, "VACUUM"));
                int nLog = 0, nCkpt = 0;
                // TRUNCATE checkpoints the write-ahead log into the database and cuts the log file
                // to zero bytes.
                SQLitePCL.raw.sqlite3_wal_checkpoint_v2(writeConnection, null, SQLitePCL.raw.SQLITE_CHECKPOINT_TRUNCATE, out nLog, out nCkpt);
            }
        }

        // Private implementation

        private void Evict(int neededFreeSizeInByte)
        {
            if (MaxCacheSizeInBytes < 0)
            {
                return;
            }

            lock (writeLock)
            {
                // Keeps one page of margin: with a 10,000,000-byte limit, size 10,000,000, 50,000
                // bytes needed and 4096-byte pages, 10,054,096 exceeds the limit, so a batch is
                // deleted.
                while (SizeInBytes() + neededFreeSizeInByte + pageSize > MaxCacheSizeInBytes)
                {
                    SQLitePCL.raw.sqlite3_step(deleteOldStatement);
                    CheckResult(SQLitePCL.raw.sqlite3_reset(deleteOldStatement));
                    // sqlite3_changes reports the rows removed by the delete just run on
                    // writeConnection; zero means the table is empty.
                    if (SQLitePCL.raw.sqlite3_changes(writeConnection) == 0)
                    {
                        // Nothing left to remove, so the size cannot shrink further.
                        break;
                    }

                    // This is because sqlite does not free space.
                    int nLog = 0, nCkpt = 0;
                    // Checkpoints after each batch of up to 100 rows before the size is measured
                    // again.
                    SQLitePCL.raw.sqlite3_wal_checkpoint_v2(writeConnection, null, SQLitePCL.raw.SQLITE_CHECKPOINT_TRUNCATE, out nLog, out nCkpt);
                }
            }
        }

        /// <summary>
        /// SQLITE_FULL becomes an IOException and every other non-OK code an
        /// InvalidOperationException, both carrying SQLite's error text.
        /// </summary>
        private static void CheckResult(int result)
        {
            if (result != SQLitePCL.raw.SQLITE_OK)
            {
                var error = SQLitePCL.raw.sqlite3_errstr(result).utf8_to_string();

                if (result == SQLitePCL.raw.SQLITE_FULL)
                {
                    throw new IOException(error);
                }
                else
                {
                    throw new InvalidOperationException(error);
                }
            }
        }

        protected void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Enumerating the BlockingCollection visits the connections currently queued
                // without removing them; statements are disposed before their connection.
                foreach (var connection in readConnectionsQueue)
                {
                    connection.PageCountStatement.Dispose();
                    connection.FreeListCountStatement.Dispose();
                    connection.ReadStatement.Dispose();
                    connection.DatabaseConnection.Dispose();
                }

                writeStatement.Dispose();
                updateAccessedStatement.Dispose();
                deleteOldStatement.Dispose();
                deleteAllStatement.Dispose();
                writeConnection.Dispose();
            }

            disposed = true;
            Dispose(disposing);
        }

        /// <summary>
        /// Passes false, so the finalizer releases no SQLite handles and only marks the instance
        /// disposed.
        /// </summary>
        ~AirportFilesCache()
        {
            Dispose(false);
        }
    }
}
