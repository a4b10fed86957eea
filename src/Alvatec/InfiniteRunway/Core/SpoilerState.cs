/*
 * Names three spoiler settings; with no explicit values, Retracted is 0 and Auto is 2.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum SpoilerState
    {
        Retracted,
        Flight,
        Auto
    }
}
