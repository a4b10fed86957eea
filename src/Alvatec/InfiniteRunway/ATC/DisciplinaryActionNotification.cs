/*
 * Carries a disciplinary action as a packet. Its four publicly readable fields serialize under
 * both DataContract and protobuf tags 1 to 4.
 */
using System;
using Lidgren.Network;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract, ProtoContract]
    public class DisciplinaryActionNotification : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public DisciplinaryActionType Action { get; set; }
        /// <summary>
        /// The TimeSpan is written with protobuf-net's built-in TimeSpan handling under tag 2.
        /// </summary>
        [DataMember, ProtoMember(2)]
        public TimeSpan Duration { get; set; }
        [DataMember, ProtoMember(3)]
        public string Message { get; set; }
        [DataMember, ProtoMember(4)]
        public string InitiatorName { get; set; }
    }
}
