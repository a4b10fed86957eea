using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>Responses for a purchase registration request</summary>
    [DataContract]
    public enum PurchaseRegistrationResponseCode
    {
        /// <summary>Unknown error</summary>
        [EnumMember] UnknownError = 0,
        /// <summary>Server-side unknown error</summary>
        [EnumMember] ServerError = 1,
        /// <summary>OK</summary>
        [EnumMember] OK = 2,
        /// <summary>Already registered to another user</summary>
        [EnumMember] PurchaseAlreadyRegisteredToAnotherUser = 3,
        /// <summary>No subscriptions found when attempting to refresh</summary>
        [EnumMember] NoSubscriptionsFound = 4,
        /// <summary>Receipt did not validate</summary>
        [EnumMember] ReceiptValidationError = 5,
    }
}
