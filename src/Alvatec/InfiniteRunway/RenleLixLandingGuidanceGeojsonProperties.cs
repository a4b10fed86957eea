namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The "renlelix_landing_guidance" property of a VASI or PAPI feature.
    /// </summary>
    public class RenleLixLandingGuidanceGeojsonProperties
    {
        public string RunwayIdentifier { get; set; }
        public LightingObjectType LightingObjectType { get; set; }
        public float Glideslope { get; set; }
    }
}
