/*
 * Holds notices fetched from the cloud. NotamCache pairs an array of Notam with the time it was
 * last refreshed, and Notam binds each JSON key to a property through an explicit camelCase name.
 * NotamCache has no attributes, so Json.NET writes and reads its two public properties under their
 * own names.
 */
using System;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    public class NotamCache
    {
        private Notam[] cacheNotams;

        public DateTime LastUpdated { get; set; }

        public Notam[] Notams
        {
            get { return cacheNotams; }
            set { cacheNotams = value; }
        }
    }

    public class Notam
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("updated")]
        public DateTime Updated { get; set; }

        [JsonProperty("userId")]
        public Guid UserId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("type")]
        public NotamType Type { get; set; }

        [JsonProperty("state")]
        public NotamState State { get; set; }

        /// <summary>
        /// Nullable, so a notice with no session link reads back as null rather than Guid.Empty.
        /// </summary>
        [JsonProperty("sessionId")]
        public Guid? SessionId { get; set; }

        [JsonProperty("radius")]
        public int Radius { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// The notice is shown once in a popup when the flight menu opens.
        /// </summary>
        [JsonProperty("showModal")]
        public bool ShowModal { get; set; }

        /// <summary>
        /// Returns Message unchanged, so it is null when no message was sent.
        /// </summary>
        public string FormattedModalMessage()
        {
            return Message;
        }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("icao")]
        public string ICAO { get; set; }

        /// <summary>
        /// Floor and Ceiling are nullable, so a missing or null key leaves them null rather than
        /// zero.
        /// </summary>
        [JsonProperty("floor")]
        public int? Floor { get; set; }

        [JsonProperty("ceiling")]
        public int? Ceiling { get; set; }

        /// <summary>
        /// StartTime and EndTime are not nullable, so an absent key leaves them at
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("startTime")]
        public DateTime StartTime { get; set; }

        [JsonProperty("endTime")]
        public DateTime EndTime { get; set; }
    }
}
