using System;
using System.Runtime.Serialization;

using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace Alvatec.InfiniteRunway.Cloud {
    /// <summary>
    /// This is a copy of the information that can be used to build an access token
    /// across the different entities providing oAuth authentication
    /// This was defined for facebook but maitain the same structure here
    /// </summary>
    [DataContract]
    public class oAuthAccessTokenInfo {
        /// <summary>
        /// Snake_case names follow the OAuth token response format.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set;}

        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }
    
        [DataMember(Name = "expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// This has no explicit name, so it serializes as "RequestTimeUtc" and is set on the client
        /// side.
        /// </summary>
        [DataMember]
        public DateTime RequestTimeUtc { get; set; }

        /// <summary>
        /// This is computed and not serialized. It shortens the lifetime by a tenth so the token is
        /// treated as expired early, e.g. 3600 s gives 3240 s, 54 minutes after the request.
        /// </summary>
        public DateTime ExpirationDateUtc {
            get {
                // Integer division leaves no margin below 10 s, e.g. 9 s stays 9 s.
                return this.RequestTimeUtc + TimeSpan.FromSeconds((double)(this.ExpiresIn-(this.ExpiresIn/10)));
            }
        }
    }
}
