/*
 * Carries one rule keyed by an AirportClassification, with a float MinValue, a float MinStanding,
 * an AircraftClass limit and an Enabled flag, as a data contract whose properties pass straight
 * through to backing fields.
 */
using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class AirspaceRule
    {
        private AirportClassification airportClass;
        private float minValue;
        private float minStanding;
        private AircraftClass maxAirplaneClass;
        private bool enabled;

        /// <summary>
        /// With no Name given on the DataMember, the wire member takes the property name Class
        /// rather than the field name airportClass.
        /// </summary>
        [DataMember]
        public AirportClassification Class { get { return airportClass; } set { airportClass = value; } }

        [DataMember]
        public float MinValue { get { return minValue; } set { minValue = value; } }

        [DataMember]
        public float MinStanding { get { return minStanding; } set { minStanding = value; } }

        [DataMember]
        public AircraftClass MaxAirplaneClass { get { return maxAirplaneClass; } set { maxAirplaneClass = value; } }

        [DataMember]
        public bool Enabled { get { return enabled; } set { enabled = value; } }
    }
}
