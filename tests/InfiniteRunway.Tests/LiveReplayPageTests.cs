using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using RenleLix.Cloud.Multiplayer.Shared;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class LiveReplayPageTests
    {
        readonly GameStart start;

        public LiveReplayPageTests(GameStart start)
        {
            this.start = start;
        }

        // The replay page shown on a recording of another aircraft flying: the world plays the recording, the
        // page's clock follows the recording's time and the aircraft stands where it was reported.
        [Fact]
        public void TheReplayPagePlaysARecording()
        {
            var user = Guid.NewGuid();
            var other = Guid.NewGuid();
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, "flight.trk");
            var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            LiveReplaySystem.StartRecording(user, Guid.NewGuid(), "pilot", 0, 0, LiveReplaySystem.RecordingType.Solo, Guid.NewGuid(), Guid.NewGuid(), stream);
            LiveReplaySystem.PushMessage(new EntityInfoUpdateList { Entities = new WorldEntity[] { new AirplaneEntity { ID = other, Name = "DAL42", Type = ATCEntityType.Aircraft } } });
            // On the equator at the prime meridian, 1000 m up, reported every 0.4 s: the replay stops where the
            // recorded data ends.
            for (int i = 0; i < 4; i++)
            {
                LiveReplaySystem.PushMessage(new PositionReportList { Reports = new[] { new PositionReport { EmitterID = other, XPosition = 6378137 + 1000, YVelocity = 100 } } });
                Thread.Sleep(400);
            }
            LiveReplaySystem.StopRecording(0, 0);
            var watch = Stopwatch.StartNew();
            while (stream.CanWrite && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);

            start.AsUIThread(() =>
            {
                // The flight's touch area the page listens to, as the game's HUD makes it.
                if (JoystickPanningArea.Instance == null)
                    new JoystickPanningArea();
                var atc = InfiniteRunwayCore.Instance.ATCManager;
                var entity = atc.World.Entity;
                atc.World.Entity = new AirplaneEntity { ID = user, Type = ATCEntityType.Aircraft };
                var host = WindowContainer.Instance.CurrentPage;
                var page = new LiveReplayPage { Bounds = host.Bounds };
                host.UIManager.AddChild(page);
                atc.World.Connect("", 0, ConnectionProtocol.UDP, 60, false, 1408, path);
                var text = (TextBlock)page.FindControl("currentTimeTextBlock");
                watch.Restart();
                while ((atc.GetAircraftByEntityID(other)?.CurrentPosition == null || LiveReplaySystem.CurrentTime < LiveReplaySystem.StartTime.AddSeconds(1) || !LiveReplaySystem.Paused) && watch.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(16);
                    start.Game.RunOneFrame();
                }
                start.Game.RunOneFrame();
                DateTime played = LiveReplaySystem.CurrentTime;
                string shown = text.Text;

                atc.World.Disconnect(ConnectionClosedReason.UserDisconnected);
                atc.World.Entity = entity;
                host.UIManager.RemoveChild(page);
                page.Dispose();

                Assert.True(LiveReplaySystem.IsReady);
                Assert.True(played >= LiveReplaySystem.StartTime.AddSeconds(1));
                Assert.Equal(played.ToLongTimeString(), shown);
                var aircraft = atc.GetAircraftByEntityID(other);
                Assert.Equal("DAL42", aircraft.Callsign);
                Assert.Equal(1000, aircraft.CurrentPosition.Altitude, 3);
                Assert.Null(InfiniteRunwayCore.Instance.Exception);
            });
        }
    }
}
