/*
 * Runs the game against a live server started in-process on a free port. The application's live
 * server setting points at it during the test and is restored afterwards. One test flies a session
 * and checks that a second ATC manager sees the aircraft and then drops it. One checks the
 * reconnect countdown while the server is down. One drives the UI from the ATC menu to the
 * controller page and sends a message to a pilot. Every test disconnects and stops its server,
 * because the game core and settings are shared across the Game collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
        /// <summary>
        /// The shared game fixture, injected through the xUnit collection; it runs code on the UI
        /// thread and steps frames.
        /// </summary>
        readonly GameStart start;

        public LiveSessionTests(GameStart start)
        {
            this.start = start;
        }

        /// <summary>
        /// Checks done, then sleeps about one frame (16 ms) and runs step, for at most 30 s. On
        /// timeout it returns without failing, so the assertions after it report the problem.
        /// </summary>
        static void Until(Func<bool> done, Action step)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(16);
                step();
            }
        }

        // A flight in a live session reports the aircraft; another player of the session, already in
        // it, sees the aircraft where it flies, through the stand-in live server, until the flight leaves.
        [Fact]
        public void AFlightInALiveSessionShowsTheAircraftToTheOtherPlayers()
        {
            // Port 0 lets the server pick a free port, which is then read back from live.Port.
            var live = new InfiniteRunway.Server.LiveServer(0);
            live.Start();
            string liveServer = ApplicationSettings.Instance.LiveServer;
            ApplicationSettings.Instance.LiveServer = "udp://127.0.0.1:" + live.Port;
            var other = new ATCManager();
            other.World.Entity = new AirplaneEntity { ID = Guid.NewGuid(), Name = "DAL42", Type = ATCEntityType.Aircraft };
            other.World.Connect("127.0.0.1", live.Port, ConnectionProtocol.UDP, 5, true);
            // The other player must have its protocol version before the flight starts, so that it
            // is already in the session when the aircraft first reports.
            Until(() => other.World.ProtocolVersion != null, () => { });

            var player = new ATCManager();
            var core = InfiniteRunwayCore.Instance;
            core.RunSituation.AircraftModel = GamePageTests.PlainAircraft();
            core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
            Session.Start();
            core.StartGame();
            var id = player.World.Entity.ID;
            // Each step ticks the game once and updates the other manager, until that manager
            // holds complete data for this ID.
            Until(() => other.GetAircraftByEntityID(id)?.IsDataComplete == true, () => { core.BeginTick(); other.Update(0.016f); });

            var aircraft = other.GetAircraftByEntityID(id);
            Assert.Equal(47.5, aircraft.Location.Latitude, 3);
            Assert.Equal(8.5, aircraft.Location.Longitude, 3);
            // The player's entity keeps the last report sent, which the ATC messages read.
            Assert.Equal(47.5, player.World.Entity.LastPosition.Latitude, 3);
            Assert.Null(core.Exception);

            core.EndGame(null);
            // The .trk path is built from the manifest's flight ID so the recorded files can be
            // deleted at the end; the matching .json file is deleted too.
            var trk = Path.Combine(LiveReplaySystem.ReplayStorageDirectory, LiveReplaySystem.Manifest.FlightID + ".trk");
            LiveReplaySystem.StopRecording(47.5, 8.5);
            player.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            // The player has left the session: the other player's session drops the aircraft.
            Until(() => other.GetAircraftByEntityID(id) == null, () => other.Update(0.016f));
            Assert.Null(other.GetAircraftByEntityID(id));
            other.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            live.Stop();
            ApplicationSettings.Instance.LiveServer = liveServer;
            Thread.Sleep(600);
            File.Delete(trk);
            File.Delete(trk.Replace("trk", "json"));
        }

        // A live session whose server does not answer says so and counts down to its next attempt,
        // which connects to the same server once it answers.
        [Fact]
        public void ALiveSessionThatCannotConnectSaysSoAndConnectsOnceItsServerAnswers()
        {
            // Starting and then stopping a server gives a port with nothing listening. The port is
            // reused later, so the retry reaches the same address.
            var live = new InfiniteRunway.Server.LiveServer(0);
            live.Start();
            int port = live.Port;
            live.Stop();
            var player = new ATCManager();
            var network = InfiniteRunwayCore.Instance.Network;
            player.World.Entity = new AirplaneEntity { ID = Guid.NewGuid(), Type = ATCEntityType.Aircraft };
            // LiveMode is static state, so it is set only for this test and cleared at the end.
            CloudService.LiveMode = true;
            player.World.Connect("127.0.0.1", port, ConnectionProtocol.UDP, 1, true);
            Until(() => network.IsException, () => { });

            Assert.Equal(ErrorManager.GetErrorMessage(ErrorCode.NetworkError), network.ExceptionMessage);
            Until(() => player.World.ConnectionState == ConnectionState.Offline, () => { });
            // While offline, the countdown lies between 1 s and the attempt interval, and no
            // server is recorded for the session.
            Assert.InRange(network.SecondsUntilNextConnectionAttempt, 1, LiveNetwork.ConnectionAttemptInterval);
            Assert.Null(network.NetworkSession.Server);
            live = new InfiniteRunway.Server.LiveServer(port);
            live.Start();
            Until(() => player.World.ConnectionState == ConnectionState.Online, () => { });

            Assert.Equal("127.0.0.1", network.NetworkSession.Server);
            Assert.Equal(0, network.SecondsUntilNextConnectionAttempt);
            // Reset so that later tests in the collection start without the network error.
            network.IsException = false;
            CloudService.LiveMode = false;
            player.World.Disconnect(ConnectionClosedReason.UserDisconnected);
            live.Stop();
        }

        // The ATC menu's Fly (a new user: its warning's OK) opens the controller's page, empty while nobody flies
        // in the session; a pilot's flight shows on its tab, and a message the tab sends reaches the pilot's
        // session, where it shows among the system messages.
        [Fact]
        public void TheATCMenusFlyOpensTheControllersPageWhoseMessageReachesAFlightOfTheSession()
        {
            // Controls must be created and tapped on the UI thread, so the whole test runs inside
            // AsUIThread.
            start.AsUIThread(() =>
            {
                var live = new InfiniteRunway.Server.LiveServer(0);
                live.Start();
                string liveServer = ApplicationSettings.Instance.LiveServer;
                ApplicationSettings.Instance.LiveServer = "udp://127.0.0.1:" + live.Port;
                var pilot = new ATCManager();
                var id = Guid.NewGuid();
                pilot.World.Entity = new AirplaneEntity { ID = id, Name = "DAL42", Type = ATCEntityType.Aircraft };
                pilot.World.Connect("127.0.0.1", live.Port, ConnectionProtocol.UDP, 5, true);
                Until(() => pilot.World.ProtocolVersion != null, () => { });
                var received = new List<MessageBase>();
                pilot.MessageReceived += (sender, e) => received.Add(e.Message);

                var atc = new ATCManager();
                var core = InfiniteRunwayCore.Instance;
                core.RunSituation.AircraftModel = GamePageTests.PlainAircraft();
                core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5), AirportDefinition = new AirportDefinition { ICAO = "LSZH" } };
                // Logging out means the next tap on the ATC menu's main action meets the new-user
                // warning first.
                start.Game.CloudService.LogOut();
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("atcButton"));
                var menu = Assert.IsType<ATCMenuPage>(container.CurrentPage);
                // Nobody is signed in: the menu warns, and the warning's OK flies (unsaved, without a network).
                for (int i = 0; i < 2 && container.CurrentPage == menu; i++)
                {
                    start.Game.RunOneFrame();
                    PageNavigationTests.Tap(menu.UIManager.FindControl("mainActionButton"));
                }
                var game = Assert.IsType<GamePage>(container.CurrentPage);
                // Flying from the ATC menu gives this session a tower entity, not an aircraft.
                Assert.IsType<TowerEntity>(atc.World.Entity);
                Until(() => atc.World.ProtocolVersion != null, () => { });
                start.Game.RunOneFrame();
                // The controller page is found among the game page's containers. The selected tab
                // of its tab control holds the list boxes, and the first of these lists the
                // aircraft in the session.
                var tab = Assert.IsType<ATCEntityControl>(((TabControl)Find<AirTrafficControllerPage>(game).Children[0]).SelectedControl);
                var lists = tab.Children.OfType<ListBox>().ToArray();
                Assert.Equal(0, lists[0].ItemCount);
                Assert.Null(core.Exception);

                // A position report carrying the pilot's ID makes its aircraft appear in the first
                // list.
                pilot.World.SendPacketAsync(new PositionReport { EmitterID = id, XPosition = 6378137 + 1000 });
                Until(() => lists[0].ItemCount == 1, () => { atc.Update(0.016f); start.Game.RunOneFrame(); });
                // A tap half a row below the list's top hits the first row. Selecting the aircraft
                // fills the second list, and tapping that list's first row sends a message to the
                // pilot.
                PageNavigationTests.Tap(lists[0], new Vector2(lists[0].Bounds.Center.X, lists[0].Bounds.Top + lists[0].ItemHeight / 2));
                Assert.NotEqual(0, lists[1].ItemCount);
                PageNavigationTests.Tap(lists[1], new Vector2(lists[1].Bounds.Center.X, lists[1].Bounds.Top + lists[1].ItemHeight / 2));
                Until(() => received.Count > 0, () => pilot.Update(0.016f));

                var message = Assert.Single(received);
                Assert.Equal(id, message.Receiver.ID);
                Assert.Equal(atc.World.Entity.ID, message.Emitter.ID);
                // On the pilot's side, the received message's text is also posted as an ATCSelf
                // system message.
                Assert.Equal(message.ToString(), SystemMessaging.GetFirstMessageByType(MessageType.ATCSelf).Text);
                Assert.Null(core.Exception);

                // Ending the flight, running one update and going back return the UI to the page
                // it showed before the test.
                game.EndFlight();
                game.Update(0.016f);
                container.GoBack();
                pilot.World.Disconnect(ConnectionClosedReason.UserDisconnected);
                live.Stop();
                ApplicationSettings.Instance.LiveServer = liveServer;
            });
        }

        /// <summary>
        /// Returns the first control of type T among the children of the page's top-level
        /// containers; First throws if there is none.
        /// </summary>
        static T Find<T>(PageBase page) where T : UIControl
        {
            return page.UIManager.Children.OfType<ContainerControl>().SelectMany(c => c.Children).OfType<T>().First();
        }
    }
}
