/*
 * Categories of map items, such as roads, water and airports.
 */
namespace Alvatec.InfiniteRunway
{
    public enum ItemType
    {
        Road,
        Natural,
        Waterway,
        Coastline,
        Urban,
        Airport,
        Taxiways
    }
}
