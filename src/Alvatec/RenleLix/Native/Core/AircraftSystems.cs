using System;

namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// The flight model's systems: AircraftVar runs a piece of work on the aircraft's variables while
    /// no other thread changes them.
    /// </summary>
    public class AircraftSystems
    {
        public static AircraftSystems Instance { get; } = new AircraftSystems();

        public void AircraftVar(Action action)
        {
            lock (UserAircraft.Instance.Variables)
            {
                action();
            }
        }
    }
}
