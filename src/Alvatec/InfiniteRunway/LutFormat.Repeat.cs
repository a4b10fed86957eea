using System;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>The format of a Lookup Table utilized by the engine</summary>
    public enum LutFormat
    {
        Png = 0x0000,
        /// <summary>
        /// Except Png, each value is the bit width of one element: 8, 16 or 32.
        /// </summary>
        Char = 8,
        HalfFloat = 16,
        Float = 32,
    }
}
