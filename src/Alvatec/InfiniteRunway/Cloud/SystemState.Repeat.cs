/*
 * Overall system state, serialized by name. OK is 0 and the default.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum SystemState
    {
        [EnumMember]
        OK,
        [EnumMember]
        Maintenance,
        [EnumMember]
        Error,
    }
}
