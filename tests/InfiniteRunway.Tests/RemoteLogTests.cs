/*
 * Starts the remote log server on a free loopback port, connects a TCP client, sends the magic as
 * a four-byte integer and checks that a logged exception arrives as one ASCII text line. The
 * connect is retried because the server may not be listening yet. The log is resent in a loop
 * because the server may not have registered the client when the first one goes out. One
 * ten-second deadline bounds both loops.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alvatec.Framework.Networking;
using Xunit;

namespace InfiniteRunway.Tests
{
    // A log viewer connects to the game, sends the magic 4278, and then reads the game's log lines.
    public class RemoteLogTests
    {
        [Fact]
        public void ClientThatSendsTheMagicReceivesTheGameLog()
        {
            // Binding to port 0 makes the OS pick a free port. The listener is stopped at once so
            // that RemoteLogSystem can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var remoteLog = new RemoteLogSystem(new IPEndPoint(IPAddress.Loopback, port));
            var deadline = DateTime.UtcNow.AddSeconds(10);

            using var client = new TcpClient();
            while (!client.Connected)
            {
                // Connect throws until the server listens. The exception filter lets the exception
                // escape once the deadline has passed, so the loop ends instead of spinning
                // forever.
                try { client.Connect(IPAddress.Loopback, port); }
                catch (SocketException) when (DateTime.UtcNow < deadline) { Thread.Sleep(100); }
            }
            var stream = client.GetStream();
            // BitConverter writes in machine byte order, so on little-endian hosts the low byte is
            // sent first.
            stream.Write(BitConverter.GetBytes(4278), 0, 4);

            var reader = new StreamReader(stream, Encoding.ASCII);
            var line = reader.ReadLineAsync();
            while (!line.IsCompleted && DateTime.UtcNow < deadline)
            {
                // Setting diagnosticsID before each send gives the line its "CSharpTest|" prefix,
                // which the EndsWith check expects.
                remoteLog.LastLog.diagnosticsID = "CSharpTest|";
                remoteLog.SendClientLog(new InvalidOperationException("gear stuck"));
                line.Wait(200);
            }

            Assert.True(line.IsCompleted);
            Assert.EndsWith(" : CSharpTest|System.InvalidOperationException: gear stuck", line.Result);
        }
    }
}
