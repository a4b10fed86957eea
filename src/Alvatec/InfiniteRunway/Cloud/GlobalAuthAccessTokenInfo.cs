/*
 * Data contract carrying a single AccessTokenState value for a token.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud {
    [DataContract]
    public class GlobalAuthAccessTokenInfo {
        [DataMember]
        public AccessTokenState State { get; set; }
    }
}
