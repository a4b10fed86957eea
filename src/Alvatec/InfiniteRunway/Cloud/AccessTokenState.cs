using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
	/// <summary>States for an access token</summary>
    [DataContract]
	public enum AccessTokenState
	{
        /// <summary>Token is ok</summary>
        [EnumMember]
        OK = 0,

        /// <summary>Token is invalid (probably expired)</summary>
        [EnumMember]
        Invalid = 1,

        /// <summary>Token is unknown</summary>
        [EnumMember]
        Unknown = 2,

        /// <summary>No connection to database</summary>
        [EnumMember]
        ConnectionError = 3,

        /// <summary>No token provided</summary>
        [EnumMember]
        NoToken = 4
	}
}
