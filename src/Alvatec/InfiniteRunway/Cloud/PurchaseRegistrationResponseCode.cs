/*
 * Result codes for registering a purchase, serialized by member name through the DataContract and
 * EnumMember attributes.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum PurchaseRegistrationResponseCode
    {
        /// <summary>
        /// UnknownError is 0, so an unset code reads as an error rather than OK, which is 2.
        /// </summary>
        [EnumMember]
        UnknownError,
        [EnumMember]
        ServerError,
        [EnumMember]
        OK,
        [EnumMember]
        PurchaseAlreadyRegisteredToAnotherUser,
        [EnumMember]
        NoSubscriptionsFound,
        [EnumMember]
        ReceiptValidationError
    }
}
