/*
 * Defines server-side messages: broadcast text, a statistics request and response, reports and
 * ratings about users, a ghosting violation notice, and two replay packets.
 * ServerStatisticsResponse nests per-entity EntityStats and one ServerStats record of server-wide
 * counters. The replay packet constructors set the inherited ReplayOnly flag, so any instance made
 * through them starts with it true.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract]
    public class SystemBroadcastMessage : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public string Text { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string MessageType { get; set; }
    }

    /// <summary>
    /// Has no fields, so the packet type alone carries the request.
    /// </summary>
    [ProtoContract]
    public class ServerStatisticsRequest : PacketBase
    {
    }

    /// <summary>
    /// Marked with ProtoContract only, without DataContract, unlike most packets here.
    /// </summary>
    [ProtoContract]
    public class ServerStatisticsResponse : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public EntityStats[] EntityStats { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public ServerStats ServerStats { get; set; }
    }

    [ProtoContract]
    public class ServerStats
    {
        /// <summary>
        /// Holds one count for each operating-system platform, keyed by the System.PlatformID
        /// enumeration.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Dictionary<PlatformID, int> UserCount { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int ConnectionsCount { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public int KickedUsersCount { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public int AcceptedUsersCount { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public int RemovedUsersCount { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public int WeatherRequestCount { get; set; }
    }

    [DataContract]
    [ProtoContract]
    public class ViolationGhostingMessage : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public Guid ID { get; set; }
    }

    [DataContract]
    [ProtoContract]
    public class UserReportingMessage : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public Guid ReportedUserID { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public Guid InitiatorID { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public bool Immediate { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public double GhostingTime { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public string InitiatorName { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public string Description { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public int ReportType { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public string[] Groups { get; set; }
    }

    [DataContract]
    [ProtoContract]
    public class UserRatingMessage : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public Guid RatedUserID { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public Guid InitiatorID { get; set; }

        /// <summary>
        /// Rating is a plain int, and this class checks no range for it.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public int Rating { get; set; }
    }

    [DataContract]
    [ProtoContract]
    public class ReplayWarningMessage : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public string Message { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int MessageType { get; set; }
        /// <summary>
        /// Tag 6 follows tag 2 directly; fields are matched by tag number, so the gap has no effect
        /// on decoding.
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public string Description { get; set; }


        public ReplayWarningMessage() : base()
        {
            // Every warning made through this constructor starts with the inherited ReplayOnly
            // flag set.
            ReplayOnly = true;
        }
    }

    [DataContract]
    [ProtoContract]
    public class ReplayEvent : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public string Message { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public ReplayEventType Type { get; set; }

        public ReplayEvent() : base()
        {
            // As with ReplayWarningMessage, every instance built here starts with ReplayOnly set.
            ReplayOnly = true;
        }
    }
}
