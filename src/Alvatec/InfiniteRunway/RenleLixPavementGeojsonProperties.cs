namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The "renlelix_pavement" property of a pavement feature.
    /// </summary>
    public class RenleLixPavementGeojsonProperties
    {
        public SurfaceType SurfaceType { get; set; }
        public float TextureGrainOrientation { get; set; }
    }
}
