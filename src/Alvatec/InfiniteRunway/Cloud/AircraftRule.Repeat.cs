/*
 * Holds a minimum value for one aircraft class, filled in by data-contract deserialization through
 * write-only setters that store into private fields.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class AircraftRule
    {
        AircraftClass _class;
        float _minValue;
        [DataMember(Name = "class")]
        public AircraftClass Class { set { this._class = value; } }
        [DataMember(Name = "minValue")]
        public float MinValue { set { this._minValue = value; } }
    }
}
