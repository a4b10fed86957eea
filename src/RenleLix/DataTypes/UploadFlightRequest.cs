/*
 * Request to upload one flight on top of RequestBase, carrying much the same data as
 * FlightDataContract, with Time in place of Date and no PlatformID.
 */
using System;
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class UploadFlightRequest : RequestBase
    {
        private string _AirportFrom;
        [DataMember]
        public string AirportFrom
        {
            set{}
        }

        private string _AirportTo;
        [DataMember]
        public string AirportTo
        {
            set{}
        }

        private int _FlightTime;
        [DataMember]
        public int FlightTime
        {
            set{}	
        }

        private int _LandingCount;
        [DataMember]
        public int LandingCount
        {
            set {}
        }

        /// <summary>
        /// Time is a DateTimeOffset, so the serialized value keeps its offset from UTC along with
        /// the clock time.
        /// </summary>
        private DateTimeOffset _Time;
        [DataMember]
        public DateTimeOffset Time
        {
            set {}	
        }

        private int _AircraftID;
        [DataMember]
        public int AircraftID
        {
            set {}	
        }
    }
}
