namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The "renlelix_beacon" property of an airport beacon feature.
    /// </summary>
    public class RenleLixBeaconGeojsonProperties
    {
        public BeconType BeaconType { get; set; }
    }
}
