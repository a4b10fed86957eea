using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Named rule with scale, standing hit and time. Members missing from a payload stay at their
    /// defaults: null Name, zero floats, false Enabled.
    /// </summary>
    [DataContract]
    public class ATCRule
    {
        private string name;
        private float scale;
        private float standingHit;
        private float time;
        private bool enabled;

        [DataMember]
        public string Name { set { name = value; } }

        [DataMember]
        public float Scale { set { scale = value; } }

        [DataMember]
        public float StandingHit { set { standingHit = value; } }

        [DataMember]
        public float Time { set { time = value; } }

        [DataMember]
        public bool Enabled { set { enabled = value; } }
    }
}
