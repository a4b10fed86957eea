/*
 * Records one coin transaction as a data contract with twelve serialized members: its type, coins,
 * price and status, the linked user and item, and confirmation and receipt strings.
 */
using System;
using System.Runtime.Serialization;
namespace RenleLix.DataTypes
{
    [DataContract]
    public class TransactionDataContract
    {
        private TransactionType _Type;
        [DataMember]
        public TransactionType Type
        {
            set { }
        }

        /// <summary>
        /// Coins and Price are decimal rather than double, so amounts such as 0.1 keep their exact
        /// base-10 value through arithmetic and serialization.
        /// </summary>
        private decimal _Coins;
        [DataMember]
        public decimal Coins
        {
            set { }
        }

        private string _ConfirmationData;
        [DataMember]
        public string ConfirmationData
        {
            set { }
        }

        /// <summary>
        /// Date and ItemID are nullable, so a transaction can be serialized with no date or no
        /// linked item, unlike ID and UserID, which are plain Guids and always carry a value.
        /// </summary>
        private DateTimeOffset? _Date;
        [DataMember]
        public DateTimeOffset? Date
        {
            set { }
        }

        private Guid _ID;
        [DataMember]
        public Guid ID
        {
            set { }
        }

        private Guid? _ItemID;
        [DataMember]
        public Guid? ItemID
        {
            set { }
        }

        private PlatformID _PlatformID;
        [DataMember]
        public PlatformID PlatformID
        {
            set { }
        }

        private decimal _Price;
        [DataMember]
        public decimal Price
        {
            set { }
        }

        private string _ReceiptData;
        [DataMember]
        public string ReceiptData
        {
            set { }
        }

        private PurchaseTransactionStatus _TransactionStatus;
        [DataMember]
        public PurchaseTransactionStatus TransactionStatus
        {
            set { }
        }

        private Guid _UserID;
        [DataMember]
        public Guid UserID
        {
            set { }
        }

        private string _ItemName;
        [DataMember]
        public string ItemName
        {
            set { }
        }
    }
}
