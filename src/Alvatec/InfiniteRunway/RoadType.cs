/*
 * Road classes, from residential streets up to motorways and trunks.
 */
namespace Alvatec.InfiniteRunway
{
    public enum RoadType
    {
        Residential,
        Secondary,
        Primary,
        Motorway,
        Motorway_Link,
        Road,
        Trunk
    }
}
