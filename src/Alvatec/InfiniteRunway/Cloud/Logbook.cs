/*
 * Models online logbook entries and the violations attached to them, mapped to JSON by Json.NET.
 * An entry holds one flight's day, night and total times, its airports, XP and a list of
 * LogbookViolation. LogbookViolation extends the base Violation with the creator's username and a
 * readable type label built from the raw type number only when asked.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    public class OnlineLogbookEntry
    {
        [JsonProperty("id")]
        public Guid Id { set; get; }
        [JsonProperty("created")]
        public DateTime Created { set; get; }
        [JsonProperty("updated")]
        public DateTime Updated { set; get; }
        [JsonProperty("userId")]
        public Guid UserId { set; get; }
        [JsonProperty("aircraftId")]
        public Guid AircraftId { set; get; }
        [JsonProperty("callsign")]
        public string Callsign { set; get; }
        [JsonProperty("server")]
        public string Server { set; get; }
        [JsonProperty("dayTime")]
        public float DayTime { set; get; }
        [JsonProperty("nightTime")]
        public float NightTime { set; get; }
        [JsonProperty("totalTime")]
        public float TotalTime { set; get; }
        [JsonProperty("landingCount")]
        public int LandingCount { set; get; }
        [JsonProperty("originAirport")]
        public string OriginAirport { set; get; }
        [JsonProperty("destinationAirport")]
        public string DestinationAirport { set; get; }
        [JsonProperty("xp")]
        public int XP { set; get; }
        [JsonProperty("violationCount")]
        public int ViolationCount { set; get; }
        /// <summary>
        /// Full violation records for this flight. ViolationCount is a separate stored number and
        /// is not computed from this list.
        /// </summary>
        [JsonProperty("violations")]
        public List<LogbookViolation> Violations { set; get; }
    }

    public class Violation
    {
        [JsonProperty("id")]
        public Guid Id { set; get; }
        [JsonProperty("flightId")]
        public Guid FlightId { set; get; }
        [JsonProperty("receiverUserId")]
        public Guid ReceiverUserId { set; get; }
        /// <summary>
        /// Nullable, so a violation may carry no creating user.
        /// </summary>
        [JsonProperty("creatorUserId")]
        public Guid? CreatorUserId { set; get; }
        [JsonProperty("level")]
        public ViolationLevel Level { set; get; }
        /// <summary>
        /// Kept as a raw nullable int rather than ViolationType, so any number in the JSON
        /// deserializes; TypeString turns it into text.
        /// </summary>
        [JsonProperty("type")]
        public int? Type { set; get; }
        [JsonProperty("created")]
        public DateTime Created { set; get; }
        /// <summary>
        /// Nullable; a null value means no expiry time is recorded.
        /// </summary>
        [JsonProperty("expires")]
        public DateTime? Expires { set; get; }
        [JsonProperty("description")]
        public string Description { set; get; }
    }

    public class LogbookViolation : Violation
    {
        [JsonProperty("creatorUsername")]
        public string CreatorUsername { set; get; }

        /// <summary>
        /// JsonIgnore keeps this computed label out of serialization in both directions.
        /// </summary>
        [JsonIgnore]
        public string TypeString
        {
            get
            {
                // A null Type becomes 0 before the cast, so a missing type is described as
                // ViolationType value 0.
                return ((ViolationType)Type.GetValueOrDefault()).GetDescription();
            }
        }
    }
}
