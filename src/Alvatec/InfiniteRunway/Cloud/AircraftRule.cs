/*
 * Data contract pairing an aircraft class with a float minimum; members missing from a payload
 * stay at the enum's zero value and 0.
 */
using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Pairs an aircraft class with a minimum value.
    /// </summary>
    [DataContract]
    public class AircraftRule
    {
        private AircraftClass aircraftClass;
        private float minValue;

        /// <summary>
        /// With no Name given, the wire name is the property name Class, so renaming the property
        /// breaks matching with payloads.
        /// </summary>
        [DataMember]
        public AircraftClass Class { get { return aircraftClass; } set { aircraftClass = value; } }

        [DataMember]
        public float MinValue { get { return minValue; } set { minValue = value; } }
    }
}
