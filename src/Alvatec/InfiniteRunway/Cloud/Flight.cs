/*
 * Record of one flight as exchanged with the server: identifiers, callsign, platform, device and
 * server details, day, night and total times, landings, airports, XP and violation count. The
 * penalty ratio and flight time are not serialized; they are set locally and feed the display
 * strings below.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class Flight
    {
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "userId")]
        public Guid UserId { get; set; }

        [DataMember(Name = "aircraftId")]
        public Guid AircraftId { get; set; }

        [DataMember(Name = "callsign")]
        public string Callsign { get; set; }

        [DataMember(Name = "platform")]
        public SubscriptionPurchasePlatform Platform { get; set; }

        [DataMember(Name = "deviceName")]
        public string DeviceName { get; set; }

        [DataMember(Name = "ip")]
        public string IP { get; set; }

        [DataMember(Name = "server")]
        public string Server { get; set; }

        [DataMember(Name = "dayTime")]
        public float DayTime { get; set; }

        [DataMember(Name = "nightTime")]
        public float NightTime { get; set; }

        [DataMember(Name = "totalTime")]
        public float TotalTime { get; set; }

        [DataMember(Name = "landingCount")]
        public int LandingCount { get; set; }

        [DataMember(Name = "originAirport")]
        public string OriginAirport { get; set; }

        [DataMember(Name = "destinationAirport")]
        public string DestinationAirport { get; set; }

        [DataMember(Name = "xp")]
        public int XP { get; set; }

        [DataMember(Name = "violationCount")]
        public int ViolationCount { get; set; }

        [IgnoreDataMember]
        public float XpPenaltyRatio { get; set; }

        [IgnoreDataMember]
        public TimeSpan FlightTime { get; set; }

        /// <summary>
        /// Formats hours and minutes as two digits each, so a FlightTime of 1 hour 30 minutes gives
        /// "01:30hr".
        /// </summary>
        public string FlightTimeString => $"{FlightTime:hh':'mm}hr";

        /// <summary>
        /// Scales the ratio to a percentage with at most two decimals, so 0.125 gives "12.5" and
        /// 0.5 gives "50".
        /// </summary>
        [IgnoreDataMember]
        public string PenaltyPercentageString => $"{100f * XpPenaltyRatio:0.##}";

        /// <summary>
        /// Only a ratio of exactly zero yields the fixed text; 0.125 yields "XP Penalty Percentage:
        /// 12.5%".
        /// </summary>
        [IgnoreDataMember]
        public string ReputationString => XpPenaltyRatio == 0 ? "Perfect IFATC Experience" : $"XP Penalty Percentage: {PenaltyPercentageString}%";
    }
}
