/*
 * Describes one flight rating in a data contract named FlightRatings, giving each member an
 * explicit wire name; every property is set-only from outside, except that Date has a private
 * getter, so other code can fill a rating but not read it back.
 */
using System;
using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract(Name = "FlightRatings")]
    public class FlightRating
    {
        private string id;
        private int type;
        private string userId;
        private string flightId;
        private double value;
        private int violationCount;
        private float penaltyRatio;
        private float bonusRatio;
        private float finalRatio;
        private string userData;

        /// <summary>
        /// The wire name is lower-case id while the property is Id; the explicit Name on each
        /// member fixes the serialized spelling whatever the property is called.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { set { id = value; } }

        /// <summary>
        /// Type has no DataMember, so under the opt-in rules of a DataContract it is left out of
        /// the serialized form.
        /// </summary>
        public int Type { set { type = value; } }

        [DataMember(Name = "UserID")]
        public string UserID { set { userId = value; } }

        [DataMember(Name = "FlightID")]
        public string FlightID { set { flightId = value; } }

        [DataMember(Name = "Value")]
        public double Value { set { this.value = value; } }

        [DataMember(Name = "Date")]
        public DateTime Date { private get; set; }

        [DataMember(Name = "ViolationCount")]
        public int ViolationCount { set { violationCount = value; } }

        [DataMember(Name = "PenaltyRatio")]
        public float PenaltyRatio { set { penaltyRatio = value; } }

        [DataMember(Name = "BonusRatio")]
        public float BonusRatio { set { bonusRatio = value; } }

        [DataMember(Name = "FinalRatio")]
        public float FinalRatio { set { finalRatio = value; } }

        [DataMember(Name = "UserData")]
        public string UserData { set { userData = value; } }
    }
}
