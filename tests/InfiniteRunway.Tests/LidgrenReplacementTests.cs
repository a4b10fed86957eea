/*
 * Exercises the network peer API over loopback. It covers connecting a client to a server,
 * reliable ordered delivery when the first data datagram is lost, a connect toward a peer that
 * never answers, and the shutdown reason reaching the other side. Each test reads through Next,
 * which skips messages of other types, so the assertions depend only on the order of StatusChanged
 * and Data messages on each peer.
 */
using System.Diagnostics;
using System.Threading;
using Lidgren.Network;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class LidgrenReplacementTests
    {
        /// <summary>
        /// Polls the peer until a message of the given type arrives, sleeping 5 ms whenever the
        /// queue is empty; it reads and discards messages of other types. It returns null on
        /// timeout, so a caller that reads the result fails with a null reference instead of
        /// hanging.
        /// </summary>
        static NetIncomingMessage Next(NetPeer peer, NetIncomingMessageType type, int timeoutMs = 3000)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                var msg = peer.ReadMessage();
                if (msg == null)
                    Thread.Sleep(5);
                else if (msg.MessageType == type)
                    return msg;
            }
            return null;
        }

        /// <summary>
        /// Starts both peers and connects, then waits until each side reports Connected. The first
        /// byte of a StatusChanged message holds the new status.
        /// </summary>
        static (NetServer, NetClient, NetConnection) Connected()
        {
            var server = new NetServer(new NetPeerConfiguration("Test"));
            server.Start();
            var client = new NetClient(new NetPeerConfiguration("Test"));
            client.Start();
            var connection = client.Connect("127.0.0.1", server.Port);
            Assert.Equal(NetConnectionStatus.Connected, (NetConnectionStatus)Next(client, NetIncomingMessageType.StatusChanged).ReadByte());
            Assert.Equal(NetConnectionStatus.Connected, (NetConnectionStatus)Next(server, NetIncomingMessageType.StatusChanged).ReadByte());
            return (server, client, connection);
        }

        static void Send(NetPeer peer, NetConnection connection, byte value, NetDeliveryMethod method)
        {
            var msg = peer.CreateMessage();
            msg.Write(new byte[] { value });
            peer.SendMessage(msg, connection, method, 0);
        }

        [Fact]
        public void ReliableOrderedArrivesOnceAndInOrderWhenFirstDatagramIsLost()
        {
            var (server, client, connection) = Connected();
            // Dropping the first data datagram means message 1 can only arrive by resend. Message
            // 2 may get there first and must be held back until 1 is delivered.
            client.DropNextDataDatagrams = 1;
            Send(client, connection, 1, NetDeliveryMethod.ReliableOrdered);
            Send(client, connection, 2, NetDeliveryMethod.ReliableOrdered);

            Assert.Equal(1, Next(server, NetIncomingMessageType.Data).Data[0]);
            Assert.Equal(2, Next(server, NetIncomingMessageType.Data).Data[0]);
            // Resends happen every 0.1 s; half a second more brings no second copy.
            Assert.Null(Next(server, NetIncomingMessageType.Data, 500));
            client.Shutdown("done");
            server.Shutdown("done");
        }

        [Fact]
        public void ConnectWithNobodyListeningReportsDisconnectedAfterTimeout()
        {
            var silent = new NetClient(new NetPeerConfiguration("Test"));
            silent.Start();
            // The 0.3 s timeout keeps the test short. The target is a started client rather than a
            // server, so the connect gets no answer and ends by timeout.
            var client = new NetClient(new NetPeerConfiguration("Test") { ConnectionTimeout = 0.3f });
            client.Start();
            client.Connect("127.0.0.1", silent.Port);

            var status = Next(client, NetIncomingMessageType.StatusChanged);
            Assert.Equal(NetConnectionStatus.Disconnected, (NetConnectionStatus)status.ReadByte());
            client.Shutdown("done");
            silent.Shutdown("done");
        }

        [Fact]
        public void ShutdownReportsDisconnectedToTheOtherSide()
        {
            var (server, client, connection) = Connected();
            client.Shutdown("UserDisconnected");

            var status = Next(server, NetIncomingMessageType.StatusChanged);
            Assert.Equal(NetConnectionStatus.Disconnected, (NetConnectionStatus)status.ReadByte());
            // After the status byte, the message carries the reason string that was passed to
            // Shutdown.
            Assert.Equal("UserDisconnected", status.ReadString());
            server.Shutdown("done");
        }
    }
}
