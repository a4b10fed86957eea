using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Carries both DataContract and ProtoContract, so it is used by both serializers. Protobuf
    /// stores the numeric value, so members keep their order to stay compatible. Clear is zero and
    /// is the default.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public enum CloudCoverage
    {
        /// <summary>
        /// Clear skies
        /// </summary>
        [EnumMember, ProtoEnum]
        Clear,
        /// <summary>
        /// Cloud coverage of 1 to 2 oktas
        /// </summary>
        [EnumMember, ProtoEnum]
        Few,
        /// <summary>
        /// Cloud coverage of 3 to 5 oktas
        /// </summary>
        [EnumMember, ProtoEnum]
        Scattered,
        /// <summary>
        /// Cloud coverage of 6 to 7 oktas
        /// </summary>
        [EnumMember, ProtoEnum]
        Broken,
        /// <summary>
        /// Solid cloud coverage
        /// </summary>
        [EnumMember, ProtoEnum]
        Overcast,


    }
}
