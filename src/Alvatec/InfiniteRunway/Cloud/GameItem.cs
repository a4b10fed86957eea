/*
 * Describes a purchasable game item for the cloud store. The class is marked DataContract, so
 * serializers that honor it, Json.NET included, read and write only the DataMember properties.
 * Price, State, SubItemIDs and GameItemID stay outside the contract and must be set in code after
 * loading.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class GameItem
    {
        private int gameItemCoins;
        private string gameItemName;
        private string gameItemDescription;
        private GameItemType gameItemType;
        private string gameItemPrice;
        private ProductState gameItemState;
        private bool gameItemIsSubscription;

        /// <summary>
        /// No Name is given, so the key is the property name itself, ProductID, unlike the
        /// camelCase keys used in the other cloud types.
        /// </summary>
        [DataMember]
        public Guid ProductID { get; set; }

        [DataMember]
        public int Coins
        {
            get { return gameItemCoins; }
            set { gameItemCoins = value; }
        }

        [DataMember]
        public string Name
        {
            get { return gameItemName; }
            set { gameItemName = value; }
        }

        [DataMember]
        public string Description
        {
            get { return gameItemDescription; }
            set { gameItemDescription = value; }
        }

        [DataMember]
        public GameItemType Type
        {
            get { return gameItemType; }
            set { gameItemType = value; }
        }

        /// <summary>
        /// Held as a string, so any formatting in the text is kept exactly as assigned; it is not
        /// part of the contract.
        /// </summary>
        public string Price
        {
            get { return gameItemPrice; }
            set { gameItemPrice = value; }
        }

        public ProductState State
        {
            get { return gameItemState; }
            set { gameItemState = value; }
        }

        /// <summary>
        /// Neither this nor GameItemID has DataMember, so after deserialization they hold their
        /// defaults, null and Guid.Empty.
        /// </summary>
        public Guid[] SubItemIDs { get; set; }
        public Guid GameItemID { get; set; }

        [DataMember]
        public bool IsSubscription
        {
            get { return gameItemIsSubscription; }
            set { gameItemIsSubscription = value; }
        }
    }
}
