/*
 * Holds one ATC rule (name, scale, time, enabled flag) filled in by data-contract deserialization.
 * Each property is write-only, so the values go into the private fields and nothing outside the
 * class can read them back.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class ATCRule
    {
        string _name;
        float _scale;
        float _time;
        bool _enabled;
        [DataMember(Name = "name")]
        public string Name { set { this._name = value; } }
        [DataMember(Name = "scale")]
        public float Scale { set { this._scale = value; } }
        [DataMember(Name = "time")]
        public float Time { set { this._time = value; } }
        [DataMember(Name = "enabled")]
        public bool Enabled { set { this._enabled = value; } }
    }
}
