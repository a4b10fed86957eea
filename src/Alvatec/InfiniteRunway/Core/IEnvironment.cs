/*
 * Simulated local and UTC clocks, each settable on its own, plus a read-only magnetic variation.
 */
using System;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IEnvironment
    {
        DateTime CurrentTime { get; set; }
        DateTime CurrentTimeUtc { get; set; }

        float MagneticVariation { get; }
    }
}
