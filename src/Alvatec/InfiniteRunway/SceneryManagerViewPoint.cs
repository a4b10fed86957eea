/*
 * Viewpoint item: the constructor tags it with the Viewpoint object type, and it adds an
 * orientation.
 */
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public class SceneryManagerViewPoint : SceneryManagerItemBase
    {
        public SceneryManagerViewPoint()
        {
            ObjectType = SceneryObjectType.Viewpoint;
        }

        [PropertyName("Orientation", "", 1)]
        public float Orientation { get; set; }
    }
}
