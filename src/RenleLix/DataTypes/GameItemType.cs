using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents the type of a <see cref="GameItem"/>
    /// </summary>
    [DataContract]
    public enum GameItemType
    {
        /// <summary>
        /// The <see cref="GameItem"/> is an aircraft
        /// </summary>
        [EnumMember]
        Aircraft = 0,

        /// <summary>
        /// The <see cref="GameItem"/> is a mission
        /// </summary>
        [EnumMember]
        Mission,

        /// <summary>
        /// The <see cref="GameItem"/> is a scenery
        /// </summary>
        [EnumMember]
        Scenery,

        /// <summary>
        /// The <see cref="GameItem"/> is an aircraft or skin
        /// </summary>
        [EnumMember]
        GenericItem,

        /// <summary>
        /// The <see cref="GameItem"/> is a subscription date extension
        /// </summary>
        [EnumMember]
        Subscription
    }
}
