using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents the type of transaction against a master server
    /// </summary>
    [DataContract]
    public enum TransactionType
    {
        /// <summary>
        /// Represents a transaction allowing a user to purchase additional coins
        /// </summary>
        [EnumMember]
        CoinPackPurchase,

        /// <summary>
        /// Represents a transaction allowing a user to purchase a game item
        /// </summary>
        [EnumMember]
        GameItemPurchase
    }
}
