// Stand-in for the game's live multiplayer server: greets each session that announces its entity, relays it, and passes on ATC messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using K4os.Compression.LZ4;
using Alvatec.InfiniteRunway;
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
    /// compression on. Each session's flight goes to the logbook when the session ends.
    /// </summary>
    public class LiveServer
    {
        public const string ProtocolVersion = "1.0";

        readonly NetServer server;
        readonly HashSet<NetConnection> sessions = new HashSet<NetConnection>();
        readonly Dictionary<NetConnection, EntityInfoUpdateList> entities = new Dictionary<NetConnection, EntityInfoUpdateList>();
        bool running;

        public int Port => server.Port;

        /// <summary>
        /// The one session this live server holds (named by its port, so that it outlives a restart), and the sessions connected to it now.
        /// </summary>
        public Guid SessionId => new Guid(Port, 0, 0, new byte[8]);

        public int UserCount => sessions.Count;

        /// <summary>
        /// The cloud server whose logbook keeps the sessions' flights.
        /// </summary>
        public CloudServer Logbook { get; set; }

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
                    else if (msg.MessageType == NetIncomingMessageType.StatusChanged && (NetConnectionStatus)msg.ReadByte() == NetConnectionStatus.Disconnected)
                        EndFlight(msg.SenderConnection);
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
            FollowFlight(msg.SenderConnection, packet);
            foreach (var other in sessions)
            {
                if (other != msg.SenderConnection)
                    Send(msg.Data, other, packet is PositionReport ? NetDeliveryMethod.UnreliableSequenced : NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// A session's flight as its packets tell it: the user, call sign, aircraft and start place of the
        /// aircraft it announces, from then on, and the place of its last report.
        /// </summary>
        class Flight
        {
            public CloudServer.LogbookFlight Entry;
            public PositionReport LastReport;
        }

        readonly Dictionary<NetConnection, Flight> flights = new Dictionary<NetConnection, Flight>();

        void FollowFlight(NetConnection session, PacketBase packet)
        {
            if (packet is EntityInfoUpdateList list && list.Entities[0] is AirplaneEntity aircraft && !flights.ContainsKey(session))
                flights[session] = new Flight { Entry = new CloudServer.LogbookFlight { userId = aircraft.ID, callsign = aircraft.Name, aircraftId = aircraft.AircraftID, created = DateTime.UtcNow, originAirport = Place(aircraft.Location) } };
            else if (packet is PositionReport report && flights.TryGetValue(session, out var flight))
                flight.LastReport = report;
        }

        /// <summary>
        /// The session has ended, and its flight with it: the other sessions are told its entities left; the
        /// flight goes to the logbook with its end time and where its last report put it (the reports give
        /// earth-centred metres).
        /// </summary>
        void EndFlight(NetConnection session)
        {
            sessions.Remove(session);
            if (entities.Remove(session, out var left))
            {
                var stream = new MemoryStream();
                Serializer.Serialize<PacketBase>(stream, new DisconnectedEntitiesList { IDs = Array.ConvertAll(left.Entities ?? new WorldEntity[0], e => e.ID) });
                foreach (var other in sessions)
                    Send(stream.ToArray(), other, NetDeliveryMethod.ReliableOrdered);
            }
            if (!flights.Remove(session, out var flight))
                return;
            flight.Entry.updated = DateTime.UtcNow;
            flight.Entry.totalTime = (flight.Entry.updated - flight.Entry.created).TotalHours;
            if (flight.LastReport != null)
            {
                var world = new Alvatec.Framework.Vector3D(flight.LastReport.XPosition, flight.LastReport.YPosition, flight.LastReport.ZPosition);
                Alvatec.Framework.Geodesy.WorldToLatLon(Alvatec.Framework.Ellipsoid.Default, ref world, out double latitude, out double longitude, out double altitude);
                flight.Entry.destinationAirport = Place(new Coordinate(Alvatec.Framework.MathHelperD.ToDegrees(longitude), Alvatec.Framework.MathHelperD.ToDegrees(latitude)));
            }
            Logbook?.Record(flight.Entry);
        }

        // How near an airport a place is to count as at it, in metres
        const double AirportRadius = 5000;

        /// <summary>
        /// A place as the logbook names it: the airport of the aviation database the game ships (beside the server)
        /// within AirportRadius of it, else the place itself.
        /// </summary>
        static string Place(Coordinate place)
        {
            using (var file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Content", "aviation.db")))
            {
                var airports = new AviationDataManager.AirportDefinitionProvider(new Alvatec.Framework.DatabaseFilesystem(file));
                Func<AirportDefinition, double> distance = airport => Alvatec.Framework.Geodesy.Distance(Alvatec.Framework.Ellipsoid.Default,
                    airport.Location.LatitudeRad, airport.Location.LongitudeRad, place.LatitudeRad, place.LongitudeRad);
                var nearest = Enumerable.Range(0, (int)airports.AirportCount).Select(airports.GetAirportFromId).OrderBy(distance).FirstOrDefault();
                return nearest != null && distance(nearest) < AirportRadius ? nearest.ICAO : place.ToShortString();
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
