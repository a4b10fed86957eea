/*
 * Carries a ping packet with a priority flag, a time value and an index, serialized through both
 * DataContract and protobuf-net attributes.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract]
    public class Ping : PacketBase
    {
        public static int InstanceCount { get; set; }

        [DataMember]
        [ProtoMember(1)]
        public bool HighPriority { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public long Time { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public int Index { get; set; }
    }
}
