/*
 * Request naming a social access token and the provider it came from, for account linking.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class LinkUserAccountRequest
    {
        [DataMember(Name = "socialAccessToken")]
        public string SocialAccessToken { get; set; }

        [DataMember(Name = "provider")]
        public AuthProvider Provider { get; set; }
    }
}
