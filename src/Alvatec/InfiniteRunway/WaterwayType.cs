/*
 * Kinds of waterways, from streams and ditches to rivers and canals.
 */
namespace Alvatec.InfiniteRunway
{
    public enum WaterwayType
    {
        Stream,
        River,
        Riverbank,
        Dam,
        Ditch,
        Drain,
        Canal
    }
}
