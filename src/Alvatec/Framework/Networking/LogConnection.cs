/*
 * Streams log entries to one connected client. The constructor subscribes to Log.LogEntryAdded and
 * then blocks in a loop on its calling thread, while the handler appends each entry to a shared
 * buffer from a pool task. Both sides take the same write lock, and once a second the loop writes
 * out whatever has been buffered.
 */
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Diagnostics;

namespace Alvatec.Framework.Networking
{
	public class LogConnection
	{
		readonly ReaderWriterLockSlim bufferLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		readonly StringBuilder sendBuffer = new StringBuilder();

		public LogConnection (NetworkStream networkStream)
		{
			Log.LogEntryAdded += Log_LogEntryAdded;

			var s = Stopwatch.StartNew ();

			try {
				while (true) {
					bufferLock.EnterWriteLock ();
					if (sendBuffer.Length > 0) {
						// Encoding.ASCII replaces characters outside ASCII with '?'.
						var bytes = Encoding.ASCII.GetBytes (sendBuffer.ToString ());
						networkStream.Write (bytes, 0, bytes.Length);
						sendBuffer.Clear ();
						s.Restart ();
					}
					bufferLock.ExitWriteLock ();

					// A heartbeat is added after 10 s with nothing sent. It goes through the
					// handler, so it is buffered on a task and written on a later pass.
					if (s.ElapsedMilliseconds > 10000) {
						// send a heartbeat
						Log_LogEntryAdded (this, new LogEntryEventArgs () {
							Entry = "Heartbeat"
						});
						s.Restart ();
					}

					Thread.Sleep (1000);
				}
			}  catch (Exception) {
				return;
			} finally {
				// Finally close
				try {
					if (bufferLock.IsWriteLockHeld) {
						bufferLock.ExitWriteLock ();
					}
					networkStream.Close ();
				} catch {
				}

				Log.LogEntryAdded -= Log_LogEntryAdded;
			}
		}

		private void Log_LogEntryAdded (object sender, LogEntryEventArgs e)
		{
			// Returns at once to the logging caller; because each entry gets its own task, entries
			// can reach the buffer out of order.
			Task.Run (() => {
				try {
					bufferLock.EnterWriteLock ();
					// A newline is added only when missing, so both "a" and "a\n" are buffered as
					// "a\n".
					if (e.Entry.EndsWith("\n")) {
						sendBuffer.AppendFormat ("{0}", e.Entry);
					} else {
						sendBuffer.AppendFormat ("{0}\n", e.Entry);
					}
					bufferLock.ExitWriteLock ();
				} catch (Exception) {
					// Nothing I can do to cleanup, but we don't want to crash
				} finally {
					if (bufferLock.IsWriteLockHeld) {
						bufferLock.ExitWriteLock ();
					}
				}
			});
		}
	}
}
