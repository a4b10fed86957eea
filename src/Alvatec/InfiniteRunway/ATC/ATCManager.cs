using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Alvatec.InfiniteRunway.Core;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// The player's side of air traffic control: the live session's world (its connection and the
    /// entity that stands for the player), and the messages sent and received in it.
    /// </summary>
    public partial class ATCManager
    {
        public static ATCManager Instance { get; private set; }

        public event EventHandler<ATCMessageReceivedEventArgs> MessageReceived;

        public event EventHandler<ATCMessageReceivedEventArgs> MessageSent;

        public NetworkedATCWorld World { get; set; }

        /// <summary>
        /// The entity that stood for the player in the last session.
        /// </summary>
        public static WorldEntity LastEntity => Instance?.World.Entity;

        /// <summary>
        /// The airports around the user's aircraft, nearest first; kept by the AirportManager.
        /// </summary>
        public IList<AirportDefinition> NearestAirports { get; set; }

        /// <summary>
        /// The other aircraft of the session, filled from its entity infos and position reports.
        /// </summary>
        public List<NetworkedAircraft> Airplanes { get; } = new List<NetworkedAircraft>();

        /// <summary>
        /// Puts the other aircraft's models in the scene, one at a time.
        /// </summary>
        public AirplaneLoaderQueue AirplaneLoader { get; } = new AirplaneLoaderQueue();

        /// <summary>
        /// Indices into Airplanes, nearest to the user's entity first.
        /// </summary>
        public List<int> CameraSortedAirplaneIndices { get; } = new List<int>();

        /// <summary>
        /// The flight strip the session keeps for the user's own entity.
        /// </summary>
        public ATCFlightStrip AircraftFlightStrip
        {
            get { return World.Entity == null ? null : ATCFlightStripsManager.GetFlightStrip(World.Entity.ID); }
        }

        /// <summary>
        /// Packets arrive on the network thread; they change Airplanes in Update, on the game's.
        /// </summary>
        private readonly ConcurrentQueue<Action> pendingUpdates = new ConcurrentQueue<Action>();

        private readonly ConcurrentDictionary<string, WeatherReport> weatherReports = new ConcurrentDictionary<string, WeatherReport>();

        public ATCManager()
        {
            Instance = this;
            new ATCMessageManager().Initialize();
            ATCAviationDataManager.AviationDataManger = new IFATCAviationDataManager();
            World = new NetworkedATCWorld(true);
            World.MessageReceived += (sender, e) => MessageReceived?.Invoke(this, e);
            World.MessageSent += (sender, e) => MessageSent?.Invoke(this, e);
            ATCFlightStripsManager.World = World;
            World.ConnectionFailed += (sender, e) => InfiniteRunwayCore.Instance?.Network.ConnectionFailed(World);
            World.ConnectionEstablished += (sender, e) => Session.Record(World);
            World.EntityInfoUpdateListReceived += (sender, e) => pendingUpdates.Enqueue(() =>
            {
                foreach (var entity in e.Entities)
                {
                    if (entity is AirplaneEntity && (World.Entity == null || entity.ID != World.Entity.ID))
                        (GetAircraftByEntityID(entity.ID) ?? AddAircraft(entity.ID)).Entity = (AirplaneEntity)entity;
                }
            });
            World.PositionReportListReceived += (sender, e) => pendingUpdates.Enqueue(() =>
            {
                foreach (var report in e.Reports)
                {
                    if (World.Entity == null || report.EmitterID != World.Entity.ID)
                        (GetAircraftByEntityID(report.EmitterID) ?? AddAircraft(report.EmitterID)).UpdatePosition(report);
                }
            });
            World.MessageReceived += (sender, e) => pendingUpdates.Enqueue(() => UpdateFlightStrip(e.Message));
            World.MessageReceived += (sender, e) => pendingUpdates.Enqueue(() => ShowControllerMessage(e.Message));
            World.MessageSent += (sender, e) => pendingUpdates.Enqueue(() => UpdateFlightStrip(e.Message));
            World.DisconnectedEntitiesListReceived += (sender, e) => pendingUpdates.Enqueue(() =>
            {
                foreach (var aircraft in Airplanes.FindAll(x => Array.IndexOf(e.IDs ?? new Guid[0], x.ID) >= 0))
                    RemoveAircraft(aircraft);
            });
            // The session's aircraft leave with it (a live session left, a recording's replay ended).
            World.Disconnected += (sender, e) => pendingUpdates.Enqueue(() =>
            {
                foreach (var aircraft in Airplanes.ToArray())
                    RemoveAircraft(aircraft);
                AirplaneLoader.Clear();
            });
            World.WeatherUpdateReceived += (sender, e) =>
            {
                foreach (var report in e.WeatherReports ?? new WeatherReport[0])
                    weatherReports[report.ICAO.ToUpperInvariant()] = report;
            };
        }

        /// <summary>
        /// Gives the player's entity the call sign and tells the session.
        /// </summary>
        public void UpdateCallsign(string callsign)
        {
            if (World.Entity == null)
                return;
            World.Entity.Name = callsign;
            World.SendPacketAsync(new CallSignUpdate(World.Entity.ID, callsign, callsign));
        }

        /// <summary>
        /// Shows the player's user name to the session, or hides it (an empty name).
        /// </summary>
        public void SetUsernameVisibility(bool visible)
        {
            if (World.Entity == null)
                return;
            World.SendPacketAsync(new UsernameUpdate { Entities = new[] { World.Entity.ID }, Usernames = new[] { visible ? World.Entity.Username : string.Empty } });
        }

        /// <summary>
        /// The airport's last weather report the session sent, or null.
        /// </summary>
        public WeatherReport GetWeatherReport(string icao)
        {
            WeatherReport report;
            return weatherReports.TryGetValue(icao.ToUpperInvariant(), out report) ? report : null;
        }

        /// <summary>
        /// Asks the session for the airports' weather; the reports come with WeatherUpdateReceived.
        /// </summary>
        public void DownloadWeatherUpdates(string[] icaos)
        {
            World.SendPacketAsync(new WeatherUpdateRequest { ICAO = icaos });
        }

        public void RemoveAircraft(NetworkedAircraft aircraft)
        {
            Airplanes.Remove(aircraft);
            aircraft.Dispose();
        }

        /// <summary>
        /// After a pause the aircraft take their last data as just received, so they go on from
        /// where they stood.
        /// </summary>
        public void UnfreezePlanes()
        {
            foreach (var aircraft in Airplanes)
                aircraft.ForceLastReceivedDataTime();
        }

        public NetworkedAircraft GetAircraftByEntityID(Guid id)
        {
            return Airplanes.Find(x => x.ID == id);
        }

        /// <summary>
        /// A message to or from an aircraft goes onto that aircraft's flight strip.
        /// </summary>
        private void UpdateFlightStrip(MessageBase message)
        {
            var aircraft = message.Emitter as AirplaneEntity ?? message.Receiver as AirplaneEntity;
            if (aircraft != null)
                ATCFlightStripsManager.UpdateStrip(message, aircraft.ID);
        }

        /// <summary>
        /// A controller's message shows among the system messages, as a human controller's.
        /// </summary>
        private void ShowControllerMessage(MessageBase message)
        {
            if (message.Emitter is ATCEntity)
                SystemMessaging.Send(message.ToString(), TimeSpan.FromSeconds(10), Alvatec.InfiniteRunway.MessageType.ATCSelf);
        }

        private NetworkedAircraft AddAircraft(Guid id)
        {
            var aircraft = new NetworkedAircraft { ID = id };
            Airplanes.Add(aircraft);
            return aircraft;
        }

        public void Update(float dt)
        {
            World.UpdateCounters(dt);
            Action update;
            while (pendingUpdates.TryDequeue(out update))
                update();

            AirplaneLoader.Update(dt);
            foreach (var aircraft in Airplanes)
            {
                aircraft.Update(dt);
                aircraft.FlightPlan = ATCFlightStripsManager.GetFlightStrip(aircraft.ID)?.FlightPlan;
                aircraft.DistanceFromUser = World.Entity == null || aircraft.CurrentPosition == null ? float.MaxValue :
                    (float)Coordinate.Distance(World.Entity.Location, aircraft.Location);
            }
            CameraSortedAirplaneIndices.Clear();
            for (int i = 0; i < Airplanes.Count; i++)
                CameraSortedAirplaneIndices.Add(i);
            CameraSortedAirplaneIndices.Sort((a, b) => Airplanes[a].DistanceFromUser.CompareTo(Airplanes[b].DistanceFromUser));
        }
    }
}
