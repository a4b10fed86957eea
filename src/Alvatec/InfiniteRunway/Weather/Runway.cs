using System;


namespace Alvatec.InfiniteRunway.Weather
{
    [Serializable]	// Need for xml serialization
    public class Runway
    {
        public enum How { LessThan, Exact, GreaterThan };

        /// <summary>
        /// Exact unless a qualifier is given.
        /// </summary>
        private How m_how = How.Exact;

        public How HowTo { set { m_how = value; } }

        // Fields derived from a RUNWAY
        public string Id { get; set; }
        public LDistance Length = new LDistance();
        public string Approach { get; set; }
        public string Tendency { get; set; }

        // Fields derived from a VISIBILITY
        public LDistance MinLength = new LDistance();
        public string MinTendency { get; set; }

        // Fields derived from a VISIBILITY
        public LDistance MaxLength = new LDistance();
        public string MaxTendency { get; set; }
    }
}
