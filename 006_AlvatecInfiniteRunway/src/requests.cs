using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Sign-in payload. Which of token, receipt or purchase the server uses depends on LoginMethod.
    /// </summary>
    [DataContract]
    public class LoginRequest
    {
        [DataMember]
        public AuthProvider LoginMethod { private get; set; }
        [DataMember]
        public string SocialAccessToken { private get; set; }
        [DataMember]
        public string Receipt { private get; set; }
        [DataMember]
        public Purchase Purchase { private get; set; }
        public LoginRequest()
        {
        }
    }

    [DataContract]
    public class Purchase
    {
        [DataMember(Name = "transactionId")]
        public string TransactionId { private get; set; }
        [DataMember(Name = "productId")]
        public string ProductId { private get; set; }
        /// <summary>
        /// Only used locally and never serialized, so the server never receives the purchase time.
        /// </summary>
        [IgnoreDataMember]
        public DateTime PurchaseTime { private get; set; }
        public Purchase()
        {
        }
    }

    [DataContract]
    public class RefreshRequest
    {
        [DataMember]
        public string RefreshToken { private get; set; }
        /// <summary>
        /// The ignored members below stay local to the client and are never sent with the refresh
        /// token.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string UserId { private get; set; }
        [System.Runtime.Serialization.IgnoreDataMember]
        public ErrorCode Status { private get; set; }
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool CreateNewRefreshToken { private get; set; }
        public RefreshRequest()
        {
        }
    }

    /// <summary>
    /// This class has no DataContract attribute, unlike its siblings, so its members are not
    /// governed by data-contract opt-in.
    /// </summary>
    public class UserUpdateRequest
    {
        [DataMember(Name = "callsign")]
        public string Callsign { private get; set; }
        public bool? ShowUsernameInGame { private get; set; }
        public UserUpdateRequest()
        {
        }
    }
}
