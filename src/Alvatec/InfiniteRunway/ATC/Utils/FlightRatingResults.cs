/*
 * Defines three data-contract records: per-flight rating results, single violations and ghosting
 * entries. Each property either passes straight through to a backing field or is an auto-property,
 * with no validation, so values are stored exactly as they are set. FlightRatingResults and
 * ViolationInfo both hold FlightID and UserID as Guids. GhostingItem holds FlightID as a string,
 * so comparing across these types needs a conversion.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC.Utils
{
    /// <summary>
    /// No DataMember gives an Order, so DataContractSerializer writes members in alphabetical
    /// order. Renaming a property changes both its element name and its position in the output.
    /// </summary>
    [DataContract]
    public class FlightRatingResults
    {
        /// <summary>
        /// Only properties marked DataMember are serialized. These backing fields are not
        /// serialized on their own.
        /// </summary>
        private Guid userID;
        private float rating;
        private float percentage;
        private int violationCount;
        private float penaltyRatio;
        private float bonusRatio;
        private int landingCount;
        private string airportFrom;
        private string airportTo;
        private Guid airplaneID;
        private int nightLandingCount;
        private int dayLandingCount;
        private Guid flightID;
        private string userData;

        [DataMember]
        public Guid UserID
        {
            get { return userID; }
            set
            {
                userID = value;
            }
        }

        /// <summary>
        /// Rating and Percentage are floats with no enforced range, so any float value, negative
        /// ones included, is stored unchanged.
        /// </summary>
        [DataMember]
        public float Rating
        {
            get { return rating; }
            set
            {
                rating = value;
            }
        }

        [DataMember]
        public float Percentage
        {
            get { return percentage; }
            set
            {
                percentage = value;
            }
        }

        /// <summary>
        /// The violation count is kept as its own number, and nothing here ties it to any list of
        /// ViolationInfo records.
        /// </summary>
        [DataMember]
        public int ViolationCount
        {
            get { return violationCount; }
            set
            {
                violationCount = value;
            }
        }


        /// <summary>
        /// The penalty and bonus ratios are stored independently, and no rule relates them to
        /// Rating.
        /// </summary>
        [DataMember]
        public float PenaltyRatio
        {
            get { return penaltyRatio; }
            set
            {
                penaltyRatio = value;
            }
        }

        [DataMember]
        public float BonusRatio
        {
            get { return bonusRatio; }
            set
            {
                bonusRatio = value;
            }
        }
        /// <summary>
        /// Nothing checks that LandingCount equals DayLandingCount plus NightLandingCount, so the
        /// three can disagree.
        /// </summary>
        [DataMember]
        public int LandingCount
        {
            get { return landingCount; }
            set
            {
                landingCount = value;
            }
        }
        /// <summary>
        /// FlightTime, DayTime and NightTime default to TimeSpan.Zero, and nothing requires DayTime
        /// plus NightTime to equal FlightTime.
        /// </summary>
        [DataMember]
        public TimeSpan FlightTime
        {
            get;
            set;
        }

        /// <summary>
        /// The airport fields are free strings, and no code or format check is applied.
        /// </summary>
        [DataMember]
        public string AirportFrom
        {
            get { return airportFrom; }
            set
            {
                airportFrom = value;
            }
        }

        [DataMember]
        public string AirportTo
        {
            get { return airportTo; }
            set
            {
                airportTo = value;
            }
        }

        [DataMember]
        public Guid AirplaneID
        {
            get { return airplaneID; }
            set
            {
                airplaneID = value;
            }
        }

        [DataMember]
        public TimeSpan DayTime
        {
            get;
            set;
        }

        [DataMember]
        public TimeSpan NightTime
        {
            get;
            set;
        }

        /// <summary>
        /// This setter does not convert the value, so callers must assign a UTC value for the name
        /// to hold.
        /// </summary>
        [DataMember]
        public DateTime DateUTC
        {
            get;
            set;
        }

        [DataMember]
        public int NightLandingCount
        {
            get { return nightLandingCount; }
            set
            {
                nightLandingCount = value;
            }
        }

        [DataMember]
        public int DayLandingCount
        {
            get { return dayLandingCount; }
            set
            {
                dayLandingCount = value;
            }
        }

        /// <summary>
        /// FlightTimeString, PenaltyPercentageString and ReputationString have no DataMember
        /// attribute, so they are left out of serialization.
        /// </summary>
        public string FlightTimeString
        {
            get;
        }
        public string PenaltyPercentageString
        {
            get;
        }
        public string ReputationString
        {
            get;
        }

        [DataMember]
        public Guid FlightID
        {
            get { return flightID; }
            set
            {
                flightID = value;
            }
        }

        /// <summary>
        /// A free-form string that is stored and serialized as given.
        /// </summary>
        [DataMember]
        public string UserData
        {
            get { return userData; }
            set
            {
                userData = value;
            }
        }
        
    }


    /// <summary>
    /// Holds one violation record: two floats, an integer type code, and the IDs of the flight and
    /// user it belongs to.
    /// </summary>
    [DataContract]
    public class ViolationInfo
    {
        private float value;
        private float multiplier;
        private int type;
        private Guid flightID;
        private Guid userID;

        [DataMember]
        public float Value
        {
            get { return this.value; }
            set
            {
                // The backing field is also called value, so this.value is needed to tell it apart
                // from the setter's implicit value parameter.
                this.value = value;
            }
        }

        [DataMember]
        public float Multiplier
        {
            get { return multiplier; }
            set
            {
                multiplier = value;
            }
        }

        /// <summary>
        /// Stored as a raw int. No enum or range check restricts which codes are accepted.
        /// </summary>
        [DataMember]
        public int Type
        {
            get { return type; }
            set
            {
                type = value;
            }
        }

        [DataMember]
        public Guid FlightID
        {
            get { return flightID; }
            set
            {
                flightID = value;
            }
        }

        [DataMember]
        public Guid UserID
        {
            get { return userID; }
            set
            {
                userID = value;
            }
        }

    }

    /// <summary>
    /// Records one dated ghosting entry with controller and reason strings, tied to a flight by a
    /// string ID.
    /// </summary>
    [DataContract]
    public class GhostingItem
    {
        private DateTimeOffset date;
        private string controller;
        private string reason;
        private string flightID;

        /// <summary>
        /// A DateTimeOffset keeps its UTC offset with the date, so entries made in different zones
        /// still compare by the same instant.
        /// </summary>
        [DataMember]
        public DateTimeOffset Date
        {
            get { return date; }
            set
            {
                date = value;
            }
        }
        [DataMember]
        public string Controller
        {
            get { return controller; }
            set
            {
                controller = value;
            }
        }
        [DataMember]
        public string Reason
        {
            get { return reason; }
            set
            {
                reason = value;
            }
        }

        /// <summary>
        /// Stored as a string with no format check. Matching it to a Guid FlightID needs a parse or
        /// ToString.
        /// </summary>
        [DataMember]
        public string FlightID
        {
            get { return flightID; }
            set
            {
                flightID = value;
            }
        }
    }
}
