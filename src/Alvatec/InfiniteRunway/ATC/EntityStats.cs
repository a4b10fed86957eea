/*
 * Carries per-entity network statistics as a protobuf contract: an identity, packet counts in each
 * direction, when the last packets and position reports went each way, the airplanes last sent,
 * the entity itself, and an address string. Members 1 through 11 fix the wire layout, so
 * renumbering or reusing a number breaks reading data that was written earlier.
 */
using System;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    public class EntityStats
    {
        public EntityStats()
        {
        }
        public EntityStats(EntityStats entityStats)
        {
            // Copy Ctor
        }

        private Guid id;
        private string name;
        /// <summary>
        /// The counters are plain ints with no checks, so the code here never resets or limits
        /// them.
        /// </summary>
        private int totalPacketsReceived;
        private int totalPacketsSent;

        [ProtoMember(1)]
        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }
        [ProtoMember(2)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        [ProtoMember(3)]
        public int TotalPacketsReceived
        {
            get { return totalPacketsReceived; }
            set { totalPacketsReceived = value; }
        }

        [ProtoMember(4)]
        public int TotalPacketsSent
        {
            get { return totalPacketsSent; }
            set { totalPacketsSent = value; }
        }

        /// <summary>
        /// Until assigned, these DateTime properties hold DateTime.MinValue.
        /// </summary>
        [ProtoMember(5)]
        public DateTime LastPacketReceived
        {
            get;
            set;
        }
        [ProtoMember(6)]
        public DateTime LastPacketSent
        {
            get;
            set;
        }
        [ProtoMember(7)]
        public DateTime LastPositionReportReceived
        {
            get;
            set;
        }
        [ProtoMember(8)]
        public DateTime LastPositionReportSent
        {
            get;
            set;
        }
       
        /// <summary>
        /// Each array element is written as repeated field 9.
        /// </summary>
        [ProtoMember(9)]
        public WorldEntity[] AirplanesSent
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the entity whose statistics these are. It is serialized as nested member 10.
        /// </summary>
        [ProtoMember(10)]
        public WorldEntity Entity
        {
            get;
            set;
        }

        private string ip;

        /// <summary>
        /// Stored as a plain string with no format check.
        /// </summary>
        [ProtoMember(11)]
        public string IPAddress
        {
            get { return ip; }
            set { ip = value; }
        }


    }
}
