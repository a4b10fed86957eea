using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// The player's side of air traffic control: the live session's world (its connection and the
    /// entity that stands for the player), and the messages sent and received in it.
    /// </summary>
    public class ATCManager
    {
        public static ATCManager Instance { get; private set; }

        public event EventHandler<ATCMessageReceivedEventArgs> MessageReceived;

        public event EventHandler<ATCMessageReceivedEventArgs> MessageSent;

        public NetworkedATCWorld World { get; private set; }

        /// <summary>
        /// The airports around the user's aircraft, nearest first; kept by the AirportManager.
        /// </summary>
        public IList<AirportDefinition> NearestAirports { get; set; }

        private readonly ConcurrentDictionary<string, WeatherReport> weatherReports = new ConcurrentDictionary<string, WeatherReport>();

        public ATCManager()
        {
            Instance = this;
            new ATCMessageManager().Initialize();
            World = new NetworkedATCWorld();
            World.MessageReceived += (sender, e) => MessageReceived?.Invoke(this, e);
            World.MessageSent += (sender, e) => MessageSent?.Invoke(this, e);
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

        public void Update(float dt)
        {
            World.UpdateCounters(dt);
        }
    }
}
