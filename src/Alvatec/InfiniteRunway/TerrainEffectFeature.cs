/*
 * Bit-flag enums for terrain effect features: cover masks and a quality setting.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public static class TerrainEffectFeature
    {
        /// <summary>
        /// Each member is a distinct power of two, so several covers can be combined with bitwise
        /// OR.
        /// </summary>
        [Flags]
        public enum Mask
        {
            Cover1 = 1,
            Cover2 = 2,
            Cover3 = 4,
            Cover4 = 8,
        }

        [Flags]
        public enum Quality
        {
            /// <summary>
            /// Zero means no bit set, so Low is the empty flag set.
            /// </summary>
            Low = 0,
            Medium = 1,
        }
    }
}
