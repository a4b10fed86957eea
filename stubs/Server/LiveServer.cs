// Stand-in for the game's live multiplayer server: greets each session that announces its entity, relays it, and passes on ATC messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using K4os.Compression.LZ4;
using Alvatec.InfiniteRunway.ATC;
using Lidgren.Network;
using RenleLix.Cloud.Multiplayer.Shared;

namespace InfiniteRunway.Server
{
    /// <summary>
    /// A live session (NetworkedATCWorld) first sends its entity in an EntityInfoUpdateList; the
    /// answer is a WelcomePacket with the number of sessions greeted so far. The entities and position
    /// reports a session sends reach the other sessions, and a session that joins is told the entities
    /// already there. An ATC message goes to the sessions whose entities it names (its receiver, or
    /// the entity of its frequency). Packets to the client are LZ4 blocks, as the game connects with
    /// compression on.
    /// </summary>
    public class LiveServer
    {
        public const string ProtocolVersion = "1.0";

        readonly NetServer server;
        readonly HashSet<NetConnection> sessions = new HashSet<NetConnection>();
        readonly Dictionary<NetConnection, EntityInfoUpdateList> entities = new Dictionary<NetConnection, EntityInfoUpdateList>();
        bool running;

        public int Port => server.Port;

        public LiveServer(int port)
        {
            server = new NetServer(new NetPeerConfiguration("RenleLix") { Port = port });
        }

        public void Start()
        {
            server.Start();
            running = true;
            Task.Run(() =>
            {
                while (running)
                {
                    var msg = server.ReadMessage();
                    if (msg == null)
                        Thread.Sleep(5);
                    else if (msg.MessageType == NetIncomingMessageType.Data)
                        Answer(msg);
                }
            });
        }

        public void Stop()
        {
            running = false;
            server.Shutdown("stand-in stopped");
        }

        void Answer(NetIncomingMessage msg)
        {
            var packet = Serializer.Deserialize<PacketBase>(new MemoryStream(msg.Data));
            if (packet is EntityInfoUpdateList && sessions.Add(msg.SenderConnection))
            {
                var welcome = new MemoryStream();
                Serializer.Serialize<PacketBase>(welcome, new WelcomePacket { ProtocolVersion = ProtocolVersion, ConnectedUserCount = sessions.Count });
                Send(welcome.ToArray(), msg.SenderConnection, NetDeliveryMethod.ReliableOrdered);
                AnnounceOthers(msg.SenderConnection);
            }
            if (packet is EntityInfoUpdateList list && sessions.Contains(msg.SenderConnection))
                entities[msg.SenderConnection] = list;
            if (packet is MessageBase message && sessions.Contains(msg.SenderConnection))
                PassOn(message, msg);
            if (!(packet is EntityInfoUpdateList || packet is PositionReport) || !sessions.Contains(msg.SenderConnection))
                return;
            foreach (var other in sessions)
            {
                if (other != msg.SenderConnection)
                    Send(msg.Data, other, packet is PositionReport ? NetDeliveryMethod.UnreliableSequenced : NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// The entities the other sessions announced, for a session that has just joined.
        /// </summary>
        void AnnounceOthers(NetConnection joined)
        {
            foreach (var other in entities)
            {
                if (other.Key == joined)
                    continue;
                var stream = new MemoryStream();
                Serializer.Serialize<PacketBase>(stream, other.Value);
                Send(stream.ToArray(), joined, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// An ATC message reaches the other sessions whose announced entity it names.
        /// </summary>
        void PassOn(MessageBase message, NetIncomingMessage msg)
        {
            foreach (var other in entities)
            {
                if (other.Key != msg.SenderConnection && Array.Exists(other.Value.Entities ?? new WorldEntity[0], e => e != null &&
                    (e.ID == message.Receiver?.ID || e.ID == message.FrequencyEntity?.ID)))
                    Send(msg.Data, other.Key, NetDeliveryMethod.ReliableOrdered);
            }
        }

        void Send(byte[] packet, NetConnection connection, NetDeliveryMethod method)
        {
            var block = new byte[LZ4Codec.MaximumOutputSize(packet.Length)];
            int length = LZ4Codec.Encode(packet, 0, packet.Length, block, 0, block.Length);
            var reply = server.CreateMessage();
            reply.Write(block.AsSpan(0, length).ToArray());
            server.SendMessage(reply, connection, method, 0);
        }
    }
}
