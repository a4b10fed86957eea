/*
 * Access kinds of a session, serialized by name. GlobalPool is 0 and the default.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum SessionType
    {
        [EnumMember]
        GlobalPool,
        [EnumMember]
        Restricted,
        [EnumMember]
        Private,
        [EnumMember]
        Test
    }
}
