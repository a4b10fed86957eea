/*
 * Load states of an aircraft. NotLoaded is 0 and the default, and ErrorLoading is last.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum AircraftLoadingState
    {
        NotLoaded,
        Loading,
        Loaded,
        ErrorLoading,
    }
}
