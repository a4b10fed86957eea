/*
 * Defines two serializable enums: the outcome of checking an access token, and the user roles,
 * which can be combined.
 */
using System;
using System.Runtime.Serialization;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum AccessTokenState
    {
        [EnumMember]
        OK,
        [EnumMember]
        Invalid,
        [EnumMember]
        Unknown,
        [EnumMember]
        ConnectionError,
        [EnumMember]
        NoToken,
    }

    /// <summary>
    /// Each role is a separate bit, so User | Moderator gives 9, and a role is tested with a
    /// bitwise AND.
    /// </summary>
    [Flags]
    [DataContract]
    public enum Roles : int
    {
        [EnumMember]User = 1,
        [EnumMember]PublicBeta = 2,
        [EnumMember]PrivateBeta = 4,
        [EnumMember]Moderator = 8,
        [EnumMember]Admin = 16,
    }
}
