/*
 * Response objects for login and for legacy content, each carrying an ErrorCode under the name
 * "errorCode".
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class LoginResponse
    {
        [DataMember(Name = "access")]
        public string Access { get; set; }
        [DataMember(Name = "refresh")]
        public string Refresh { get; set; }
        [DataMember(Name = "errorCode")]
        public ErrorCode ErrorCode { get; set; }
        /// <summary>
        /// The older API's subscription details of the signed-in player.
        /// </summary>
        public string RecurlyAccountCode { get; set; }
        /// <summary>
        /// RecurlyAccountCode and Subscriptions have no [DataMember], so under [DataContract] they
        /// are not part of the serialized contract.
        /// </summary>
        public Cloud.SubscriptionStatus[] Subscriptions { get; set; }
        public LoginResponse()
        {
        }
    }

    [DataContract]
    public class LegacyContentResponse
    {
        [DataMember(Name = "errorCode")]
        public ErrorCode ErrorCode { get; set; }
        /// <summary>
        /// Content items reuse Purchase, so each one carries only its transaction and product ids.
        /// </summary>
        [DataMember(Name = "contentItems")]
        public Purchase[] ContentItems { get; set; }
        public LegacyContentResponse()
        {
        }
    }
}
