/*
 * Holds one controller frequency record: who opened it, their rating, start time and the world
 * entity it sits on, plus facility, type and position values. Only the six members with DataMember
 * and ProtoMember attributes are serialized, numbered 1 to 6. AtcType and Name fall back to
 * derived values when nothing has been assigned to them.
 */
using System;
using System.Runtime.Serialization;
using Lidgren.Network;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract()]
    public partial class ATCFrequencyInfo
    {
        private Guid _frequencyId;
        private Guid _userId;
        private string _username;
        private float _rating;
        private WorldEntity _entity;
        private string _facilityCode;
        private ATCEntityType _type;
        private double _longitude;
        private double _latitude;

        [DataMember]
        [ProtoMember(1)]
        public Guid FrequencyID
        {
            get { return _frequencyId; }
            set { _frequencyId = value; }
        }
        [DataMember]
        [ProtoMember(2)]
        public Guid UserID
        {
            get { return _userId; }
            set { _userId = value; }
        }
        [DataMember]
        [ProtoMember(3)]
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }
        [DataMember]
        [ProtoMember(4)]
        public DateTime StartTimeUTC { get; set; }
        [DataMember]
        [ProtoMember(5)]
        public float Rating
        {
            get { return _rating; }
            set { _rating = value; }
        }
        [DataMember]
        [ProtoMember(6)]
        public WorldEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }

        /// <summary>
        /// FacilityCode, Type, Longitude and Latitude have no DataMember or ProtoMember attribute,
        /// so neither serialized form carries them.
        /// </summary>
        public string FacilityCode
        {
            get { return _facilityCode; }
            set { _facilityCode = value; }
        }
        public ATCEntityType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// An assigned value wins. Otherwise the Type enum name is upper-cased with the invariant
        /// culture, so the result does not change with the machine's locale.
        /// </summary>
        public string AtcType { get => atcType ?? _type.ToString().ToUpperInvariant(); set => atcType = value; }
        /// <summary>
        /// Returns the assigned name if there is one, else the entity's name. With neither set and
        /// a null Entity, the null-conditional yields null rather than throwing.
        /// </summary>
        public string Name { get => name ?? _entity?.Name; set => name = value; }
        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }
        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }
    }
}
