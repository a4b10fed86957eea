/*
 * Flags with Unknown at 0, so HasFlag(Unknown) is always true.
 */
namespace Alvatec.InfiniteRunway
{
    using System;

    [Flags]
    public enum SpoilerType
    {
        Unknown = 0,
        None = 1,
        Flight = 2,
        ARM = 4
    }
}
