/*
 * Serializable rule describing what an ATC controller of a given rating is allowed to do. Each
 * property maps to a camel-case JSON name through DataMember, and the class holds no logic of its
 * own.
 */
using System.Runtime.Serialization;

using Alvatec.InfiniteRunway.ATC;

using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class ATCControllerRule
    {
        [DataMember(Name = "atcRating")]
        public int ATCRating { get; set; }
        [DataMember(Name = "maxClass")]
        public AirportClassification MaxClass { get; set; }
        /// <summary>
        /// An array rather than a single value, so one rule can allow several entity types at once.
        /// </summary>
        [DataMember(Name = "allowedEntityTypes")]
        public ATCEntityType[] AllowedEntityTypes { get; set; }
        [DataMember(Name = "maxRunways")]
        public int MaxRunways { get; set; }
        [DataMember(Name = "disableFacilityLimits")]
        public bool DisableFacilityLimits { get; set; }
        /// <summary>
        /// Hard and soft ghosting are separate flags, so a rule may grant either one without the
        /// other.
        /// </summary>
        [DataMember(Name = "canHardGhost")]
        public bool CanHardGhost { get; set; }
        [DataMember(Name = "canSoftGhost")]
        public bool CanSoftGhost { get; set; }
    }
}
