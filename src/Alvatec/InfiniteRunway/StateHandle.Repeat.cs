/*
 * Int-backed; names only Invalid (-1), so default value 0 differs.
 */
namespace Alvatec.InfiniteRunway
{
    public enum StateHandle : int
    {
        Invalid = -1
    }
}
