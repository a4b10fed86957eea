using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    ///  Represents an array of raw position reports as a packet
    ///  that can be sent over the network.
    /// </summary>
// ReSharper disable once UnusedMember.Global
    [DataContract, ProtoContract]
    public class RawPositionReportList : PacketBase
    {
        /// <summary>
        /// Each inner array holds one report already in byte form, so it is not re-encoded per
        /// report.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public byte[][] Reports { get; set; }
        /// <summary>
        /// Ignored fields stay local and are never sent, so a receiver always sees their defaults.
        /// </summary>
        [IgnoreDataMember, ProtoIgnore]
        public int RangeChunkIndex { get; set; }
        [IgnoreDataMember, ProtoIgnore]
        public DeliveryMethod DeliveryMethod { get; set; }
    }
}
