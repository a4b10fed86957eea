/*
 * Light categories for definitions, serialized by name through DataContract and EnumMember.
 * NavLights is 0 and the default.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Core
{
    [DataContract]
    public enum LightDefinitionType
    {
        [EnumMember]
        NavLights,
        [EnumMember]
        Beacon,
        [EnumMember]
        Strobe,
        [EnumMember]
        LandingLight,
        [EnumMember]
        TaxiLight,
    }
}
