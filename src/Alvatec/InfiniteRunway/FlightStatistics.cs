/*
 * Serializable record of the player's earned achievement ids, logbook entries and total flight
 * time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The player's flights and achievements, kept with the settings.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class FlightStatistics
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public List<Guid> Achievements { get; set; } = new List<Guid>();

        /// <summary>
        /// This property has no ProtoMember, so protobuf serialization leaves the logbook out while
        /// the data-contract serializer includes it.
        /// </summary>
        [DataMember]
        public List<LogbookEntry> LogbookEntries { get; set; } = new List<LogbookEntry>();

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public TimeSpan TotalFlightTime { get; set; }
    }
}
