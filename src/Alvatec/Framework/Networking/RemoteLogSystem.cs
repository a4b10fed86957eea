/*
 * A background loop started by the constructor listens for TCP clients on the given endpoint. Each
 * client whose first four bytes read as 4278 is handed to a LogConnection on its own task. If
 * accepting fails, the listener is stopped and discarded; if starting fails, the loop waits a
 * second. In both cases the loop builds a new listener and keeps trying.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Alvatec.Framework.Networking
{
	public class RemoteLogSystem
	{
		IPEndPoint iPEndPoint;
		ClientLog lastLog;

		/// <summary>
		/// Setting null drops the last log; the next read starts a new one.
		/// </summary>
		public ClientLog LastLog {
			get { return lastLog ?? (lastLog = new ClientLog ()); }
			set { lastLog = value; }
		}

		public RemoteLogSystem (IPEndPoint endpoint)
		{
			iPEndPoint = endpoint;

			TcpListener listener = null;

			Task.Run (() => {
				while (true) {
					try {
						if (listener == null) {
							// Start listening
							listener = new TcpListener (iPEndPoint);
							listener.Start ();
						}

						// Accept incoming client
						try {
							var client = listener.AcceptTcpClient ();
							if (client.Connected) {
								var networkStream = client.GetStream ();
								var magic_int = ReadInt (networkStream);
								if (magic_int == 4278) {
									// Handle Incoming Log Connection
									Task.Run (() => new LogConnection (networkStream));
								}
							}
						} catch (Exception e) {
							// Handle exception accepting client
							listener.Stop ();
							listener = null;
						}
					} catch {
						// Stop listening
						listener = null;

						Thread.Sleep (1000);
					}
				}
			});
		}

		public void SendClientLog (Exception e)
		{
			// Reading LastLog creates a ClientLog when none is held, so its diagnosticsID is put
			// in front of the logged exception.
			Log.Debug (Log.eLogLevel.Error, "{0}{1}", LastLog.diagnosticsID, e);
		}

		private int ReadInt(NetworkStream networkStream)
		{
			byte[] bytei = new byte[4];
			int offset = 0;
			// Loops because Read may return fewer bytes than requested. It returns 0 if the stream
			// ends early, and 0 never passes the 4278 check. BitConverter decodes the bytes in the
			// machine's byte order.
			while (offset < 4) {
				int read = networkStream.Read (bytei, offset, 4 - offset);
				if (read == 0)
					return 0;
				offset += read;
			}
			return BitConverter.ToInt32 (bytei, 0);
		}
	}
}
