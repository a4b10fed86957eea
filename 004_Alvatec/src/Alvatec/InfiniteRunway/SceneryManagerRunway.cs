using Alvatec.Framework;
using Alvatec.Framework.Utils;
using Android.Util;

using static System.Collections.Specialized.BitVector32;
using Java.Nio;
using static Android.Content.ClipData;
using static Android.InputMethodServices.InputMethodService;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Runway path; its first two nodes set the runway ends, heading and length.
    /// </summary>
    public class SceneryManagerRunway : PathBasedSceneryItem
    {
        [PropertyName("Runway", "", 1)]
        public RunwayDefinition Runway { get; internal set; }
    }
}
