/*
 * One score entry as a data contract, serializing three double scores, a username and a country
 * code; renaming any of these properties changes the element name other parties read.
 */
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class ScoreItem
    {
        private double _Score1;
        [DataMember]
        public double Score1
        {
            set { }
        }

        private double _Score2;
        [DataMember]
        public double Score2
        {
            set { }
        }

        private double _Score3;
        [DataMember]
        public double Score3
        {
            set { }
        }

        private string _Username;
        [DataMember]
        public string Username
        {
            set { }
        }

        private string _CountryCode;
        [DataMember]
        public string CountryCode
        {
            set { }
        }

        /// <summary>
        /// FlightTime has no DataMember attribute, so it stays out of the serialized entry.
        /// </summary>
        public string FlightTime { get; }
    }
}
