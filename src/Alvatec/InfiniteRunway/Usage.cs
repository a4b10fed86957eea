/*
 * Usage categories, serialized by name through DataContract and EnumMember. Unknown is 0 and the
 * default, and None is last with value 9.
 */
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public enum Usage
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Aircraft,
        /// <summary>
        /// Vehicle through Runup carry PropertyGrid(true). Unknown, Aircraft and None do not.
        /// </summary>
        [PropertyGrid(true)]
        [EnumMember]
        Vehicle,
        [PropertyGrid(true)]
        [EnumMember]
        Helper,
        [PropertyGrid(true)]
        [EnumMember]
        RunwayEdge,
        [PropertyGrid(true)]
        [EnumMember]
        RunwayCenterline,
        [PropertyGrid(true)]
        [EnumMember]
        HoldShort,
        [PropertyGrid(true)]
        [EnumMember]
        Ramp,
        [PropertyGrid(true)]
        [EnumMember]
        Runup,
        [EnumMember]
        None
    }
}
