using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Represents a low or high end of a runway</summary>
    [DataContract, ProtoContract]
    public enum RunwayEnd
    {
        /// <summary>High end named as, i.e. 9 for end 09</summary>
        [EnumMember, ProtoEnum]
        High,

        /// <summary>Low end named, i.e. 27 for end 27</summary>
        [EnumMember, ProtoEnum]
        Low
    }
}
