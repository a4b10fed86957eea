using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    //Store s values, do not modify the diffrenet values or move them
    [DataContract]
    public enum GameItemType
    {
        /// <summary>
        /// By position, Aircraft is 0 and Subscription is 4.
        /// </summary>
        [EnumMember]
        Aircraft,
        [EnumMember]
        Mission,
        [EnumMember]
        Scenery,
        [EnumMember]
        GenericItem,
        [EnumMember]
        Subscription
    }
}
