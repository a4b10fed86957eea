/*
 * Describes one rule violation in a data contract named RuleViolations, linking a user ID and
 * flight ID to an integer type, a value, a standing hit, a date and user data; all properties are
 * set-only from outside.
 */
using System;
using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract(Name = "RuleViolations")]
    public class RuleViolation
    {
        private string id;
        private int type;
        private string userId;
        private string flightId;
        private double value;
        private double standingHit;
        private string userData;

        [DataMember(Name = "id")]
        public string Id { set { id = value; } }

        [DataMember(Name = "Type")]
        public int Type { set { type = value; } }

        [DataMember(Name = "UserID")]
        public string UserID { set { userId = value; } }

        [DataMember(Name = "FlightID")]
        public string FlightID { set { flightId = value; } }

        [DataMember(Name = "Value")]
        public double Value { set { this.value = value; } }

        [DataMember(Name = "StandingHit")]
        public double StandingHit { set { standingHit = value; } }

        /// <summary>
        /// Only this class can read Date back; when never set it holds DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "Date")]
        public DateTime Date { private get; set; }

        [DataMember(Name = "UserData")]
        public string UserData { set { userData = value; } }
    }
}
