using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>The type of spoiler being displayed on the gauge</summary>
    [Flags]
    public enum SpoilerType
    {
        /// <summary>
        /// Unknown is the zero value; None is bit 1, Flight 2, ARM 4.
        /// </summary>
        Unknown = 0,
        None,
        Flight,
        ARM = 4,
    }
}
