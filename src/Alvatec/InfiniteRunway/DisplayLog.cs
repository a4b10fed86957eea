/*
 * Forwards a format string and its arguments to the core's on-screen text display.
 */
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    public static class DisplayLog
    {
        public static void Log(string format, params object[] items)
        {
            InfiniteRunwayCore.Instance.DisplayText(format, items);
        }
    }
}
