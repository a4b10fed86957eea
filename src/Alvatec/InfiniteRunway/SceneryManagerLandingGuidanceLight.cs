/*
 * Landing guidance light item that its constructor tags as LandingGuidanceLight. Its runway
 * identifier, guidance type, glideslope and orientation all have internal setters, so code outside
 * this assembly can read them but not assign them.
 */
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public class SceneryManagerLandingGuidanceLight : SceneryManagerItemBase
    {
        public SceneryManagerLandingGuidanceLight()
        {
            ObjectType = SceneryObjectType.LandingGuidanceLight;
        }

        [PropertyName("Runway Identifier", "", 1)]
        public string RunwayIdentifier
        {
            get;
            internal set;
        }

        [PropertyName("Guidance Type", "", 1)]
        public LightingObjectType LightingObjectType
        {
            get;
            internal set;
        }

        [PropertyName("Glideslope", "", 1)]
        public float Glideslope
        {
            get;
            internal set;
        }

        [PropertyName("Orientation", "", 1)]
        public float Orientation
        {
            get;
            internal set;
        }
    }
}
