/*
 * Describes one crash report for Json.NET, with each property mapped to the camel-case JSON name
 * in its JsonProperty attribute.
 */
using System;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    public class CrashReport
    {
        [JsonProperty("id")]
        public Guid Id { set; get; }

        [JsonProperty("created")]
        public DateTime Created { set; get; }

        /// <summary>
        /// Nullable, so a report can carry no user; a JSON null gives null here rather than an
        /// empty Guid.
        /// </summary>
        [JsonProperty("userId")]
        public Guid? UserId { set; get; }

        [JsonProperty("version")]
        public string Version { set; get; }

        [JsonProperty("message")]
        public string Message { set; get; }

        [JsonProperty("lastLog")]
        public string LastLog { set; get; }

        [JsonProperty("device")]
        public string Device { set; get; }
    }
}
