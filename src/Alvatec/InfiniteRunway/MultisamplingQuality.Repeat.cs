using Alvatec.InfiniteRunway.UI;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the quality of multisampling anti-aliasing to use</summary>
    [ProtoContract]
    public enum MultisamplingQuality
    {
        /// <summary>
        /// Off is 0, so a setting that was never assigned reads as Off.
        /// </summary>
        [PropertyName("Off", "", 0)]
        [ProtoEnum] Off,

        [PropertyName("On", "", 1)]
        [ProtoEnum] On
    }
}
