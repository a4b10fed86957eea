/*
 * Transport protocol of a session: TCP is 0 and the default, UDP is 1. Both are serialized by
 * name.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum SessionProtocol
    {
        [EnumMember]
        TCP,
        [EnumMember]
        UDP
    }
}
