/*
 * Carries one named rule with its Scale, StandingHit, Time and Enabled values as a data contract;
 * each property reads and writes its own backing field with no checks, so unset values stay zero,
 * false or null.
 */
using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class ATCRule
    {
        private string name;
        private float scale;
        private float standingHit;
        private float time;
        private bool enabled;

        [DataMember]
        public string Name { get { return name; } set { name = value; } }

        [DataMember]
        public float Scale { get { return scale; } set { scale = value; } }

        [DataMember]
        public float StandingHit { get { return standingHit; } set { standingHit = value; } }

        [DataMember]
        public float Time { get { return time; } set { time = value; } }

        [DataMember]
        public bool Enabled { get { return enabled; } set { enabled = value; } }
    }
}
