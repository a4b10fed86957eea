/*
 * Packet carrying a replay event's text and ReplayEventType. Both getters are private, so outside
 * code only sets them.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract, ProtoContract]
    public class ReplayEvent : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public string Message { private get; set; }
        [DataMember, ProtoMember(2)]
        public ReplayEventType Type { private get; set; }
    }
}
