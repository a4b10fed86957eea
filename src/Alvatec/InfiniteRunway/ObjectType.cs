/*
 * Map object kinds: unknown, relation or way.
 */
namespace Alvatec.InfiniteRunway
{
    public enum ObjectType
    {
        Unknown,
        Relation,
        Way,
    }
}
