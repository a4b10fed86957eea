using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    ///  Represents a packet signaling a successful
    ///  and accepted connection.
    /// </summary>
    [DataContract, ProtoContract]
    public class WelcomePacket : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public string ProtocolVersion { get; set; }
        /// <summary>
        /// Count of connected users at the moment the connection was accepted.
        /// </summary>
        [DataMember, ProtoMember(2)]
        public int ConnectedUserCount { get; set; }
    }
}
