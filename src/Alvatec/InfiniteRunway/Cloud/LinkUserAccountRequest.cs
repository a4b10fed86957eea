using System.Linq;

using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud {
    /// <summary>
    /// This class is used to transmit the user identification information
    /// obtained by a remote login service e.g., Facebook, Google, etc
    /// When we have a good user name and password and still want to allow the user to
    /// login with any of the handles from Facebook or Google we need an interface to
    /// link the two accounts
    /// </summary>
    [DataContract]
    public class LinkUserAccountRequest: CreateUserRequest {
        /// <summary>
        /// These two fields are added to the inherited creation fields, so one payload carries both
        /// the existing account and the provider identity.
        /// </summary>
        [DataMember]
        public string UserID { get; set; }

        [DataMember]
        public string AuthToken { get; set; }
    }
}
