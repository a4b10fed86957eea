/*
 * Provides read access to one SQLite file through a pool of read-only connections, plus nested
 * factory classes that build such files. Open first opens a read-write connection, then queues
 * MAX_CONCURRENCY read entries, each with its own connection and prepared-statement cache. Every
 * read method takes an entry from the blocking queue, binds and steps a statement, resets it, and
 * re-queues the entry in a finally block. So at most MAX_CONCURRENCY reads run at once, and
 * further callers wait in Take. Blobs are copied into pooled MemoryStreams and deserialized. Open
 * must run before any read, and Close or Dispose releases every handle.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;

using SQLitePCL;

namespace Alvatec.Framework {
	/// <summary>
	/// Read-only SQLite database
	/// </summary>
	public partial class DatabaseFilesystem: IDisposable {
		/// <summary>
		/// Read only by Open, so a change affects later calls to Open but not a pool that already
		/// exists.
		/// </summary>
		public static int MAX_CONCURRENCY = 4;

		/// <summary>
		/// Lets Dispose run Close once, whether it is called directly or from the finalizer.
		/// </summary>
		private bool disposed = false;

		// Use prepared statement objects per connection on a queue
		private BlockingCollection<DatabaseReadStatements> readStatementsQueue;

		/// <summary>
		/// Reusable buffers shared by all threads; GetFreeBuffer and FreeBuffer lock on this stack
		/// itself.
		/// </summary>
		private Stack<MemoryStream> freeBuffers = new Stack<MemoryStream>();

		/// <summary>
		/// Opened with CREATE in Open; WriteArrayItem also locks on this object, so it must be
		/// non-null before that call.
		/// </summary>
		private sqlite3 writeConnection = null;

		/// <summary>
		/// Set by Open, and overwritten by ReadFile with the file name it is asked for.
		/// </summary>
		private string filename;

		/// <summary>
		/// Runs once per process before any member is used; Batteries.Init selects the native
		/// SQLite provider, which must happen before any raw call.
		/// </summary>
		static DatabaseFilesystem() {
			Batteries.Init();
			raw.sqlite3_initialize();
		}

		public DatabaseFilesystem() {
		}

		/// <summary>
		/// The read-write connection is opened first because it carries SQLITE_OPEN_CREATE. The
		/// read-only connections opened below lack that flag, so they can open the file only once
		/// it exists.
		/// </summary>
		public void Open(string filename) {
			this.filename =  filename;

			const int READWRITE_FLAGS = raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE | raw.SQLITE_OPEN_FULLMUTEX;
			
			CheckResult(raw.sqlite3_open_v2(filename, out writeConnection, READWRITE_FLAGS, null));
			CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  journal_mode=DELETE;"));
			CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  synchronous=NORMAL;"));
			CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  cache_size=500;"));

			readStatementsQueue = new BlockingCollection<DatabaseReadStatements>();
			// With the default of 4, Open holds five connections: one read-write and four
			// read-only.
			for(int i = 0; i< MAX_CONCURRENCY; i++) {
				readStatementsQueue.Add(new DatabaseReadStatements(filename));
			}
		}

		/// <summary>
		/// Enumerating the queue reaches only entries sitting in it, so Close should be called when
		/// no read holds an entry. After Close the queue is null, and read methods fail until Open
		/// runs again.
		/// </summary>
		public void Close() {
			if(readStatementsQueue != null) {
				foreach(DatabaseReadStatements readDb in readStatementsQueue) {
					if(readDb != null)
						readDb.Dispose();
				}
				readStatementsQueue = null;
			}

			foreach(MemoryStream buffer in freeBuffers)
				buffer.Dispose();
			freeBuffers.Clear();

			if(writeConnection != null) {
				writeConnection.Dispose();
				writeConnection = null;
			}
		}

		/// <summary>
		/// Get the number of featres for a particular layer. This can be a slow
		/// query on a large database
		/// </summary>
		public long CountAllItems(string nameLocTableName) {
			// Take blocks until an entry is free. Unlike the lookups below, this method lets
			// exceptions propagate. A COUNT without GROUP BY yields one row, so long.MinValue
			// means the step returned something other than a row.
			DatabaseReadStatements statements = readStatementsQueue.Take();
			sqlite3_stmt searchNameStmt = null;
			try {
				searchNameStmt = statements.StatementForTable(nameLocTableName, 
					DatabaseReadStatements.CountRows);
				if(raw.sqlite3_step (searchNameStmt) == raw.SQLITE_ROW) {
					return raw.sqlite3_column_int64 (searchNameStmt, 0);
				}
				return long.MinValue;
			} finally {
				// The statement is reset before the entry returns, so the next borrower of this
				// cached statement starts fresh. The inner finally re-queues the entry even if the
				// reset throws; otherwise the pool would shrink and later callers could wait
				// forever.
				try {
					if(searchNameStmt != null) {
						CheckResult (raw.sqlite3_reset(searchNameStmt));
					}
				} finally {
					readStatementsQueue.Add(statements);
				}
			}
		}

		/// <summary>
		/// The id is passed unchanged as the rowid. With the row check off, any exception while
		/// reading comes back as default(T) from ReadArrayItem's catch.
		/// </summary>
		public T GetArrayFromId<T>(string arrayTableName, int id) {
			return ReadArrayItem<T>(arrayTableName, id, false);
		}

		public T GetItemFromNameAndArray<T>(string nameLocTableName, string arrayTableName, string itemName) {
			// GetIdForName gives the 0-based id, so the array's rowid is one more; a missing name
			// gives -1, and ReadArrayItem then finds no blob at row 0.
			return ReadArrayItem<T>(arrayTableName, GetIdForName(nameLocTableName, itemName) + 1, false);
		}

		/// <summary>
		/// The search string is wrapped in % for a LIKE substring match, so % or _ in the search
		/// act as wildcards. Rowids go unchanged to ReadArrayItem, so name row n pairs with array
		/// row n. Exceptions during the search are swallowed, and only the ids gathered so far are
		/// read. Results are appended to the caller's list. The limit is checked after each add, so
		/// maxResults 0 still yields one item.
		/// </summary>
		public void GetItemsFromSearch<T>(string nameLocTableName, string arrayTableName, string search, List<T> results, int maxResults = int.MaxValue) {
			DatabaseReadStatements statements = readStatementsQueue.Take();
			sqlite3_stmt searchNameStmt = null;
			int count = 0;
			List<int> ids = new List<int>();
			try {
				// Find matching ID in loc table
				searchNameStmt = statements.StatementForTable(nameLocTableName, DatabaseReadStatements.SearchNameStatement);
				// For example, "ber" is bound as "%ber%" and matches both "Berlin" and "Alberta".
				CheckResult(raw.sqlite3_bind_text(searchNameStmt, 1, "%"+search+"%"));

				// The matches' ids are gathered first; their items are read once this entry is
				// back in the queue, as ReadArrayItem takes an entry of its own.
				while(raw.sqlite3_step (searchNameStmt) == raw.SQLITE_ROW) {
					int id = raw.sqlite3_column_int (searchNameStmt, 0);

					ids.Add(id);
					if(++count >= maxResults) break;
				}
			} catch(Exception) {
			} finally {
				try {
					if(searchNameStmt != null) {
						CheckResult (raw.sqlite3_reset(searchNameStmt));
					}
				} finally {
					readStatementsQueue.Add(statements);
				}
			}
			// Each id costs a separate ReadArrayItem call, and therefore a separate queue entry.
			foreach(int id in ids)
				results.Add(ReadArrayItem<T>(arrayTableName, id, false));
		}

		/// <summary>
		/// Retrieve the name of an object for a given index
		/// </summary>
		public string GetNameFromId(string tblName, int id) {
			id++; // Ids are rowids, which start at 1 instead of 0

			// An id of 0 becomes rowid 1, the first name AddNameLocationTable inserted. The method
			// returns null both for an id with no row and for any exception.
			DatabaseReadStatements statements = readStatementsQueue.Take();
			sqlite3_stmt matchIdStmt = null;
			try {
				// Find matching name in loc table
				matchIdStmt = statements.StatementForTable(tblName, DatabaseReadStatements.MatchIdStatement);
				CheckResult(raw.sqlite3_bind_int(matchIdStmt, 1, id));

				// Fetch result if found
				if(raw.sqlite3_step (matchIdStmt) == raw.SQLITE_ROW) {
					string foundName = raw.sqlite3_column_text(matchIdStmt, 0).utf8_to_string();
					return foundName;
				}
				return null;
			} catch(Exception) {
				return null;
			} finally {
				try {
					if(matchIdStmt != null) {
						CheckResult (raw.sqlite3_reset(matchIdStmt));
					}
				} finally {
					readStatementsQueue.Add(statements);
				}
			}
		}

		/// <summary>
		/// The name column is COLLATE NOCASE, so this = comparison ignores ASCII case. LIMIT 1
		/// returns one match among duplicates, in no stated order. The method returns -1 both for
		/// no match and for any error.
		/// </summary>
		public int GetIdForName(string tblName, string objectName) {
			DatabaseReadStatements statements = readStatementsQueue.Take();
			sqlite3_stmt matchNameStmt = null;
			try {
				// Find matching name in loc table
				matchNameStmt = statements.StatementForTable(tblName, DatabaseReadStatements.MatchNameStatement);
				CheckResult(raw.sqlite3_bind_text(matchNameStmt, 1, objectName));

				// Fetch result if found
				if(raw.sqlite3_step (matchNameStmt) == raw.SQLITE_ROW) {
					int ret = raw.sqlite3_column_int (matchNameStmt, 0);
					return ret-1; // Ids are rowids, which start at 1
				}
				return -1;
			} catch(Exception) {
				return -1;
			} finally {
				try {
					if(matchNameStmt != null) {
						CheckResult (raw.sqlite3_reset(matchNameStmt));
					}
				} finally {
					readStatementsQueue.Add(statements);
				}
			}
		}

		/// <summary>
		/// Appends every exact match as a 0-based id. On an exception it returns quietly, and the
		/// ids added before the error stay in results.
		/// </summary>
		public void GetIdsForName(string tblName, string objectName, List<int> results, int maxResults = int.MaxValue) {
			DatabaseReadStatements statements = readStatementsQueue.Take();

			sqlite3_stmt matchNameStmt = null;
			int count = 0;
			try {
				// Find matching name in loc table
				matchNameStmt = statements.StatementForTable(tblName, DatabaseReadStatements.MatchNamesStatement);
				CheckResult(raw.sqlite3_bind_text(matchNameStmt, 1, objectName));

				// Fetch result if found
				while(raw.sqlite3_step (matchNameStmt) == raw.SQLITE_ROW) {
					int ret = raw.sqlite3_column_int (matchNameStmt, 0);
					results.Add(ret-1); // Ids are rowids, which start at 1
					if(++count >= maxResults) break;
				}
				return;
			} catch(Exception) {
				return;
			} finally {
				try {
					if(matchNameStmt != null) {
						CheckResult (raw.sqlite3_reset(matchNameStmt));
					}
				} finally {
					readStatementsQueue.Add(statements);
				}
			}
		}

		/// <summary>
		/// Same LIKE search as GetItemsFromSearch, but it appends 0-based ids (rowid minus one)
		/// instead of reading the items.
		/// </summary>
		public void SearchIdsForString(string tblName, string search, List<int> results, int maxResults = int.MaxValue) {
			DatabaseReadStatements statements = readStatementsQueue.Take();

			sqlite3_stmt matchNameStmt = null;
			int count = 0;
			try {
				// Find matching name in loc table
				matchNameStmt = statements.StatementForTable(tblName, DatabaseReadStatements.SearchNameStatement);
				CheckResult(raw.sqlite3_bind_text(matchNameStmt, 1, "%"+search+"%"));

				// Fetch result if found
				while(raw.sqlite3_step (matchNameStmt) == raw.SQLITE_ROW) {
					int ret = raw.sqlite3_column_int (matchNameStmt, 0);
					results.Add(ret-1); // Ids are rowids, which start at 1
					if(++count >= maxResults) break;
				}
				return;
			} catch(Exception) {
				return;
			} finally {
				try {
					if(matchNameStmt != null) {
						CheckResult (raw.sqlite3_reset(matchNameStmt));
					}
				} finally {
					readStatementsQueue.Add(statements);
				}
			}
		}


		/// <summary>
		/// Open and read a file from the database, deserialize it and extract it with a MemoryStream
		/// buffer that we manage with a freelist for slightly better memory allocation
		/// </summary>
		public T ReadFile<T>(string filename, bool compressed = false) {
			this.filename = filename;

			// ReadFile uses the entry's own ReadFileStatement on the files table, not the
			// per-table cache. Every failure, including an unknown name, is rethrown as a plain
			// Exception that carries the file name and the original message.
			DatabaseReadStatements statements = readStatementsQueue.Take();

			MemoryStream buffer = GetFreeBuffer();
			MemoryStream decompressedBuffer = null;

			try {
				CheckResult(raw.sqlite3_bind_text(statements.ReadFileStatement, 1, filename));

				if(raw.sqlite3_step(statements.ReadFileStatement) == raw.SQLITE_ROW) {
					int rowId = raw.sqlite3_column_int(statements.ReadFileStatement, 0);

					sqlite3_blob blob;
					CheckResult(raw.sqlite3_blob_open(statements.ReadConnection, "main", "files", "data", rowId, 0, out blob));

					// A pooled buffer starts at position 0, so SetLength(length) sizes it to the
					// blob, and the read copies from blob offset 0. For example, a 1,000-byte blob
					// fills buffer bytes 0 to 999.
					int length = raw.sqlite3_blob_bytes(blob);
					buffer.SetLength(length + buffer.Position);
					raw.sqlite3_blob_read (blob, buffer.GetBuffer().AsSpan(0, length), (int)buffer.Position);
					raw.sqlite3_blob_close(blob);
					blob.Dispose();
					buffer.Seek(0, SeekOrigin.Begin);

					MemoryStream deserializeBuffer;
					// A compressed blob starts with a 4-byte uncompressed length, read by
					// Serializer.ReadInt, followed by LZ4 data. For example, a 1,004-byte blob
					// decodes its last 1,000 bytes into uncompressedLength bytes. The compressed
					// argument must match the compress flag that AddFile used for this file.
					if(compressed) {
						decompressedBuffer = GetFreeBuffer();
						int uncompressedLength = Serializer.ReadInt(buffer);
						decompressedBuffer.SetLength(uncompressedLength);

						// Decompress
						LZ4.LZ4Codec.Decode(buffer.GetBuffer(), 4, length-4, decompressedBuffer.GetBuffer(), 0, uncompressedLength, true);

						deserializeBuffer = decompressedBuffer;
					} else {
						deserializeBuffer = buffer;
					}

					// Deserialization finishes before the finally block runs, so the buffers go
					// back to the pool only after their contents are consumed.
					return Serializer.Deserialize<T> (deserializeBuffer);
				} else {
					throw new Exception("Filename not found in database");
				}
			} catch(Exception ex) {
				throw new Exception(string.Format("Error retrieving file {0}: {1}", filename, ex.Message));
			} finally {
				try {
					// The statement is reset so it can be bound to another name. The entry and
					// both buffers are returned even if the reset throws.
					CheckResult(raw.sqlite3_reset(statements.ReadFileStatement));
				} finally {
					readStatementsQueue.Add(statements);
					FreeBuffer(buffer);
					if(decompressedBuffer != null)
						FreeBuffer(decompressedBuffer);
				}
			}
		}

		/// <summary>
		/// Write a file to an array in the database
		/// Self-contained, doesn't rely on the open connection to the read files
		/// Not synchronised with the read files, so reading and writing should be
		/// handled at a higher level
		/// </summary>
		public bool WriteArrayItem<T>(string array, long id, T item, bool checkRowExists = true) {
			// The lock serializes writers on this instance. RowExists still borrows a read entry,
			// so the queue must exist. A failed row check returns false without writing.
			lock(writeConnection) {
				if(checkRowExists && !RowExists(array, id)) {
					return false;
				}

				MemoryStream buffer = GetFreeBuffer();

				sqlite3_blob blob;
				raw.sqlite3_blob_open(writeConnection, "main", array, "data", id, 0, out blob);

				int length = raw.sqlite3_blob_bytes(blob);
				// The buffer is sized to the stored blob's length, because a blob handle reads and
				// writes within that fixed size.
				buffer.SetLength(length + buffer.Position);

				byte[] b = Serializer.CreatePBFArray<T>(item, false);
				byte[] bb = buffer.GetBuffer();
				b.CopyTo(bb, 0);

				raw.sqlite3_blob_write(blob, buffer.GetBuffer().AsSpan(0, length), (int)buffer.Position);
				raw.sqlite3_blob_close(blob);

				blob.Dispose();
				
				buffer.Seek(0, SeekOrigin.Begin);
			}
			return true;
		}

		/// <summary>
		/// Read an item from an array in the database
		/// </summary>
		public T ReadArrayItem<T>(string array, long id, bool checkRowExists = true) {
			// RowExists takes and returns its own entry before this method takes one, so the two
			// never hold entries at once, and a pool of one still works. The method returns
			// default(T) for an absent row, an empty blob or any exception.
			if(checkRowExists && !RowExists(array, id)) {
				return default(T);
			}

			DatabaseReadStatements statements = readStatementsQueue.Take();
			MemoryStream buffer = GetFreeBuffer();

			try {
				sqlite3_blob blob;
				raw.sqlite3_blob_open(statements.ReadConnection, "main", array, "data", id, 0, out blob);

				int length = raw.sqlite3_blob_bytes(blob);
				buffer.SetLength(length + buffer.Position);
				raw.sqlite3_blob_read (blob, buffer.GetBuffer().AsSpan(0, length), (int)buffer.Position);
				raw.sqlite3_blob_close(blob);

				blob.Dispose();

				sqlite3_blob writeBlob;
				raw.sqlite3_blob_open(writeConnection, "main", array, "data", id, 0, out writeBlob);

				int writeLength = raw.sqlite3_blob_bytes(writeBlob);
				buffer.SetLength(writeLength + buffer.Position);
				raw.sqlite3_blob_read (writeBlob, buffer.GetBuffer().AsSpan(0, writeLength), (int)buffer.Position);
				raw.sqlite3_blob_close(writeBlob);

				writeBlob.Dispose();

				buffer.Seek(0, SeekOrigin.Begin);

				// An empty stored blob leaves the buffer at length 0, which yields default(T)
				// instead of deserializing nothing.
				if(buffer == null || buffer.Length == 0) {
					return default(T);
				} else {
					return Serializer.Deserialize<T> (buffer);
				}
			} catch(Exception) {
				return default(T);
			} finally {
				// Blob handles need no reset, so only the entry and the buffer are returned, even
				// after a failure.
				readStatementsQueue.Add(statements);
				FreeBuffer(buffer);
			}
		}

		/// <summary>
		/// EXISTS yields a single row holding 0 or 1. Any failure, such as an unknown table failing
		/// to prepare in StatementForTable, gives false.
		/// </summary>
		private bool RowExists(string array, long rowId) {
			DatabaseReadStatements statements = readStatementsQueue.Take();
			sqlite3_stmt rowExistsStmt = null;

			try {
				// Find matching name in loc table
				rowExistsStmt = statements.StatementForTable(array, DatabaseReadStatements.RowExists);
				CheckResult(raw.sqlite3_bind_int64(rowExistsStmt, 1, rowId));

				// Fetch result if found
				if(raw.sqlite3_step (rowExistsStmt) == raw.SQLITE_ROW) {
					return (raw.sqlite3_column_int(rowExistsStmt, 0) == 1);
				}
			} catch(Exception) {
			} finally {
				try {
					if(rowExistsStmt != null) {
						CheckResult (raw.sqlite3_reset(rowExistsStmt));
					}
				} finally {
					readStatementsQueue.Add(statements);
				}
			}
			return false;
		}
			
		/// <summary>
		/// Only SQLITE_OK passes. SQLITE_ROW and SQLITE_DONE would throw, so this wraps only calls
		/// that return OK on success: open, exec, prepare, bind and reset.
		/// </summary>
		private static void CheckResult(int result) {
			if(result != raw.SQLITE_OK) {
				var errStr = raw.sqlite3_errstr(result);
				throw new InvalidOperationException(errStr.utf8_to_string());
			}
		}


		/// <summary>
		/// Pops the most recently freed buffer, so a warm array is reused; a new stream is made
		/// only when the stack is empty.
		/// </summary>
		protected MemoryStream GetFreeBuffer () {
			lock(freeBuffers) {
				if(freeBuffers.Count > 0)
					return freeBuffers.Pop();
				else
					return new MemoryStream ();
			}
		}

		// Go back to the start of the stream and put it in the free pool. Don't let the array buffer get too big
		protected void FreeBuffer (MemoryStream buffer) {
			// After rewinding and truncating, a buffer over 10,240 bytes of capacity is cut back
			// to 256. A 64 KB buffer shrinks, while an 8 KB one keeps its array.
			buffer.Seek(0, SeekOrigin.Begin);
			buffer.SetLength(0);
			if (buffer.Capacity > 10*1024)
				buffer.Capacity = 256; // reset it to 256 bytes

			lock(freeBuffers) {
				freeBuffers.Push(buffer);
			}
		}

		/// <summary>
		/// Finalization is not suppressed, so the finalizer's later call returns at the disposed
		/// check.
		/// </summary>
		public void Dispose() {
			if(disposed) {
				return;
			}

			Close();

			disposed = true;
		}

		~DatabaseFilesystem() {
			Dispose();
		}

		/// <summary>
		/// Builds files that DatabaseFilesystem reads. Writing uses WAL, and Dispose switches back
		/// to the DELETE journal, which checkpoints the WAL into the main file. Table names are put
		/// into the SQL with String.Format, not bound, so they must be valid identifiers.
		/// </summary>
		public class DatabaseFactory : IDisposable {
			/// <summary>
			/// Drop-and-create replaces an earlier array of the same name. With no explicit id,
			/// rows get rowids 1, 2, 3 in insertion order, which is the mapping the read side's
			/// plus and minus one assume.
			/// </summary>
			private static readonly string arrayTableSchema = "DROP TABLE IF EXISTS {0}; CREATE TABLE {0} (data BLOB);";
			private static readonly string arrayWriteStmt = "INSERT INTO {0} VALUES (@data);";

			/// <summary>
			/// INTEGER PRIMARY KEY makes id the rowid, so the given ids are the row numbers that
			/// ReadArrayItem and RowExists look up.
			/// </summary>
			private static readonly string sparseArrayTableSchema = "DROP TABLE IF EXISTS {0}; CREATE TABLE {0} (id INTEGER PRIMARY KEY, data BLOB);";
			private static readonly string sparseArrayWriteStmt = "INSERT INTO {0} VALUES (@id, @data);";

			/// <summary>
			/// NOCASE makes the = lookups in GetIdForName and GetIdsForName ignore ASCII case.
			/// </summary>
			private static readonly string nameLocationTable = "DROP TABLE IF EXISTS {0}; CREATE TABLE {0} (name TEXT COLLATE NOCASE);";
			private static readonly string nameLocationWriteStmt = "INSERT INTO {0} VALUES (@name);";


			private bool disposed = false;

			private sqlite3 writeConnection = null;
			private sqlite3_stmt writeFileStatement;
			private sqlite3_stmt writeArrayIndexStatement;

			/// <summary>
			/// When clear is set, the existing file is deleted, so the tables start empty;
			/// otherwise existing data is kept.
			/// </summary>
			public DatabaseFactory(string filename, bool clear = false) {
				// Clear the previous file if necessary
				if(clear) {
					if(FileSystem.FileExists(filename)) {
						FileSystem.DeleteFile(filename);
					}
				}

				Directory.CreateDirectory(Path.GetDirectoryName(filename));

				const int READWRITE_FLAGS = raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE | raw.SQLITE_OPEN_FULLMUTEX;
				CheckResult(raw.sqlite3_open_v2(filename, out writeConnection, READWRITE_FLAGS, null));
				CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  journal_mode=WAL;"));
				CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  synchronous=NORMAL;"));

				// The tables must exist before the statements below are prepared, since preparing
				// against an unknown table fails.
				SetupDatabase();

				// Setup prepared statements
				CheckResult(raw.sqlite3_prepare_v2(writeConnection, "INSERT OR REPLACE INTO files VALUES (@name, @data);", out writeFileStatement));
				CheckResult(raw.sqlite3_prepare_v2(writeConnection, "INSERT OR REPLACE INTO nameLocationTables VALUES(@tblName);", out writeArrayIndexStatement));
			}

			/// <summary>
			/// Serializing happens outside the lock, so only the database work is serialized.
			/// Adding a name again replaces that file's bytes.
			/// </summary>
			public void AddFile(string filename, object toSerialize, bool compress = false) {
				// Write synchronously
				byte[] serializedBytes = Serializer.CreatePBFArray(toSerialize, compress);

				lock(writeConnection) {
					// Write to db
					CheckResult(raw.sqlite3_bind_text(writeFileStatement, 1, filename));
					CheckResult(raw.sqlite3_bind_blob(writeFileStatement, 2, serializedBytes));

					// The step's result is not checked here. The reset after it reports a failed
					// step's error, so CheckResult throws then.
					raw.sqlite3_step (writeFileStatement);
					CheckResult(raw.sqlite3_reset(writeFileStatement));
				}
			}

			/// <summary>
			/// Add a name location table. This call is blocking, as it updates a tblname table
			/// that we don't want to split over connections
			/// </summary>
			public void AddNameLocationTable(string filename, string[] names) {
				// Write synchronously
				lock(writeConnection) {
					// Write to db
					CheckResult(raw.sqlite3_bind_text(writeArrayIndexStatement, 1, filename));
				
					// The table is registered in nameLocationTables before it is rebuilt.
					// Registering the same name twice replaces the earlier entry.
					raw.sqlite3_step (writeArrayIndexStatement);
					CheckResult(raw.sqlite3_reset(writeArrayIndexStatement));

					// Create table
					CheckResult(raw.sqlite3_exec(writeConnection, String.Format(nameLocationTable, filename)));

					// Get write stmt for name table
					sqlite3_stmt nameLocationWriteStatement;
					CheckResult(raw.sqlite3_prepare_v2(writeConnection, String.Format(nameLocationWriteStmt, filename), out nameLocationWriteStatement));
					// Names are inserted in array order, so names[i] gets rowid i+1. For example,
					// with { "A", "B" }, GetIdForName("B") returns 1 and GetNameFromId(1) returns
					// "B".
					foreach(string name in names) {
						CheckResult(raw.sqlite3_bind_text(nameLocationWriteStatement, 1, name));

						raw.sqlite3_step (nameLocationWriteStatement);
						CheckResult(raw.sqlite3_reset(nameLocationWriteStatement));
					}
					// The statement is prepared per call because the table name is part of its SQL
					// text.
					nameLocationWriteStatement.Dispose();
				}
			}

			/// <summary>
			/// Add a simple array
			/// </summary>
			public void AddArray(string filename, byte[][] values) {
				// DB write needs to be synchronised
				lock(writeConnection) {
					// Create table
					CheckResult(raw.sqlite3_exec(writeConnection, String.Format(arrayTableSchema, filename)));

					// Setup the write statement
					sqlite3_stmt nameLocationWriteStatement;
					CheckResult(raw.sqlite3_prepare_v2(writeConnection, String.Format(arrayWriteStmt, filename), out nameLocationWriteStatement));
					// values[i] lands at rowid i+1, so a name table and an array built from
					// parallel arrays pair up in GetItemFromNameAndArray and GetItemsFromSearch.
					foreach(byte[] value in values) {
						CheckResult(raw.sqlite3_bind_blob(nameLocationWriteStatement, 1, value));

						raw.sqlite3_step (nameLocationWriteStatement);
						CheckResult(raw.sqlite3_reset(nameLocationWriteStatement));
					}
					nameLocationWriteStatement.Dispose();
				}
			}

			/// <summary>
			/// Add a simple array with a sparse index
			/// </summary>
			public void AddSparseArray(string filename, long[] ids, byte[][] values) {
				// DB write needs to be synchronised
				lock(writeConnection) {
					// Create table
					CheckResult(raw.sqlite3_exec(writeConnection, String.Format(sparseArrayTableSchema, filename)));

					// Setup the write statement
					sqlite3_stmt nameLocationWriteStatement;
					CheckResult(raw.sqlite3_prepare_v2(writeConnection, String.Format(sparseArrayWriteStmt, filename), out nameLocationWriteStatement));
					// The loop runs over ids.Length, so values needs at least that many entries,
					// or an IndexOutOfRangeException is thrown. A repeated id breaks the primary
					// key, and the reset after its step throws.
					for(int i=0;i<ids.Length;i++) {
						long id = ids[i];
						byte[] value = values[i];
						CheckResult(raw.sqlite3_bind_int64(nameLocationWriteStatement, 1, id));
						CheckResult(raw.sqlite3_bind_blob(nameLocationWriteStatement, 2, value));

						raw.sqlite3_step (nameLocationWriteStatement);
						CheckResult(raw.sqlite3_reset(nameLocationWriteStatement));
					}
					nameLocationWriteStatement.Dispose();
				}
			}

			/// <summary>
			/// IF NOT EXISTS leaves existing tables and their rows in place when the file was not
			/// cleared.
			/// </summary>
			private void SetupDatabase() {
				// The names are keys, so INSERT OR REPLACE replaces a file or table entry added again
				// under the same name.
				CheckResult(raw.sqlite3_exec(writeConnection, "CREATE TABLE IF NOT EXISTS files (name TEXT PRIMARY KEY, data BLOB);"));
				CheckResult(raw.sqlite3_exec(writeConnection, "CREATE TABLE IF NOT EXISTS nameLocationTables (tblname TEXT PRIMARY KEY);"));
			}

			/// <summary>
			/// Leaving WAL mode folds the log into the database file before the statements and the
			/// connection are released.
			/// </summary>
			public void Dispose() {
				if(disposed) {
					return;
				}

				CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  journal_mode=DELETE;"));
				writeFileStatement.Dispose();
				writeArrayIndexStatement.Dispose();
				writeConnection.Dispose();

				disposed = true;
			}

			~DatabaseFactory() {
				Dispose();
			}

		}

		/// <summary>
		/// Stores tile blobs keyed by face, level, x and y, with the same WAL-then-DELETE journal
		/// handling as DatabaseFactory. Writing a tile again replaces it.
		/// </summary>
		public class VectorDatabaseFactory : IDisposable {


			private bool disposed = false;

			private sqlite3 writeConnection = null;
			private sqlite3_stmt writeTileStatement;

			public VectorDatabaseFactory(string filename, bool clear = false) {
				// Clear the previous file if necessary
				if(clear) {
					if(FileSystem.FileExists(filename)) {
						FileSystem.DeleteFile(filename);
					}
				}

				Directory.CreateDirectory(Path.GetDirectoryName(filename));

				const int READWRITE_FLAGS = raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE | raw.SQLITE_OPEN_FULLMUTEX;
				CheckResult(raw.sqlite3_open_v2(filename, out writeConnection, READWRITE_FLAGS, null));
				CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  journal_mode=WAL;"));
				CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  synchronous=NORMAL;"));

				SetupDatabase();

				// Setup prepared statements
				CheckResult(raw.sqlite3_prepare_v2(writeConnection, "INSERT OR REPLACE INTO tiles VALUES (@face, @level, @x, @y, @data);", out writeTileStatement));
			}

			/// <summary>
			/// One prepared statement is shared, so the lock keeps concurrent callers from
			/// interleaving their binds, step and reset.
			/// </summary>
			public void WriteTile(int face, int level, int x, int y, byte[] data) {
				lock(writeConnection) {
					// Write to db
					CheckResult(raw.sqlite3_bind_int(writeTileStatement, 1, face));
					CheckResult(raw.sqlite3_bind_int(writeTileStatement, 2, level));
					CheckResult(raw.sqlite3_bind_int(writeTileStatement, 3, x));
					CheckResult(raw.sqlite3_bind_int(writeTileStatement, 4, y));
					CheckResult(raw.sqlite3_bind_blob(writeTileStatement, 5, data));

					raw.sqlite3_step (writeTileStatement);
					CheckResult(raw.sqlite3_reset(writeTileStatement));
				}
			}

			private void SetupDatabase() {
				CheckResult(raw.sqlite3_exec(writeConnection, "CREATE TABLE IF NOT EXISTS tiles (face INTEGER, level INTEGER, x INTEGER, y INTEGER, data BLOB, PRIMARY KEY (face, level, x, y));"));
			}


			public void Dispose() {
				if(disposed) {
					return;
				}

				CheckResult(raw.sqlite3_exec(writeConnection, "PRAGMA  journal_mode=DELETE;"));
				
				writeTileStatement.Dispose();
				writeConnection.Dispose();


				disposed = true;
			}

			~VectorDatabaseFactory() {
				Dispose();
			}
		}

		/// <summary>
		/// One read-only connection with its lazily prepared statements. Only the caller that took
		/// it from the queue uses it, so its plain Dictionary needs no lock.
		/// </summary>
		private class DatabaseReadStatements: IDisposable {
			public static readonly string SearchNameStatement = "SELECT ROWID FROM {0} WHERE name LIKE ?;";
			public static readonly string MatchNameStatement = "SELECT ROWID FROM {0} WHERE name = ? LIMIT 1;";
			public static readonly string MatchNamesStatement = "SELECT ROWID FROM {0} WHERE name = ?;";
			public static readonly string MatchIdStatement = "SELECT name FROM {0} WHERE ROWID = ? LIMIT 1;";
			public static readonly string CountRows = "SELECT Count(ROWID) FROM {0}";
			public static readonly string RowExists = "SELECT EXISTS(SELECT 1 FROM {0} WHERE ROWID = ? LIMIT 1);";

			public sqlite3 ReadConnection;
			public sqlite3_stmt ReadFileStatement;

			private Dictionary<string, Dictionary<string, sqlite3_stmt>> statements;


			private bool disposed = false;

			/// <summary>
			/// The connection is read-only and cannot create the file. Preparing ReadFileStatement
			/// here also requires a files table, which DatabaseFactory's SetupDatabase creates.
			/// </summary>
			public DatabaseReadStatements(string filename) {
				Console.WriteLine("Opening DB {0}", filename);
				const int READONLY_FLAGS = raw.SQLITE_OPEN_READONLY | raw.SQLITE_OPEN_FULLMUTEX;
				CheckResult(raw.sqlite3_open_v2(filename, out ReadConnection, READONLY_FLAGS, null));
				CheckResult(raw.sqlite3_prepare_v2(ReadConnection, "SELECT ROWID FROM files WHERE name = ? LIMIT 1;", out ReadFileStatement));
				statements = new Dictionary<string, Dictionary<string, sqlite3_stmt>>();

				disposed = false;
			}

			/// <summary>
			/// A two-level cache keyed by table, then by SQL template; each pair is prepared once
			/// on first use. For example, the first CountAllItems call on "cities" prepares "SELECT
			/// Count(ROWID) FROM cities", and later calls reuse it. A failed prepare caches
			/// nothing.
			/// </summary>
			public sqlite3_stmt StatementForTable(string tableName, string statement) {
				if(!statements.ContainsKey(tableName)) {
					statements.Add(tableName, new Dictionary<string, sqlite3_stmt>());
				}
				var tableStatements = statements[tableName];

				if(tableStatements.ContainsKey(statement)) {
					return tableStatements[statement];
				}

				sqlite3_stmt newStatement;
				CheckResult(raw.sqlite3_prepare_v2(ReadConnection, String.Format(statement, tableName), out newStatement));
				tableStatements.Add(statement, newStatement);
				return newStatement;
			}

			/// <summary>
			/// The flag is set first, so a second call returns at once. Every cached statement is
			/// released before its connection.
			/// </summary>
			public void Dispose() {
				if(disposed) {
					return;
				}
				disposed = true;

				ReadFileStatement.Dispose();
				foreach(var kv in statements) {
					foreach(var stmt in kv.Value.Values)
						stmt.Dispose();
				}
				ReadConnection.Dispose();
			}
		}
	}
}
