/*
 * Holds one recorded flight as a data contract. Its seven DataMember properties have no Name or
 * Order set, so each is serialized under its own property name, alphabetically from AircraftID and
 * AirportFrom through to PlatformID.
 */
using System;
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class FlightDataContract
    {
        private PlatformID _PlatformID;
        [DataMember]
        public PlatformID PlatformID
        {
            set { }
        }

        private int _LandingCount;	
        [DataMember]
        public int LandingCount
        {
            set { }
        }

        private int _FlightTime;
        [DataMember]
        public int FlightTime
        {
            set { }
        }

        /// <summary>
        /// FlightTimeString has no DataMember attribute, so it is not part of the contract; the int
        /// FlightTime is the serialized member.
        /// </summary>
        public string FlightTimeString { get; }

        private DateTimeOffset _Date;
        [DataMember]
        public DateTimeOffset Date
        {
            set { }
        }

        private string _AirportTo;
        [DataMember]
        public string AirportTo
        {
            set { }	
        }

        private string _AirportFrom;
        [DataMember]
        public string AirportFrom
        {
            set { }
        }

        private int _AircraftID;
        [DataMember]
        public int AircraftID
        {
            set { }	
        }
    }
}
