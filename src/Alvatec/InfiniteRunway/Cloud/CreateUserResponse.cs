/*
 * Data contract answering a user-creation request with a message, a numeric code and the new
 * account's identifiers.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud { 
    [DataContract]
    public class CreateUserResponse {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public int Code { get; set; }

        [DataMember]
        public string UserID { get; set; }

        [DataMember]
        public string LoginID { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string CallSign { get; set; }

        /// <summary>
        /// Status is a short, while the login response carries AccountStatus as an int.
        /// </summary>
        [DataMember]
        public short Status { get; set; }
    }
}
