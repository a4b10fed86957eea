/*
 * Serializable request that names a user, a session and a System.Version, each marked as a data
 * member.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class NotamsRequest
    {
        [DataMember]
        public Guid UserID { set; get; }

        [DataMember]
        public Version Version { set; get; }

        [DataMember]
        public Guid SessionID { set; get; }
    }
}
