/*
 * Holds a snapshot of world activity read from JSON, listing airports and active FIR facilities;
 * LastUpdated is ignored by JSON and must be set locally.
 */
using System;
using Alvatec;
using Alvatec.InfiniteRunway.Cloud;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    public class WorldStatus
    {
        [JsonProperty("airports")]
        public WorldStatusEntry[] Airports { set; get; }

        [JsonProperty("firs")]
        public ActiveATCFacility[] FIRs { set; get; }

        [JsonIgnore]
        public DateTime LastUpdated { set; get; }
    }
}
