using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines varying levels of aircraft density to display</summary>
    [ProtoContract]
    public enum LiveAirplaneDensity
    {
        /// <summary>No live traffic displayed due to low performance</summary>
        [PropertyName("None", "", -1)]
        [ProtoEnum] None,
        
        /// <summary>Low number of aircraft displayed</summary>
        [PropertyName("Low", "", 0)]
        [ProtoEnum] Low,
        
        /// <summary>Medium number of aircraft displayed</summary>
        [PropertyName("Medium", "", 1)]
        [ProtoEnum] Medium,

        /// <summary>High number of aircraft displayed</summary>
        [PropertyName("High", "", 2)]
        [ProtoEnum] High,

        /// <summary>Very high number of aircraft displayed</summary>
        [PropertyName("Very High", "", 3)]
        [ProtoEnum] VeryHigh,

        /// <summary>Extremely high number of aircraft displayed</summary>
        [PropertyName("Ultra High (25)", "", 4)]
        [ProtoEnum] UltraHigh,

        /// <summary>Maximum number of aircraft displayed</summary>
        [PropertyName("Very High (50)", "", 5)]
        [ProtoEnum] Max,

        /// <summary>Insanely high number of aircraft displayed</summary>
        [PropertyName("Super High (100)", "", 6)]
        [ProtoEnum] Insane,

        /// <summary>You're crazy -- do not use</summary>
        [PropertyName("Too High (200)", "", 7)]
        [ProtoEnum] Ludicrous,
    }
}
