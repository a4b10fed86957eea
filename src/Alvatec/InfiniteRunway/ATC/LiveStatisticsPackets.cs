/*
 * Carries a request for live statistics and a response holding per-aircraft position timings in
 * parallel arrays, where AircraftIDs[i] pairs with element i of each timing array. After a
 * response is received, Build must run before GetTimings, because Build creates the ID-to-index
 * lookup that GetTimings reads; without it every lookup yields DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract]
    public class LiveStatisticsRequest : PacketBase
    {
        public static int InstanceCount { get; set; }

        [DataMember]
        [ProtoMember(1)]
        public bool HighPriority { get; set; }
    }

    [DataContract]
    [ProtoContract]
    public class LiveStatisticsResponse : PacketBase
    {
        /// <summary>
        /// Not serialized. Build takes it from the static PacketCount shared by all instances, so
        /// the first built response gets 0 and the next gets 1.
        /// </summary>
        public int PacketIndex { get; set; }

        public static int PacketCount;

        [DataMember]
        [ProtoMember(2)]
        public string[] AircraftIDs { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public long[] LastPositionReceivedFromPlaneTimes { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public long[] LastPositionSentToAdminTimes { get; set; }

        Dictionary<string, int> indices;

        public LiveStatisticsResponse() : base()
        {
            // This stamp and the timing values are Windows file times in UTC, which GetTimings
            // reads back with DateTime.FromFileTimeUtc.
            TimeStamp = DateTime.UtcNow.ToFileTimeUtc();
        }

        public void GetTimings(string entityID, out DateTime lastPositionSent, out DateTime lastPositionReceived)
        {
            int index;
            // Both timing arrays must be at least as long as AircraftIDs, or indexing them throws.
            if (indices != null && indices.TryGetValue(entityID, out index))
            {
                lastPositionReceived = DateTime.FromFileTimeUtc(LastPositionReceivedFromPlaneTimes[index]);
                lastPositionSent = DateTime.FromFileTimeUtc(LastPositionSentToAdminTimes[index]);
            }
            else
            {
                lastPositionReceived = DateTime.MinValue;
                lastPositionSent = DateTime.MinValue;
            }
        }

        public void Build()
        {
            PacketIndex = PacketCount;
            PacketCount++;
            indices = new Dictionary<string, int>();
            if (AircraftIDs == null)
                return;
            for (int index = 0; index < AircraftIDs.Length; index++)
            {
                // A duplicated ID maps to its last position.
                indices[AircraftIDs[index]] = index;
            }
        }
    }
}
