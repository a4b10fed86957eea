/*
 * Packet holding one Guid under tag 1. Its getter is private, so outside code can only set it.
 */
using System;
using Lidgren.Network;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract, ProtoContract]
    public class ViolationGhostingMessage : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public Guid ID { private get; set; }
    }
}
