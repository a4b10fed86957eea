/*
 * Holds the latitude, longitude and integer altitude of a request as a data contract; all three
 * are read-write properties over plain fields, so unset values stay zero.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class AtmosphereDataRequest
    {
        private double latitude;
        private double longitude;
        private int altitude;

        [DataMember]
        public double Latitude { get { return latitude; } set { latitude = value; } }

        [DataMember]
        public double Longitude { get { return longitude; } set { longitude = value; } }

        [DataMember]
        public int Altitude { get { return altitude; } set { altitude = value; } }
    }
}
