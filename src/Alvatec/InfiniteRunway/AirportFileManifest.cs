/*
 * Describes one uploaded airport package as read from or written to JSON, mapping lowercase JSON
 * keys onto properties through Newtonsoft attributes.
 */
using System;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway
{
    public class AirportFileManifest
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("url")]
        public Uri Url { get; set; }

        [JsonProperty("userId")]
        public Guid UserId { get; set; }

        [JsonProperty("username")]
        public string UploaderUsername { get; set; }

        /// <summary>
        /// Without a JsonProperty attribute, Newtonsoft does not use the internal setter when
        /// deserializing, so only code in this assembly assigns it.
        /// </summary>
        public DateTime Date { get; internal set; }

        /// <summary>
        /// The attribute lets Newtonsoft fill this from "uploaded" despite the internal setter.
        /// </summary>
        [JsonProperty("uploaded")]
        public DateTime LastUploaded { get; internal set; }

        public string Status { get; internal set; }

        [JsonProperty("changelog")]
        public string Changelog { get; set; }

        /// <summary>
        /// The JSON key "status" binds here, not to the Status string.
        /// </summary>
        [JsonProperty("status")]
        public AirportPackageStatus PackageStatus { get; set; }
        public override string ToString()
        {
            return $"{Name} - {Changelog}";
        }
    }
}
