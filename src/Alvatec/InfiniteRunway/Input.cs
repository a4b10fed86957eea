using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    public static class Input
    {
        /// <summary>
        /// Map features to leave out of this frame; emptied at the start of each tick.
        /// </summary>
        public static readonly List<string> MapFeaturesToHide = new List<string>();
    }
}
