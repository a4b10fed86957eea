/*
 * Reverse-thrust restriction kinds; None is the only one defined.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum ReverseThrustRestrictions
    {
        None
    }
}
