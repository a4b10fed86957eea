using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Pairs an aircraft class with a minimum value. Properties are write-only, so callers can only
    /// set them.
    /// </summary>
    [DataContract]
    public class AircraftRule
    {
        private AircraftClass aircraftClass;
        private float minValue;

        [DataMember]
        public AircraftClass Class { set { aircraftClass = value; } }

        [DataMember]
        public float MinValue { set { minValue = value; } }
    }
}
