/*
 * Packet in which one user reports another. It carries both Guids, the initiator's name, a
 * description, a report type, group names and ghosting details. Every getter is private, so
 * senders can set fields but cannot read them back.
 */
using System;
using Lidgren.Network;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract, ProtoContract]
    public class UserReportingMessage : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public Guid ReportedUserID { private get; set; }
        [DataMember, ProtoMember(2)]
        public Guid InitiatorID { private get; set; }
        [DataMember, ProtoMember(3)]
        public bool Immediate { private get; set; }
        [DataMember, ProtoMember(4)]
        public double GhostingTime { private get; set; }
        [DataMember, ProtoMember(5)]
        public string InitiatorName { private get; set; }
        [DataMember, ProtoMember(6)]
        public string Description { private get; set; }
        /// <summary>
        /// A plain int rather than an enum, so any value is accepted and sent unchanged.
        /// </summary>
        [DataMember, ProtoMember(7)]
        public int ReportType { private get; set; }
        /// <summary>
        /// Group names travel as a repeated string field under tag 8.
        /// </summary>
        [DataMember, ProtoMember(8)]
        public string[] Groups { private get; set; }
    }
}
