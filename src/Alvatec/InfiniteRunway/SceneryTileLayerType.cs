/*
 * Enumerates five kinds of scenery tile layer: water, coastline, urban, airport and taxiways.
 */
namespace Alvatec.InfiniteRunway
{
    public enum SceneryTileLayerType
    {
        Water,
        Coastline,
        Urban,
        Airport,
        Taxiways,
    }
}
