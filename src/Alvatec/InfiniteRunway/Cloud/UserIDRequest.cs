/*
 * Data contract pairing an email with a login ID for a user ID request.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud {
	[DataContract]
	public class UserIDRequest {
		[DataMember]
		public string Email { get; set; }

		[DataMember]
		public string LoginID { get; set; }

	}
}
