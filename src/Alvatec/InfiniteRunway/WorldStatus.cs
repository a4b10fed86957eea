/*
 * Plain data types for a snapshot of the world: flight positions and details, per-airport arrival
 * and departure tallies, flight plans, active ATC facilities, and small ranking results.
 * WorldStatus groups arrays of these entries, including ActiveATCFacility from its own file. Only
 * FlightPositionEntry carries DataContract attributes; the other classes here have none.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class FlightPositionEntry
    {
        /// <summary>
        /// These are nullable so a flight can be listed before its position is known, and they are
        /// double, whereas FlightEntry stores its coordinates as float?.
        /// </summary>
        [DataMember]
        public double? Latitude { get; set; }

        [DataMember]
        public double? Longitude { get; set; }
    }

    public class FlightEntry
    {
        public string FlightID { get; set; }
        public string DisplayName { get; set; }
        public string CallSign { get; set; }
        public string AircraftName { get; set; }
        public string FlightPlan { get; set; }
        /// <summary>
        /// Readings are nullable so a missing value stays null rather than reading as zero.
        /// </summary>
        public float? Altitude { get; set; }
        public float? Latitude { get; set; }
        public float? Longitude { get; set; }
        public long LastReportUTC { get; set; }
        public string LastReport { get; set; }
        public float? Speed { get; set; }
        public float? Track { get; set; }
        public float? VerticalSpeed { get; set; }
        public string FlightPlanOrigin { get; set; }
        public string FlightPlanDestination { get; set; }
        public string OriginAirport { get; set; }
        public string DestinationAirport { get; set; }
        public string Region { get; set; }
    }

    public class WorldStatus
    {
        public ArrivalsByAirportEntry[] Arrivals { get; set; }
        public DeparturesByAirportEntry[] Departures { get; set; }
        public FlightPlanEntry[] FlightPlans { get; set; }
        /// <summary>
        /// AllFlights carries coordinates only, and WorldStatus has no array of full FlightEntry
        /// records.
        /// </summary>
        public FlightPositionEntry[] AllFlights { get; set; }
        public ActiveATCFacility[] ActiveATCFacilities { get; set; }
    }

    public class ArrivalsByAirportEntry
    {
        public string DestinationAirport { get; set; }
        public int AirplaneCount { get; set; }
        public string AirplaneList { get; set; }
        /// <summary>
        /// Services are an int array here, but DeparturesByAirportEntry keeps ATCServicesNeeded as
        /// a single string.
        /// </summary>
        public int[] AvailableATCServices { get; set; }
        public string Region { get; set; }
    }

    public class DeparturesByAirportEntry
    {
        public string DepartureAirport { get; set; }
        public int AirplaneCount { get; set; }
        public string AirplaneList { get; set; }
        public string ATCServicesNeeded { get; set; }
        public string Region { get; set; }
    }

    public partial class FlightPlanEntry
    {
        public DateTime LastUpdate { get; set; }
        public string Callsign { get; set; }
        public string Username { get; set; }
        public string Waypoints { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        /// <summary>
        /// ETE is held twice, as this string and as the TimeSpan below, and nothing in this type
        /// keeps the two in step.
        /// </summary>
        public string ETEString { get; set; }
        public string Altitude { get; set; }
        public string Speed { get; set; }
        /// <summary>
        /// UserID is a string here, while ActiveATCFacility and NotamsRequest use Guid.
        /// </summary>
        public string UserID { get; set; }
        public string Distance { get; set; }
        public string VerticalSpeed { get; set; }
        public TimeSpan ETE { get; set; }
        public string Aircraft { get; set; }
    }

    /// <summary>
    /// TotalTimeResult, ReputationResult and LandingCountRankingResult each wrap a single value,
    /// and the last pairs its count with a display name.
    /// </summary>
    public class TotalTimeResult
    {
        public int TotalTime { get; set; }
    }

    public class ReputationResult
    {
        public float Reputation { get; set; }
    }

    public class LandingCountRankingResult
    {
        public string DisplayName { get; set; }
        public int LandingCount { get; set; }
    }
}
