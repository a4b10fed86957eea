/*
 * Holds the node list that shapes a path item, the world points flattened from it and its
 * longitude/latitude bounds.
 */
using System.Collections.Generic;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class PathBasedSceneryItem : SceneryManagerItemBase
    {
        public List<PathNode<Coordinate>> Coordinates { get; set; }

        public List<Vector3D> BezierPoints { get; internal set; }

        public RectangleD Bounds { get; set; }
    }
}
