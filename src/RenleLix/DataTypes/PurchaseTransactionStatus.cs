using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents the status of a recorded transaction
    /// </summary>
    [DataContract]
    public enum PurchaseTransactionStatus
    {
        /// <summary>
        /// The transaction has been completed and verified correctly
        /// </summary>
        [EnumMember]
        Completed,

        /// <summary>
        /// The transaction information could not be verified at the store
        /// </summary>
        [EnumMember]
        StoreVerificationFailed,

        /// <summary>
        /// The transaction has failed to be completed
        /// </summary>
        [EnumMember]
        Failed,

        /// <summary>
        /// The purchase transaction status could not be determined
        /// </summary>
        [EnumMember]
        Unknown
    }
}
