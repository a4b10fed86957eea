/*
 * Holds the limits tied to one controller rating: each write-only property stores its value in its
 * matching private field, and those fields are the only place the values are kept.
 */
using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Limits tied to a controller rating. Every property is write-only: values land in private
    /// fields that only this class can read.
    /// </summary>
    public class ATCControllerRule
    {
        private int atcRating;
        private AirportClassification maxClass;
        /// <summary>
        /// The array reference is stored as given, so later changes made through the caller's array
        /// show up here, and a null assignment leaves the field null.
        /// </summary>
        private ATCEntityType[] allowedEntityTypes;
        private int maxRunways;
        private bool disableFacilityLimits;
        private bool canHardGhost;
        private bool canSoftGhost;

        /// <summary>
        /// Each setter only stores its value with no range check, so a negative rating or runway
        /// count is kept as given.
        /// </summary>
        [DataMember]
        public int ATCRating { set { atcRating = value; } }

        [DataMember]
        public AirportClassification MaxClass { set { maxClass = value; } }

        [DataMember]
        public ATCEntityType[] AllowedEntityTypes { set { allowedEntityTypes = value; } }

        [DataMember]
        public int MaxRunways { set { maxRunways = value; } }

        [DataMember]
        public bool DisableFacilityLimits { set { disableFacilityLimits = value; } }

        [DataMember]
        public bool CanHardGhost { set { canHardGhost = value; } }

        [DataMember]
        public bool CanSoftGhost { set { canSoftGhost = value; } }
    }
}
