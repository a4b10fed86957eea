/*
 * Packet listing entity Guids as one repeated protobuf field under tag 1.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract, ProtoContract]
    public class DisconnectedEntitiesList : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public Guid[] IDs { get; set; }
    }
}
