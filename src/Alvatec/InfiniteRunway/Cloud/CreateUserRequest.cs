/*
 * Data contract for a user-creation request. It holds name, email and password alongside an
 * external AuthID, profile text and an oAuthAccessTokenInfo token, and LinkUserAccountRequest
 * derives from it to add UserID and AuthToken.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud {
    [DataContract]
    public class CreateUserRequest {
        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string AuthID { get; set; }

        [DataMember]
        public string ProfileInformation { get; set; }

        [DataMember]
        public oAuthAccessTokenInfo AccessToken { get; set; }
    }
}
