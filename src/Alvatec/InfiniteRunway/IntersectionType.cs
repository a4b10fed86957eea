/*
 * Three outcomes of testing one shape against another.
 */
namespace Alvatec.InfiniteRunway
{
    public enum IntersectionType
    {
        Disjoint,
        Contains,
        Intersects
    }
}
