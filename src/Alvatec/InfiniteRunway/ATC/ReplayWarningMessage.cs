/*
 * Packet carrying warning text, a numeric type and a description. Outside code can set these
 * values but cannot read them.
 */
using Lidgren.Network;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract, ProtoContract]
    public class ReplayWarningMessage : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public string Message { private get; set; }
        [DataMember, ProtoMember(2)]
        public int MessageType { private get; set; }
        /// <summary>
        /// The tag jumps from 2 to 6. Gaps are legal in protobuf, but renumbering it breaks
        /// compatibility with existing serialized data.
        /// </summary>
        [DataMember, ProtoMember(6)]
        public string Description { private get; set; }
    }
}
