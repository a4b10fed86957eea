/*
 * Request objects for login, token refresh and user updates. The login request bundles the auth
 * provider, a social access token, a receipt and a Purchase.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class LoginRequest
    {
        [DataMember]
        public AuthProvider LoginMethod { get; set; }
        [DataMember]
        public string SocialAccessToken { get; set; }
        [DataMember]
        public string Receipt { get; set; }
        [DataMember]
        public Purchase Purchase { get; set; }
        public LoginRequest()
        {
        }
    }

    [DataContract]
    public class Purchase
    {
        [DataMember(Name = "transactionId")]
        public string TransactionId { get; set; }
        [DataMember(Name = "productId")]
        public string ProductId { get; set; }
        /// <summary>
        /// Excluded from the contract, so a Purchase is serialized with only its two ids.
        /// </summary>
        [IgnoreDataMember]
        public DateTime PurchaseTime { get; set; }
        public Purchase()
        {
        }
    }

    [DataContract]
    public class RefreshRequest
    {
        [DataMember]
        public string RefreshToken { get; set; }
        /// <summary>
        /// UserId, Status and CreateNewRefreshToken are excluded from the contract, so only
        /// RefreshToken is serialized.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string UserId { get; set; }
        [System.Runtime.Serialization.IgnoreDataMember]
        public ErrorCode Status { get; set; }
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool CreateNewRefreshToken { get; set; }
        public RefreshRequest()
        {
        }
    }

    /// <summary>
    /// Unlike the other requests it has no [DataContract] attribute, and only Callsign carries an
    /// explicit member name.
    /// </summary>
    public class UserUpdateRequest
    {
        [DataMember(Name = "callsign")]
        public string Callsign { get; set; }
        /// <summary>
        /// Nullable, so leaving it unset can be told apart from false.
        /// </summary>
        public bool? ShowUsernameInGame { get; set; }
        public string Username { get; set; }
        public UserUpdateRequest()
        {
        }
    }
}
