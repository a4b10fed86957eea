/*
 * Runway item; updating its shape copies its first two nodes into the ends of its runway
 * definition.
 */
using Alvatec.Framework;
using Alvatec.Framework.Utils;

using static System.Collections.Specialized.BitVector32;

namespace Alvatec.InfiniteRunway
{
    public class SceneryManagerRunway : PathBasedSceneryItem
    {
        [PropertyName("Runway", "", 1)]
        public RunwayDefinition Runway { get; internal set; }
    }
}
