/*
 * Data contract returned for a login-style subscription check. It bundles the caller's
 * subscription statuses with account identity, names, call sign and an auth token, and each
 * property is serialized under its own property name.
 */
using System.Runtime.Serialization;

using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway.Cloud {
    // This class is only used to manage a loign - not user veriification request
	[DataContract]
	public class CheckSubscriptionExLoginResponse {
		/// <summary>
		/// Subscriptions is an array with no default value, so a payload that omits it leaves the
		/// property null rather than empty.
		/// </summary>
		[DataMember]
		public SubscriptionStatus[] Subscriptions { get; set; }
        [DataMember]
        public string RecurlyAccountCode { get; set; }
        [DataMember]
        public string State { get; set; }
        [DataMember]
        public int Code { get; set; }
        [DataMember]
        public string UserID { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string Callsign { get; set; }
        [DataMember]
        public int AccountStatus { get; set; }
        [DataMember]
        public string RealName { get; set; }
		[DataMember]
		public string AuthToken { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string LoginID { get; set; }
	}
}
