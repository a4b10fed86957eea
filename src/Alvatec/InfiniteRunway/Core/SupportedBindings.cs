/*
 * Flags enum of binding kinds: Axis is 1 and Key is 2, so both together make 3.
 */
using System;

namespace Alvatec.InfiniteRunway.Core
{
    [Flags]
    public enum SupportedBindings
    {
        Axis=1,
        Key=2
    }
}
