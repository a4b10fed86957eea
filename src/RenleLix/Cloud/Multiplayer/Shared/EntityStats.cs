using RenleLix.Cloud.Multiplayer.Shared;
using System;
using ProtoBuf;
namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// Holds stats pertinent to an entity
    /// </summary>
    [ProtoContract]
    public class EntityStats
    {
        /// <summary>
        /// The Unique ID given to this user
        /// </summary>
        [ProtoMember(1)]
        public Guid ID
        { get; set; }

        /// <summary>
        /// The Name given to this user
        /// </summary>
        [ProtoMember(2)]
        public String Name { get; set; }

        /// <summary>
        /// The total number of packets received from this user
        /// </summary>
        [ProtoMember(3)]
        public int TotalPacketsReceived
        { get; set; }

        /// <summary>
        /// The total number of packets sent to this user
        /// </summary>
        [ProtoMember(4)]
        public int TotalPacketsSent
        { get; set; }

        /// <summary>
        /// The time of the last packet received
        /// </summary>
        [ProtoMember(5)]
        public DateTime LastPacketReceived { get; set; }

        /// <summary>
        /// The time of the last packet sent
        /// </summary>
        [ProtoMember(6)]
        public DateTime LastPacketSent { get; set; }

        /// <summary>
        /// The time of the last position report received
        /// </summary>
        [ProtoMember(7)]
        public DateTime LastPositionReportReceived { get; set; }

        /// <summary>
        /// The time of the last position report sent
        /// </summary>
        [ProtoMember(8)]
        public DateTime LastPositionReportSent
        { get; set; }

        /// <summary>
        /// A holder of the airplanes sent to this entity.
        /// </summary>
        [ProtoMember(9)]
        public WorldEntity[] AirplanesSent
        { get; set; }

        /// <summary>
        /// The user's airplane's information
        /// </summary>
        [ProtoMember(10)]
        public WorldEntity Entity
        { get; set; }

        /// <summary>
        /// The IP address of the user
        /// </summary>
        [ProtoMember(11)]
        public String IPAddress { get; set; }

        /// <summary>
        /// Starts AirplanesSent as an empty array, so a new instance never has a null list of
        /// airplanes sent.
        /// </summary>
        public EntityStats()
        {
            AirplanesSent = Array.Empty<WorldEntity>();
        }

        public EntityStats(EntityStats entityStats)
        {
            // Arrays are reference types, so the copy and the source share one AirplanesSent
            // array; changes to its elements show in both.
            AirplanesSent = entityStats.AirplanesSent;
            // Entity is assigned by reference, so both instances point at the same WorldEntity.
            Entity = entityStats.Entity;
            LastPacketReceived = entityStats.LastPacketReceived;
            LastPacketSent = entityStats.LastPacketSent;
            LastPositionReportReceived = entityStats.LastPositionReportReceived;
            LastPositionReportSent = entityStats.LastPositionReportSent;
            TotalPacketsReceived = entityStats.TotalPacketsReceived;
            TotalPacketsSent = entityStats.TotalPacketsSent;
            IPAddress = entityStats.IPAddress;
            ID = entityStats.ID;
            Name = entityStats.Name;
        }

    }
}
