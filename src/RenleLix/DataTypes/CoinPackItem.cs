/*
 * Describes a purchasable pack of coins as a data contract; only the four DataMember properties
 * are serialized, in alphabetical order: Coins, Description, ID, Name.
 */
using System;
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class CoinPackItem
    {
        private Guid _ID;
        [DataMember]
        public Guid ID
        {
            set { }
        }

        private int _Coins;
        [DataMember]
        public int Coins
        {
            set { }
        }

        private string _Name;
        [DataMember]
        public string Name
        {
            set { }
        }

        private string _Description;
        [DataMember]
        public string Description
        {
            set { }	
        }

        /// <summary>
        /// Price has no DataMember attribute, so it is left out of the serialized form of the pack.
        /// </summary>
        public string Price { set {} }
    }
}
