using Newtonsoft.Json;
using System;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// This class is used to report a flight's position to the server.
    /// </summary>
    public class FlightPositionReport
    {
        /// <summary>
        /// Local flags kept out of the JSON; by default a report is the aircraft's own position,
        /// not the destination.
        /// </summary>
        [JsonIgnore]
        public bool IsAirplanePosition { get; set; } = true;

        [JsonIgnore]
        public bool IsDestination { get; set; } = false;

        [JsonProperty("latitude")]
        public float Latitude { get; set; }

        [JsonProperty("longitude")]
        public float Longitude { get; set; }

        /// <summary>
        /// Serialized by Json.NET, so DateTime Kind decides whether a zone offset is written.
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; set; }
    }
}
