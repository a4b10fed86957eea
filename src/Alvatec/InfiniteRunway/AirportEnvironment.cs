using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The flight's surroundings as the HUD's controls reach them: the autopilot of the aircraft
    /// flown.
    /// </summary>
    public static class AirportEnvironment
    {
        public static Autopilot Autopilot
        {
            get { return SimInterface.Instance.Aircraft.Systems.Autopilot; }
        }
    }
}
