/*
 * Holds one snapshot of an aircraft's state: location, altitude, yaw, pitch and bank, a timestamp,
 * velocity and acceleration on three axes, and an array of flight command values. Every property
 * is serializable through both protobuf and data contracts. The copy constructor builds a new
 * snapshot from an existing one, while the empty constructor gives serializers and callers a blank
 * instance.
 */
using System;
using System.Linq;

using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [DataContract]
    public class AirplanePosition
    {
        /// <summary>
        /// Copies each property; the command array is duplicated into a fresh array, so changing
        /// elements in one snapshot leaves the other unchanged, and a null array stays null.
        /// </summary>
        public AirplanePosition(AirplanePosition from)
        {
            this.Location = from.Location;
            this.Altitude = from.Altitude;
            this.Yaw = from.Yaw;
            this.Pitch = from.Pitch;
            this.Bank = from.Bank;
            this.TimeStamp = from.TimeStamp;
            this.XVelocity = from.XVelocity;
            this.YVelocity = from.YVelocity;
            this.ZVelocity = from.ZVelocity;
            this.XAcceleration = from.XAcceleration;
            this.YAcceleration = from.YAcceleration;
            this.ZAcceleration = from.ZAcceleration;
            if (from.FlightCommandStates != null)
            {
                this.FlightCommandStates = new float[from.FlightCommandStates.Length];
                Array.Copy(from.FlightCommandStates, this.FlightCommandStates, from.FlightCommandStates.Length);
            }
        }

        public AirplanePosition() { }

        /// <summary>
        /// ProtoMember numbers 1 to 13 are the wire tags, so renumbering one breaks reading data
        /// already encoded.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public Coordinate Location { get; set; }
        [DataMember]
        [ProtoMember(2)]
        public float Altitude { get; set; }
        [DataMember]
        [ProtoMember(3)]
        public float Yaw { get; set; }
        [DataMember]
        [ProtoMember(4)]
        public float Pitch { get; set; }
        [ProtoMember(5)]
        [DataMember]
        public float Bank { get; set; }
        [ProtoMember(6)]
        [DataMember]
        public long TimeStamp { get; set; }
        [DataMember]
        [ProtoMember(7)]
        public float XVelocity { get; set; }
        [ProtoMember(8)]
        [DataMember]
        public float YVelocity { get; set; }
        [DataMember]
        [ProtoMember(9)]
        public float ZVelocity { get; set; }
        [DataMember]
        [ProtoMember(10)]
        public float XAcceleration { get; set; }
        [DataMember]
        [ProtoMember(11)]
        public float YAcceleration { get; set; }
        [DataMember]
        [ProtoMember(12)]
        public float ZAcceleration { get; set; }
        /// <summary>
        /// May be null, as the copy constructor allows.
        /// </summary>
        [DataMember]
        [ProtoMember(13)]
        public float[] FlightCommandStates { get; set; }
    }
}
