/*
 * Pavement area item that its constructor tags as Pavement. SceneryUtils fills Paths with
 * world-space polylines, one list per sub-path, and only this assembly sets the surface type and
 * texture orientation.
 */
using System.Collections.Generic;

using Alvatec.Framework;
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public class SceneryManagerPavementItem : PathBasedSceneryItem
    {
        public SceneryManagerPavementItem()
        {
            ObjectType = SceneryObjectType.Pavement;
        }

        [PropertyName("Surface Type", "", 3)]
        public SurfaceType SurfaceType { get; internal set; }

        [PropertyName("Texture Orientation", "", 3)]
        public float TextureGrainOrientation { get; internal set; }

        public List<List<Vector3D>> Paths { get; set; }
    }
}
