using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A DataContract serializer writes only members marked DataMember. Runtime state such as the
    /// active leg, ETAs and cross-track error is not part of the contract.
    /// </summary>
    [DataContract]
    public class FlightPlan
    {
        /// <summary>
        /// This buffer is reused, in line with the Append helpers that take a StringBuilder to
        /// avoid allocations.
        /// </summary>
        StringBuilder builder = new StringBuilder();
        string name;
        /// <summary>
        /// The lists start non-null, so Clear can read Count without a null check. The setters can
        /// still replace them, including with null.
        /// </summary>
        List<Waypoint> waypoints = new List<Waypoint>();
        List<Waypoint> lstWaypoints = new List<Waypoint>();
        List<Waypoint> waypointGroups = new List<Waypoint>();

        /// <summary>
        /// Raised only through OnFlightPlanChanged, and handlers run synchronously on the calling
        /// thread.
        /// </summary>
        public event EventHandler FlightPlanChanged;

        [DataMember]
        public string Name
        {
            set
            {
                // The name is stored before the reprocess runs, so anything that reads it during
                // the reset sees the new value.
                name = value;
                // Every rename resets the whole plan, not just its label.
                ReprocessFlightPlan();
            }
        }

        /// <summary>
        /// Gets the waypoints of the Flight Plan.
        /// </summary>
        /// <value>The waypoints.</value>
        [DataMember]
        public List<Waypoint> Waypoints { get { return waypoints; } set { waypoints = value; } }

        /// <summary>
        /// The airport or spot the plan leaves from; without one, the first waypoint's ICAO.
        /// </summary>
        public IWaypoint Departure { get; set; }

        public string DepartureICAO => Waypoints?.FirstOrDefault()?.ICAO ?? "";
        /// <summary>
        /// These setters keep the caller's list instance rather than a copy, so later changes to
        /// that list show up here.
        /// </summary>
        public List<Waypoint> AggregatedWaypoints { set { lstWaypoints = value; } }
        public List<Waypoint> WaypointGroups { set { waypointGroups = value; } }

        /// <summary>
        /// Gets the index of the next waypoint.
        /// </summary>
        /// <value>The index of the next waypoint.</value>
        public int NextWaypointIndex { get; private set; }

        public int CurrentIndex => NextWaypointIndex;

        public Waypoint this[int index] => waypoints[index];

        /// <summary>
        /// WaypointName reads this field, so assigning null makes the displayed name an empty
        /// string.
        /// </summary>
        Waypoint nextWaypoint;
        public Waypoint NextWaypoint
        {
            get { return nextWaypoint; }
            set
            {
                nextWaypoint = value;
            }
        }

        Waypoint nextNextWaypoint;
        public Waypoint NextNextWaypoint
        {
            set 
            {
                nextNextWaypoint = value;
            }
        }

        Waypoint previousWaypoint;
        public Waypoint PreviousWaypoint
        {
            get { return previousWaypoint; }
            set
            {
                previousWaypoint = value;
            }
        }

        IWaypoint holdWaypoint;
        public IWaypoint HoldWaypoint { set { holdWaypoint = value; } }

        int holdEntryHeading;
        public int HoldEntryHeading { set { holdEntryHeading = value; } }

        HoldTurnDirection holdTurnDirection;
        public HoldTurnDirection HoldTurnDirection { set { holdTurnDirection = value; } }

        float desiredTrack;
        public float DesiredTrack { set { desiredTrack = value; } }

        float distanceToNext;
        public float DistanceToNext { set { distanceToNext = value; } }

        float distanceToDestination;
        public float DistanceToDestination { get { return distanceToDestination; } set { distanceToDestination = value; } }


        /// <summary>
        /// ETA values are absolute times with an offset. The matching ETE fields are float
        /// durations, and AppendTime formats those in seconds.
        /// </summary>
        DateTimeOffset etaNext;
        public DateTimeOffset ETANext { set { etaNext = value; } }

        float eteToNext;
        public float ETEToNext { set { eteToNext = value; } }

        DateTimeOffset etaDest;
        public DateTimeOffset ETADestination { set { etaDest = value; } }

        float eteToDestination;
        public float ETEToDestination { get { return eteToDestination; } set { eteToDestination = value; } }

        /// <summary>
        /// This is a struct, so reading it yields a copy, and changing that copy leaves the plan's
        /// value untouched.
        /// </summary>
        CrossTrackError xTrackError;
        public CrossTrackError XTrackError { get { return xTrackError; } set { xTrackError = value; } }

        float flightPlanUpdateTime;
        public float FlightPlanUpdateTime { set { flightPlanUpdateTime = value; } }

        /// <summary>
        /// Current track to follow. If the next segment is a hold, returns the hold inbound course.
        /// </summary>
        public float Track { set { track = value; } }
        float track;
        public float Bearing { get { return bearing; } set { bearing = value; } }

        float bearing;

        float currentTime = 0;
        float turboLvl = 0;
        float maxTurbo = 1;
        bool currentSegmentRecomputeRequested = false;
        bool nextWptWarningShown = false;

        /// <summary>
        /// This reads 0 until gs is assigned. Any time computed as distance divided by this speed
        /// becomes infinity or NaN at 0.
        /// </summary>
        public double GroundSpeed { get { return gs; } }
        double gs = 0;
        float fuelFlow;

        double distToNext;
        bool completed = false;
        bool newDirectedAddedLater = false;
        Waypoint wptAfterDirectedSetAsNext;

        /// <summary>
        /// Gets the name of the waypoint to display.
        /// </summary>
        /// <value>The name of the waypoint.</value>
        public string WaypointName { get { return (nextWaypoint != null) ? nextWaypoint.Name : ""; } }

        /// <summary>
        /// Computes a string to represent the Time
        /// </summary>
        /// <param name="builder">Provide a StringBuilder to avoid useless memory allocations</param>
        /// <param name="time">The time, in seconds, to represent.</param>
        /// <summary>
        /// Reads a point in the flight plan form of degrees and minutes, e.g. "4620N07805W" or
        /// "46N078W".
        /// </summary>
        public static bool ParseWaypointCoordinates(string point, out Coordinate coordinate)
        {
            coordinate = new Coordinate();
            var match = System.Text.RegularExpressions.Regex.Match(point ?? "", @"^(\d{2})(\d{2})?([NS])(\d{3})(\d{2})?([EW])$");
            if (!match.Success)
                return false;
            double latitude = int.Parse(match.Groups[1].Value) + (match.Groups[2].Success ? int.Parse(match.Groups[2].Value) / 60.0 : 0);
            double longitude = int.Parse(match.Groups[4].Value) + (match.Groups[5].Success ? int.Parse(match.Groups[5].Value) / 60.0 : 0);
            coordinate = new Coordinate(match.Groups[6].Value == "E" ? longitude : -longitude, match.Groups[3].Value == "N" ? latitude : -latitude);
            return true;
        }

        public static void AppendTime(StringBuilder builder, float time)
        {
        }

        /// <summary>
        /// Set a specific waypoint to a specific altitude (enforced by compute profile)
        /// </summary>
        /// <param name="wpt">The waypoint</param>
        /// <param name="altitude">The altitude in ft</param>
        internal void SetWaypointAltitude(Waypoint wpt, int altitude)
        {
            // The altitude is set before the recompute so that ComputeWaypointsData sees it. A
            // null wpt throws here, before any recompute happens.
            wpt.Altitude = altitude;
            ComputeWaypointsData();
        }

        /// <summary>
        /// Computes a string to represent the Heading / Bearing
        /// </summary>
        /// <param name="builder">Provide a StringBuilder to avoid useless memory allocations</param>
        /// <param name="value">The heading to represent.</param>
        public static void AppendHeading(StringBuilder builder, float value)
        {
        }

        /// <summary>
        /// Computes a string to represent the distance
        /// </summary>
        /// <param name="builder">Provide a StringBuilder to avoid useless memory allocations</param>
        /// <param name="value">The distance to represent.</param>
        public static void AppendDistance(StringBuilder builder, float value)
        {
        }

        /// <summary>
        /// Computes a string to represent the cross-track error
        /// </summary>
        /// <param name="builder">Provide a StringBuilder to avoid useless memory allocations</param>
        /// <param name="crossTrack">The cross-track error to represent.</param>
        public static void AppendCrossTrackError(StringBuilder builder, CrossTrackError crossTrack)
        {
        }

        /// <summary>
        /// Request a recompute of the current segment, in case we receive new requests
        /// for a new or updated segment.
        /// </summary>
        public void RequestCurrentSegmentRecompute()
        {
        }

        public FlightPlan()
        {
        }
        /// <summary>
        /// Each call clears the one-shot waypoint marker and runs at most one pending
        /// top-of-descent recompute.
        /// </summary>
        public void Update(float dt)
        {
            // A value set here lasts only until the next Update, which always clears it.
            if (wptAfterDirectedSetAsNext != null)
            {
                wptAfterDirectedSetAsNext = null;
            }

            // Let's check altitude state for complete profile update
            if (ProfileHasWaypointsWithoutPreciseAltitude)
            {
                // The flag is cleared before the recompute. If ComputeTopOfDescent raises it
                // again, the work repeats on the next Update instead of looping now.
                ProfileHasWaypointsWithoutPreciseAltitude = false;
                ComputeTopOfDescent();
            }
        }

        /// <summary>
        /// Gets or sets the Top Of Descent (ToD) location.
        /// </summary>
        /// <value>The location of the ToD.</value>
        public Coordinate TopOfDescentLocation
        { set { } }

        /// <summary>
        /// Gets or sets the time until Top Of Descent.
        /// </summary>
        /// <value>The time until reaching the ToD.</value>
        public float TimeToTopOfDescent
        { set { } }

        /// <summary>
        /// Gets or sets the distance until Top Of Descent.
        /// </summary>
        /// <value>The distance to ToD.</value>
        public double DistanceToTopOfDescent
        { set { } }

        /// <summary>
        /// Called from Update only when ProfileHasWaypointsWithoutPreciseAltitude was true.
        /// </summary>
        void ComputeTopOfDescent()
        {
        }

        void ResetValues()
        {
        }

        void ActivateNextLeg()
        {

        }

        /// <summary>
        /// Re-compute data for waypoints of flight plan.
        /// </summary>
        void ComputeWaypointsData()
        {
        }

        /// <summary>
        /// Removes all waypoints.
        /// </summary>
        internal void Clear()
        {
            // On Infinite Slots, keep 1st one
            if (waypoints.Count > 0)
            {
                // The first waypoint is captured, the list is emptied, and that waypoint is added
                // back. With one waypoint the list ends unchanged, and with none it stays empty.
                Waypoint firstWpt = waypoints[0];
                waypoints.Clear();
                waypoints.Add(firstWpt);
            }

            // This runs even when the list was already empty, so plan state is reset in every
            // case.
            ReprocessFlightPlan();
        }

        /// <summary>
        /// Adds a waypoint to the Flight Plan.
        /// </summary>
        /// <param name="index">The index of the waypoint.</param>
        /// <param name="wpt">The waypoint to add.</param>
        internal void AddWaypoint(int index, Waypoint waypoint)
        {
        }

        /// <summary>
        /// Reprocess the entire fpl after modifications (=reset)
        /// </summary>
        private void ReprocessFlightPlan()
        {
        }

        /// <summary>
        /// Adds a waypoint to the Flight Plan.
        /// </summary>
        /// <param name="wpt">The waypoint to add.</param>
        internal void AddWaypoint(Waypoint waypoint)
        {
        }

        private void OnFlightPlanChanged()
        {
              // The null-conditional reads the delegate once, so a handler that unsubscribes in
              // between cannot cause a null call. With no subscribers, nothing happens.
              FlightPlanChanged?.Invoke(this, EventArgs.Empty);
        }

        public void GetNextAltitude()
        {
        }

        /// <summary>
        /// Removes a waypoint from the Flight Plan.
        /// </summary>
        /// <param name="waypoint">The waypoint to remove.</param>
        internal void RemoveWaypoint(Waypoint waypoint)
        {

        }

        void UpdateCurrentSegment()
        {
        }
        public bool Completed { set { completed = value; } }

        /// <summary>
        /// Activates the specified leg.
        /// </summary>
        /// <param name="waypoint">The waypoint to activate.</param>
        internal void ActivateLeg(Waypoint waypoint)
        {
        }

        /// <summary>
        /// Activates the specified leg.
        /// </summary>
        /// <param name="waypointIndex">Index of the waypoint.</param>
        internal void ActivateLeg(int waypointIndex)
        {
        }

        /// <summary>
        /// Adds the current position of the player to the FPL.
        /// </summary>
        public void AddCurrentPosition()
        {
        }

        /// <summary>
        /// Clears the flight plan and gives a new destination.
        /// We add the waypoint after ith using added waypoint, then delete
        /// all waypoints going up to that new point.
        /// </summary>
        /// <param name="waypoint">Waypoint.</param>
        internal void DirectTo(Waypoint waypoint)
        {
        }
        /// <summary>
        /// Clears the flight plan and gives a new destination.
        /// If keepFPL is true, we search for the waypoint in the existing fpl and do a jump to it
        /// If it's false, we add the waypoint after the current one then delete all previous waypoints.
        /// </summary>
        /// <param name="waypoint">Waypoint.</param>
        internal void DirectTo(bool keepFPL, Waypoint wpt)
        {
        }

        internal void VectorsToFinal(AirportDefinition airportDefinition, RunwayDefinition runwayDefinition, RunwayEnd runwayEnd)
        {
        }

        public bool DisableMessaging { set { } }

        /// <summary>
        /// Load a FlightPlan from an array of waypoints.
        /// </summary>
        /// <param name="flightPlan">The flightplan.</param>
        internal void Load(FlightPlanInfo flightPlan)
        {
        }

        /// <summary>
        /// Load a FlightPlan from an array of waypoints.
        /// Altitudes may be not defined, this will be computed when the FlightPlan is updated
        /// for the 1st time.
        /// </summary>
        /// <param name="waypoints">The waypoints.</param>
        internal void Load(string[] waypoints, bool clear = true)
        {
        }

        /// <summary>
        /// Load a FlightPlan from an array of waypoints.
        /// The altitudes of waypoints are constrained by the array of altitudes.
        /// Length of waypoints and altitudes must be equal.
        /// </summary>
        /// <param name="waypoints">The waypoints.</param>
        /// <param name="altitudes">The altitudes.</param>
        internal void Load(string[] waypoints, int[] altitudes, bool clear = true)
        {
        }

        /// <summary>
        /// Adds a waypoint to the flightplan from its name and location.
        /// </summary>
        /// <param name="location">The Location.</param>
        /// <param name="name">Its name.</param>
        public void AddWaypoint(Coordinate location, string name)
        {
        }

        /// <summary>
        /// Adds a waypoint to the flightplan from its name.
        /// </summary>
        /// <param name="waypointName">The name of the waypoint.</param>
        /// <param name="hint">The hint.</param>
        public void AddWaypoint(string waypointName, IWaypoint hint = null)
        {
        }

        /// <summary>
        /// Gets or sets the destination waypoint.
        /// </summary>
        /// <value>The destination waypoint.</value>
        public Waypoint DestinationWaypoint { get { return destinationWpt; } set { destinationWpt = value; } }
        Waypoint destinationWpt;

        /// <summary>
        /// Gets the last update time of the flightplan.
        /// </summary>
        /// <value>The last update time.</value>
        public DateTime LastUpdateTime { get; private set; }

        /// <summary>
        /// Gets or sets the next waypoint with altitude.
        /// </summary>
        /// <value>The next waypoint with altitude.</value>
        public Waypoint NextWaypointWithAltitude { get; internal set; }

        /// <summary>
        /// Update consumes this flag: when it is true, the next Update clears it and recomputes the
        /// top of descent.
        /// </summary>
        bool ProfileHasWaypointsWithoutPreciseAltitude = false;

        internal void AddWaypointGroup(Waypoint waypoint)
        {
        }

        internal void RemoveWaypointGroup(Waypoint waypoint, bool removeWholeProcedure)
        {
        }

        /// <summary>
        /// Represents a deviation to the current course.
        /// </summary>
        public struct CrossTrackError
        {
            public float Distance;
            public float Angle;
        }
    }
}
