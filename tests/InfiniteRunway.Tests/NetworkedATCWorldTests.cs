/*
 * Plays the server side of a session by hand with a bare network server. The world under test
 * connects, and its first data message must be an entity info list holding its own entity. A
 * welcome packet sent back as one LZ4 block must then raise WelcomePacketReceived, set the
 * protocol version and bring the world online. Packets are serialised with protobuf as PacketBase,
 * so each packet's concrete type travels with it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alvatec.InfiniteRunway.ATC;
using K4os.Compression.LZ4;
using Lidgren.Network;
using RenleLix.Cloud.Multiplayer.Shared;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("ATC")]
    public class NetworkedATCWorldTests
    {
        /// <summary>
        /// Waits up to 30 s for a message of the given type, discarding other types, and returns
        /// null on timeout.
        /// </summary>
        internal static NetIncomingMessage Next(NetPeer peer, NetIncomingMessageType type)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 30000)
            {
                var msg = peer.ReadMessage();
                if (msg == null)
                    Thread.Sleep(5);
                else if (msg.MessageType == type)
                    return msg;
            }
            return null;
        }

        [Fact]
        public void SessionSendsEntityFirstAndTakesLZ4WelcomeBack()
        {
            // The library refuses connections whose app identifier differs from the server's, so
            // this string must match the one the world connects with.
            var server = new NetServer(new NetPeerConfiguration("RenleLix"));
            server.Start();
            var world = new NetworkedATCWorld();
            world.Entity = new AirplaneEntity { ID = Guid.NewGuid(), Name = "N123AB", Type = ATCEntityType.Aircraft };
            WelcomePacket welcome = null;
            // The handler sets this event, so the test can wait for the welcome with a 30 s limit.
            var welcomed = new ManualResetEventSlim();
            world.WelcomePacketReceived += (sender, e) => { welcome = e.Packet; welcomed.Set(); };

            world.Connect("127.0.0.1", server.Port, ConnectionProtocol.UDP, 5, true);

            var first = Next(server, NetIncomingMessageType.Data);
            var entities = Assert.IsType<EntityInfoUpdateList>(Serializer.Deserialize<PacketBase>(new MemoryStream(first.Data)));
            Assert.Equal("N123AB", Assert.Single(entities.Entities).Name);

            var packet = new MemoryStream();
            Serializer.Serialize<PacketBase>(packet, new WelcomePacket { ProtocolVersion = "2.1", ConnectedUserCount = 7 });
            // The server compresses each packet as one LZ4 block.
            var block = new byte[LZ4Codec.MaximumOutputSize((int)packet.Length)];
            var length = LZ4Codec.Encode(packet.ToArray(), 0, (int)packet.Length, block, 0, block.Length);
            var msg = server.CreateMessage();
            msg.Write(block.AsSpan(0, length).ToArray());
            server.SendMessage(msg, first.SenderConnection, NetDeliveryMethod.ReliableOrdered, 0);

            Assert.True(welcomed.Wait(30000));
            Assert.Equal(7, welcome.ConnectedUserCount);
            // The "2.1" string in the packet comes back parsed as a Version.
            Assert.Equal(new Version(2, 1), world.ProtocolVersion);
            Assert.Equal(ConnectionState.Online, world.ConnectionState);
            world.Disconnect(ConnectionClosedReason.UserDisconnected);
            server.Shutdown("done");
        }
    }
}
