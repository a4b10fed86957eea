/*
 * Packet batching PositionReport objects into one array, sent as protobuf field 1.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract, ProtoContract]
    public class PositionReportList : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public PositionReport[] Reports { get; set; }
    }
}
