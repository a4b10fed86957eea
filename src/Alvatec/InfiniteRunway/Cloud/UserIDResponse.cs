/*
 * Data contract returning a user ID with the same message-and-code pair that CreateUserResponse
 * uses.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud {
    [DataContract]
    public class UserIDResponse {
        [DataMember]
        public string UserID { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public int Code { get; set; }
    }
}
