using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>Roles that a user can have</summary>
    [Flags]
    [DataContract]
    public enum Roles
    {
        /// <summary>Standard user</summary>
        [EnumMember]
        User = 1,
        /// <summary>Linked to public beta</summary>
        [EnumMember]
        PublicBeta = 1 << 1,
        /// <summary>Linked to private beta</summary>
        [EnumMember]
        PrivateBeta = 1 << 2,
        /// <summary>Forum moderator</summary>
        [EnumMember]
        Moderator = 1 << 3,
        /// <summary>Forum admin</summary>
        [EnumMember]
        Admin = 1 << 4,
    }
}
