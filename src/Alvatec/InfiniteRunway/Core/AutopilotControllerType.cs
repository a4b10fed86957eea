using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>Defines controllers the engine currently understands</summary>
    /// <remarks>Not all controllers are exposed externally, the unknown state is provided for this reason</remarks>
    [DataContract, ProtoContract]
    public enum AutopilotControllerType
    {
        /// <summary>
        /// Unknown is 0, so it is the value of any unassigned field; later members take numbers
        /// from declaration order, so new controllers must be added at the end.
        /// </summary>
        [EnumMember, ProtoEnum]
        Unknown,
        [EnumMember, ProtoEnum]
        BankAngle,
        [EnumMember, ProtoEnum]
        Heading,
        [EnumMember, ProtoEnum]
        ClimbRate,
        [EnumMember, ProtoEnum]
        Altitude,
        [EnumMember, ProtoEnum]
        Speed,
        [EnumMember, ProtoEnum]
        AirspeedClimb,
        [EnumMember, ProtoEnum]
        GlideSlope,
        [EnumMember, ProtoEnum]
        Localizer,
        [EnumMember, ProtoEnum]
        LNAV,
        [EnumMember, ProtoEnum]
        VNAV,
    }
}
