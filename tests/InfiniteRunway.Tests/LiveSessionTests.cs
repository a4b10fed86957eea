using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using RenleLix.Cloud.Multiplayer.Shared;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class LiveSessionTests
    {
        public LiveSessionTests(GameStart start)
        {
        }

        static void Until(Func<bool> done, Action step)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(16);
                step();
            }
        }

        // A flight in a live session reports the aircraft; another player of the session, already in
        // it, sees the aircraft where it flies, through the stand-in live server.
        [Fact]
        public void AFlightInALiveSessionShowsTheAircraftToTheOtherPlayers()
        {
            var live = new InfiniteRunway.Server.LiveServer(0);
            live.Start();
            string liveServer = ApplicationSettings.Instance.LiveServer;
            ApplicationSettings.Instance.LiveServer = "udp://127.0.0.1:" + live.Port;
            var other = new ATCManager();
            other.World.Entity = new AirplaneEntity { ID = Guid.NewGuid(), Name = "DAL42", Type = ATCEntityType.Aircraft };
            other.World.Connect("127.0.0.1", live.Port, ConnectionProtocol.UDP, 5, true);
            Until(() => other.World.ProtocolVersion != null, () => { });

            var player = new ATCManager();
            var core = InfiniteRunwayCore.Instance;
            core.RunSituation.AircraftModel = GamePageTests.PlainAircraft();
            core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
            Session.Start();
            core.StartGame();
            var id = player.World.Entity.ID;
            Until(() => other.GetAircraftByEntityID(id)?.IsDataComplete == true, () => { core.BeginTick(); other.Update(0.016f); });

            var aircraft = other.GetAircraftByEntityID(id);
            Assert.Equal(47.5, aircraft.Location.Latitude, 3);
            Assert.Equal(8.5, aircraft.Location.Longitude, 3);
            // The player's entity keeps the last report sent, which the ATC messages read.
            Assert.Equal(47.5, player.World.Entity.LastPosition.Latitude, 3);
            Assert.Null(core.Exception);

            core.EndGame(null);
            var trk = Path.Combine(LiveReplaySystem.ReplayStorageDirectory, LiveReplaySystem.Manifest.FlightID + ".trk");
            LiveReplaySystem.StopRecording(47.5, 8.5);
            player.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            other.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            live.Stop();
            ApplicationSettings.Instance.LiveServer = liveServer;
            Thread.Sleep(600);
            File.Delete(trk);
            File.Delete(trk.Replace("trk", "json"));
        }
    }
}
