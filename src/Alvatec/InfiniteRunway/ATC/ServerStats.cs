/*
 * Holds a snapshot of server counters serialized with protobuf-net. It is not a PacketBase. Every
 * getter is private, so outside code can only set these values.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    ///  A snapshot of statistics about the server.
    /// </summary>
    [ProtoContract]
    public class ServerStats
    {
        /// <summary>
        /// Users are counted per PlatformID, the .NET operating-system enum. protobuf-net writes
        /// the dictionary as repeated key-value entries.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public Dictionary<PlatformID, int> UserCount { set; private get; }
        [DataMember, ProtoMember(2)]
        public int ConnectionsCount { set; private get; }
        [DataMember, ProtoMember(3)]
        public int KickedUsersCount { set; private get; }
        [DataMember, ProtoMember(4)]
        public int AcceptedUsersCount { set; private get; }
        [DataMember, ProtoMember(5)]
        public int RemovedUsersCount { set; private get; }
        [DataMember, ProtoMember(6)]
        public int WeatherRequestCount { set; private get; }
    }
}
