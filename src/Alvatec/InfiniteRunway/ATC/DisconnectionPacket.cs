using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    ///  Represents a packet signaling a connection that needs to be
    ///  shutdown.
    /// </summary>
    [DataContract, ProtoContract]
    public class DisconnectionPacket : PacketBase
    {
        /// <summary>
        /// Reason and Message travel together; Message is free text beside the enumerated reason.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public DisconnectionReason Reason { get; set; }
        [DataMember, ProtoMember(2)]
        public string Message { get; set; }
    }
}
