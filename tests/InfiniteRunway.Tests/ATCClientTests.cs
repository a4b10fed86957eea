/*
 * Drives the ATC manager's networked world against a Lidgren NetServer in the same process. The
 * helpers start the server, connect the world with a player aircraft and answer with a welcome,
 * then push LZ4-compressed packets, while UpdateUntil pumps manager.Update until a condition
 * holds. The tests check that position reports move listed aircraft, that starting the live
 * session reaches a live server and records it, that a strip derives its flight state, and that a
 * taxi clearance reaches the player's strip. Packets go on the ReliableOrdered channel, so each
 * test may rely on the order it sends them in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using K4os.Compression.LZ4;
using Lidgren.Network;
using RenleLix.Cloud.Multiplayer.Shared;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("ATC")]
    public class ATCClientTests
    {
        /// <summary>
        /// Serializes the packet as a PacketBase and LZ4-compresses the bytes into a buffer of
        /// LZ4Codec.MaximumOutputSize, the worst case for that length, then sends only the first
        /// length bytes that Encode reports. ReliableOrdered on channel 0 delivers packets in send
        /// order, which the tests need: for example, the entity list must come before the position
        /// reports that refer to it.
        /// </summary>
        static void Send(NetServer server, NetConnection connection, PacketBase packet)
        {
            var stream = new MemoryStream();
            Serializer.Serialize<PacketBase>(stream, packet);
            var block = new byte[LZ4Codec.MaximumOutputSize((int)stream.Length)];
            var length = LZ4Codec.Encode(stream.ToArray(), 0, (int)stream.Length, block, 0, block.Length);
            var msg = server.CreateMessage();
            msg.Write(block.AsSpan(0, length).ToArray());
            server.SendMessage(msg, connection, NetDeliveryMethod.ReliableOrdered, 0);
        }

        /// <summary>
        /// The condition is checked before each step, so Update is not called once it already
        /// holds; otherwise the loop sleeps 5 ms and advances the manager by the same 0.005 s.
        /// After 30 s it returns without failing, and the assertions that follow report the
        /// timeout.
        /// </summary>
        static void UpdateUntil(ATCManager manager, Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(5);
                manager.Update(0.005f);
            }
        }

        // The session's first packet from the player's world; the server welcomes it.
        static NetIncomingMessage Connect(NetServer server, ATCManager manager)
        {
            // The server is started first so that its port is bound and server.Port can be read.
            // The world's Entity is set before connecting, and later tests read it back as the
            // player's aircraft.
            server.Start();
            manager.World.Entity = new AirplaneEntity { ID = Guid.NewGuid(), Name = "N123AB", Type = ATCEntityType.Aircraft };
            manager.World.Connect("127.0.0.1", server.Port, ConnectionProtocol.UDP, 5, true);
            var first = NetworkedATCWorldTests.Next(server, NetIncomingMessageType.Data);
            // The reply goes to first.SenderConnection, the server's side of the link to this
            // world.
            Send(server, first.SenderConnection, new WelcomePacket { ProtocolVersion = "1.0", ConnectedUserCount = 2 });
            return first;
        }

        [Fact]
        public void PositionReportsOfTheLiveSessionMoveTheAircraftTheMapLists()
        {
            var server = new NetServer(new NetPeerConfiguration("RenleLix"));
            var manager = new ATCManager();
            var first = Connect(server, manager);

            var other = Guid.NewGuid();
            Send(server, first.SenderConnection, new EntityInfoUpdateList { Entities = new WorldEntity[] { new AirplaneEntity { ID = other, Name = "DAL42", Type = ATCEntityType.Aircraft } } });
            // On the equator at the prime meridian, 1000 m up, flying east at 100 m/s.
            Send(server, first.SenderConnection, new PositionReportList { Reports = new[] { new PositionReport { EmitterID = other, XPosition = 6378137 + 1000, YVelocity = 100 } } });
            // The wait ends at one listed aircraft even though the world also holds the player's
            // entity, so the player is not counted in Airplanes.
            UpdateUntil(manager, () => manager.Airplanes.Count == 1 && manager.Airplanes[0].IsDataComplete);

            var aircraft = manager.Airplanes[manager.CameraSortedAirplaneIndices[0]];
            Assert.Equal("DAL42", aircraft.Callsign);
            // XPosition 6378137 + 1000 is the WGS 84 equatorial radius plus 1000 m along the X
            // axis, which the assertions place at latitude 0, longitude 0, 1000 m up; YVelocity
            // there points east, giving a ground speed of 100 and a yaw of π/2.
            Assert.Equal(0, aircraft.Location.Latitude, 6);
            Assert.Equal(0, aircraft.Location.Longitude, 6);
            Assert.Equal(1000, aircraft.CurrentPosition.Altitude, 3);
            Assert.Equal(100, aircraft.GroundSpeed, 3);
            Assert.Equal(0, aircraft.VSpeed, 3);
            Assert.Equal(Math.PI / 2, aircraft.CurrentPosition.Yaw, 4);

            // A quarter turn east, 2000 m up and climbing at 5 m/s (about 984 ft/min).
            Send(server, first.SenderConnection, new PositionReportList { Reports = new[] { new PositionReport { EmitterID = other, YPosition = 6378137 + 2000, YVelocity = 5 } } });
            // Longitude is the cue that the second report has been applied, because the first
            // report left the aircraft at longitude 0.
            UpdateUntil(manager, () => aircraft.Location.Longitude > 1);

            // A report with the same EmitterID updates the aircraft already listed instead of
            // adding a new one.
            Assert.Single(manager.Airplanes);
            Assert.Equal(90, aircraft.Location.Longitude, 6);
            Assert.Equal(2000, aircraft.CurrentPosition.Altitude, 3);
            // At longitude 90 the Y axis points straight up, so YVelocity 5 is a climb of 5 m/s: 5
            // × 3.28084 × 60 = 984.25 ft/min.
            Assert.InRange(aircraft.CalculatedVSpeed, 984.2f, 984.3f);

            manager.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            server.Shutdown("done");
        }

        [Fact]
        public void StartingTheLiveSessionConnectsToTheLiveServerAndRecordsIt()
        {
            // A live server started on port 0 gets a free port; the port is kept and that server
            // stopped, so the session first connects to a port nobody answers on.
            var live = new InfiniteRunway.Server.LiveServer(0);
            live.Start();
            int port = live.Port;
            live.Stop();
            ApplicationSettings.Instance = new ApplicationSettings { LiveServer = "udp://127.0.0.1:" + port, Situation = new Situation { StartLocation = new SituationStartLocation { Location = new Coordinate(-122.4, 37.6) } } };
            var manager = new ATCManager();
            var welcomed = new ManualResetEventSlim();
            manager.World.WelcomePacketReceived += (sender, e) => welcomed.Set();

            Session.Start();

            // Nothing is recorded while the live server does not answer; the session is, once it does.
            Assert.Null(LiveReplaySystem.Manifest);
            // A new live server on the same port gives the session's connect attempt an answer;
            // the welcome is awaited for up to 30 s.
            live = new InfiniteRunway.Server.LiveServer(port);
            live.Start();
            Assert.True(welcomed.Wait(30000));
            Assert.Equal(ConnectionState.Online, manager.World.ConnectionState);
            // The world's entity is placed at the situation's start location, 37.6 N, set in
            // ApplicationSettings above.
            Assert.Equal(37.6, manager.World.Entity.Location.Latitude, 6);
            var trk = Path.Combine(LiveReplaySystem.ReplayStorageDirectory, LiveReplaySystem.Manifest.FlightID + ".trk");
            var watch = Stopwatch.StartNew();
            // The welcome received goes into the recording: record header (16 bytes) and packet.
            while (new FileInfo(trk).Length <= 16 && watch.ElapsedMilliseconds < 30000)
                Thread.Sleep(20);
            Assert.True(new FileInfo(trk).Length > 16);
            Assert.Equal(37.6, LiveReplaySystem.Manifest.StartLatitude, 6);

            // Cleanup stops the recording, disconnects, leaves live mode and stops the server
            // before the recording's .trk file and its matching .json file are deleted.
            LiveReplaySystem.StopRecording(37.6, -122.4);
            manager.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            CloudService.LiveMode = false;
            live.Stop();
            Thread.Sleep(600);
            File.Delete(trk);
            File.Delete(trk.Replace("trk", "json"));
        }

        // An approach controller's strip of an aircraft bound for the controller's airport: 2000 m
        // up (6562 ft), 200 kt indicated (reported in hundredths of m/s) and sinking 3 m/s (591 ft/min) is descending inbound.
        [Fact]
        public void TheStripOfAnAircraftDescendingToTheControllersAirportShowsItInbound()
        {
            // The aircraft's destination, LSZH, is the approach controller's own airport.
            var aircraft = new NetworkedAircraft { ID = Guid.NewGuid(), Entity = new AirplaneEntity { Name = "SWR12" }, FlightPlan = new FlightPlanInfo { DestinationAirportCode = "LSZH" } };
            // XPosition on the X axis puts the aircraft over latitude 0, longitude 0, so XVelocity
            // -3 points straight down; 10289 hundredths of m/s is 102.89 m/s, and 102.89 /
            // 0.514444 = 200 kt.
            aircraft.UpdatePosition(new PositionReport { XPosition = 6378137 + 2000, XVelocity = -3, IndicatedAirspeed = 10289 });
            var atcStrip = new ATCFlightStrip();
            var strip = new FlightProgressStrip { Aircraft = aircraft, Entity = new ATCEntity { Name = "LSZH APP", Type = ATCEntityType.Approach, AirportDefinition = new ATCAirportDefinition { ICAO = "LSZH" } }, ATCFlightStrip = atcStrip };

            // Update fills in both atcStrip.FlightState and the strip's CallSign, which comes from
            // the entity's name.
            strip.Update();

            Assert.Equal(NetworkedAircraftFlightState.InDescentInbound, atcStrip.FlightState);
            Assert.Equal("SWR12", strip.CallSign);
        }

        // The session keeps the player's strip; a taxi clearance from ground puts its route on it,
        // where the map draws it.
        [Fact]
        public void ATaxiClearanceOfTheSessionPutsItsRouteOnThePlayersStrip()
        {
            var server = new NetServer(new NetPeerConfiguration("RenleLix"));
            var manager = new ATCManager();
            var first = Connect(server, manager);
            var player = (AirplaneEntity)manager.World.Entity;
            // The strip carries the player's ID, and the wait below expects it to show up as
            // manager.AircraftFlightStrip.
            Send(server, first.SenderConnection, new FlightStripsUpdate { FlightStrips = new[] { new ATCFlightStrip { EntityID = player.ID } } });
            Send(server, first.SenderConnection, new GroundTaxiResponse
            {
                Emitter = new GroundEntity { ID = Guid.NewGuid(), Name = "LSZH GND", Type = ATCEntityType.Ground },
                Receiver = player,
                State = new System.Collections.Generic.Dictionary<int, string> { { EntityState.CurrentRunway, "28" } },
                SelectedOptions = new System.Collections.Generic.List<MessageOption> { new MessageOption { Label = "28" } },
                PathItems = new[] { new TaxiwayPathItem { Name = "B" }, new TaxiwayPathItem { Name = "28", Type = TaxiwayPathItemType.DestinationRunway } }
            });
            // The two packets may be handled in the same update or in separate ones, so the wait
            // holds until the strip exists and also carries the taxi path.
            UpdateUntil(manager, () => manager.AircraftFlightStrip != null && manager.AircraftFlightStrip.CurrentTaxiPathItems != null);

            // The route keeps the order of PathItems, taxiway B then runway 28, and the
            // CurrentRunway state from the response reaches the strip.
            Assert.Equal(new[] { "B", "28" }, Array.ConvertAll(manager.AircraftFlightStrip.CurrentTaxiPathItems, x => x.Name));
            Assert.Equal("28", manager.AircraftFlightStrip.State[EntityState.CurrentRunway]);

            manager.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            server.Shutdown("done");
        }
    }
}
