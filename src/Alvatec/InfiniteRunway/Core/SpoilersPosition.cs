/*
 * Spoiler surface positions and spoiler command states; only the command side has Auto.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum SpoilersPosition
    {
        Retracted, 
        Flight,
        Full,
    }

    public enum SpoilerCommandState
    {
        Retracted,
        Flight,
        Auto,
    }
}
