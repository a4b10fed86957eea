#nullable enable
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Manages Notifications To Air Men (https://en.wikipedia.org/wiki/Notice_to_airmen) received via the cloud service.
    /// Provides a list of current M. Info notifications for the local area.
    /// </summary>
    public class NotamsManager : GameComponent
    {
        /// <summary>
        /// Starts with an empty handler so the event can be raised without a null check when nobody
        /// has subscribed.
        /// </summary>
        public event EventHandler NotamsUpdateReceived = delegate { };

        /// <summary>
        /// Null means no list has ever arrived, and Update treats that as a reason to request one
        /// at once. The value is replaced from the cache or from the download callback.
        /// </summary>
        public Notam[]? Notams { get; set; }

        /// <summary>
        /// Set just before UpdateNotams and cleared at the end of the background download,
        /// including after a failed one. While it is true, Update neither requests nor runs the
        /// location check.
        /// </summary>
        private bool updatePending;

        /// <summary>
        /// Counts seconds of in-session time since the last request. 1800 seconds is 30 minutes.
        /// </summary>
        private double notamUpdateTime;
        /// <summary>
        /// Enforces a gap of at least 10 seconds between requests, whatever notamUpdateTime says.
        /// </summary>
        private Stopwatch lastQueryTimer = Stopwatch.StartNew();

        /// <summary>
        /// lastNotam is the TFR the pilot was last alerted about. lastMsgID is -1 while no alert
        /// message is shown.
        /// </summary>
        public Notam? lastNotam;
        public int lastMsgID = -1; // Message ID for temporary flight restriction messages (TFR)

        /// <summary>
        /// The location check runs at most once per accumulated second.
        /// </summary>
        private double notamLocationCheckTime;

        /// <summary>
        /// Resolved on first use and retried on each check until StateManager returns a valid
        /// handle.
        /// </summary>
        private StateHandle flightTimeState = StateHandle.Invalid;

        /// <summary>
        /// Cache of invidiual session NOTAM streams.
        /// </summary>
        private Dictionary<Guid, NotamCache> notamCache = new();

        /// <summary>
        /// Registering as a service and as a component is what makes Update run every frame.
        /// </summary>
        public NotamsManager(Game game)
            : base(game)
        {
            game.Services.AddService(this);
            game.Components.Add(this);
        }

        public override void Update(GameTime gameTime)
        {
            // Both timers advance only while every condition holds, so time spent outside a
            // logged-in session does not count towards a refresh.
            if (InfiniteRunwayGame.Instance.CloudService != null && RenleLixCloudService.PlayMode != PlayMode.None && InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn && RenleLixCloudService.CurrentSession != null)
            {
                notamUpdateTime += gameTime.ElapsedGameTime.TotalSeconds;
                notamLocationCheckTime += gameTime.ElapsedGameTime.TotalSeconds;

                // We don't want a constant stream of NOTAM data being downloaded,
                // NOR do we want it to happen at regular intervals considering the slow update timings of NOTAMs.
                // So, let's only update the NOTAM list whenever the user is in a position to care/warrant it being updated.
                // That is whenever the user queues for a session or has been moved to a airport they can open flights at
                if(!updatePending)
                {
                    // Timer is to ensure there's no overlap in API call requests
                    if(lastQueryTimer.Elapsed.TotalSeconds > 10)
                    {
                        // Because notamUpdateTime resets on each request, a refresh happens after
                        // 30 minutes in session. If the last attempt left Notams null, a retry
                        // comes after the 10 s lockout instead.
                        if (Notams == null // NOTAMs have never been requested
                            || notamUpdateTime > 1800) // NOTAMs were last requested over half an hour ago
                        {
                            // The lockout is set before the call because UpdateNotams may raise
                            // NotamsUpdateReceived synchronously when it hits the cache.
                            lastQueryTimer.Restart(); // Update timestamp for lockout on requests
                            updatePending = true; // Set lockout to prevent multiple calls happening
                            UpdateNotams(); // Make the request for the current session NOTAMs
                            notamUpdateTime = 0;
                        }
                    }
                }

                // Check local area for NOTAMs to alert the user to
                if(!updatePending) // We don't want to process this on the same frame as an update.
                {
                    if (Notams != null)
                    {
                        if (notamLocationCheckTime > 1) // Don't need to check everytime the app updates (besides, notams only update every 30 minutes)
                        {
                            notamLocationCheckTime = 0;

                            // Tell the player about TFR notams
                            if (RenleLixCloudService.PlayMode == PlayMode.Multiplayer && UserAircraft.Instance != null)
                            {
                                var currentNotams = GetNotams(UserAircraft.Instance.State.Location);
                                Notam? activeNotam = null;

                                if (currentNotams != null && currentNotams.Length > 0)
                                {
                                    for (int i = 0; i < currentNotams.Length; i++)
                                    {
                                        Notam cNotam = currentNotams[i];
                                        // Guid.Parse throws FormatException if the session Id is
                                        // not a GUID.
                                        if (cNotam.SessionId == null || cNotam.SessionId != Guid.Parse(RenleLixCloudService.CurrentSession.Id))
                                        {
                                            continue;
                                        }

                                        bool isTFR = false;

                                        // Check TFR altitudes

                                        if (cNotam.Ceiling != null)
                                        {
                                            // Both bounds are strict and both must be present. An
                                            // aircraft exactly at the floor or ceiling, or a NOTAM
                                            // missing either limit, never counts as a TFR.
                                            if (cNotam.Ceiling > UserAircraft.Instance.State.AltitudeMSL)
                                            {
                                                if (cNotam.Floor != null)
                                                {
                                                    if (cNotam.Floor < UserAircraft.Instance.State.AltitudeMSL)
                                                    {
                                                        isTFR = true;
                                                    }
                                                }
                                            }
                                        }

                                        // The time window is exclusive at both ends. The first
                                        // match in array order wins.
                                        if (DateTime.UtcNow > cNotam.StartTime && DateTime.UtcNow < cNotam.EndTime && isTFR)
                                        {
                                            activeNotam = cNotam;
                                            break;
                                        }
                                    }
                                }

                                // Leaving every active TFR clears the remembered one, so
                                // re-entering the same TFR alerts again.
                                if (activeNotam == null)
                                {
                                    lastNotam = null;
                                    SystemMessaging.DeleteMessage(lastMsgID);
                                    lastMsgID = -1;
                                }
                                else if (lastNotam == null || lastNotam.Id != activeNotam.Id)
                                {
                                    // Wait 5 seconds before displaying notam if in flight
                                    double time = 5;

                                    if (flightTimeState == StateHandle.Invalid)
                                    {
                                        flightTimeState = StateManager.GetHandle("simulator/flight_time");
                                    }

                                    if (flightTimeState != StateHandle.Invalid)
                                    {
                                        // An alert is sent only once flight_time exceeds 5.
                                        StateManager.GetValue(flightTimeState, out double value);
                                        if (value > time)
                                        {
                                            StringBuilder message = new StringBuilder();
                                            message.AppendFormat("Entered an Active TFR at or near {0}\n", activeNotam.ICAO);
                                            message.Append(activeNotam.Title);
                                            message.Append("\nCheck map for more information");

                                            lastNotam = activeNotam;

                                            // Deleting the previous message first keeps a single
                                            // TFR alert on screen.
                                            if (lastMsgID != -1)
                                            {
                                                SystemMessaging.DeleteMessage(lastMsgID);
                                            }

                                            // The alert stays for 500 seconds unless it is deleted
                                            // earlier.
                                            lastMsgID = SystemMessaging.Send(message.ToString(), TimeSpan.FromSeconds(500), MessageType.MasterInformation);
                                        }
                                        else
                                        {
                                            // At exactly 0 the TFR is recorded without an alert,
                                            // so starting a flight inside a TFR does not announce
                                            // it. Between 0 and 5 nothing is recorded, so the next
                                            // check tries again.
                                            if (value == 0)
                                            {
                                                lastNotam = activeNotam;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                lastNotam = null;
                            }
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Calls the API Manager to update the current M. Info notification list
        /// </summary>
        public void UpdateNotams()
        {
            // The session GUID is captured once, so the background task and the cache key refer to
            // the same session even if the session changes meanwhile.
            var currentSession = RenleLixCloudService.CurrentSession;
            if (currentSession == null)
            {
                return;
            }
            var currentSessionGuid = Guid.Parse(currentSession.Id);

            // Check the local cache to make this is not a new request for the same data.
            if (notamCache.TryGetValue(currentSessionGuid, out NotamCache cache))
            {
                // Entries younger than 5 minutes are reused. For example, an entry stored 4
                // minutes ago is served from the cache, while one stored 6 minutes ago is
                // downloaded again.
                if (cache.LastUpdated > DateTime.UtcNow.AddMinutes(-5))
                {
                    // Export cache NOTAMs.
                    var cachedNotams = cache.Notams!;

                    Notams = cachedNotams;
                    updatePending = false;
                    // Update listeners
                    NotamsUpdateReceived(this, EventArgs.Empty);
                    return;
                }
            }

            // The download runs off the game thread. Results are applied through Dispatcher so
            // Notams and listeners are touched on the game thread.
            Task.Run(async () =>
            {
                // Download new information
                try
                {
                    Notam[] notams = await ApiCall.GetNotams(currentSessionGuid);

                    // Update listeners on the game thread.
                    Dispatcher.BeginInvoke(() =>
                    {

                        // A null result leaves both Notams and the cache unchanged.
                        if (notams != null)
                        {
                            Notams = notams;

                            // Throw an item back into the cache for local caching.
                            notamCache[currentSessionGuid] = new NotamCache() { Notams = notams, LastUpdated = DateTime.UtcNow };

                            // Update listeners
                            NotamsUpdateReceived(this, EventArgs.Empty);
                        }
                    });
                }
                catch (Exception)
                {
                    // Do nothing if there's an error

                }
                // This runs on the worker thread and can run before the dispatched callback does.
                updatePending = false;
            });
        }

        /// <summary>
        /// Returns the current list of M. Info notifications for the local area
        /// </summary>
        /// <param name="location">The coordinate</param>
        internal Notam[] GetNotams(Coordinate location)
        {
            // Currently will return any notam within the radius of the provided location
            if (Notams != null)
            {
                // Radius is in nautical miles and is converted to meters for the comparison. The
                // comparison is strict, and the coordinate is built longitude first.
                var notams = Notams.Where(x => Coordinate.Distance(location, new Coordinate(x.Longitude, x.Latitude)) < FlightSimUtils.ConvertNauticalMilesToMeters(x.Radius)).ToArray();

                if (RenleLixCloudService.CurrentSession != null)
                {
                    // Outside a session no session filter applies.
                    notams = notams.Where(x => x.SessionId != null && x.SessionId == Guid.Parse(RenleLixCloudService.CurrentSession.Id)).ToArray();
                }

                return notams;
            }
            else
            {
                // Callers get an empty array, never null.
                return new Notam[0];
            }
        }
    }
}
