/*
 * Load states of an airplane model. NotLoaded is 0, so it is the default value.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    public enum AirplaneModelState
    {
        NotLoaded,
        PendingLoad,
        Available,
        Downloading,
        Loading,
        Unavailable
    }
}
