using System;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IUserAircraft : IAircraft
    {
        /// <summary>
        /// The aircraft keeps a reference to every subscriber, so unsubscribe before discarding the
        /// handler's owner.
        /// </summary>
        event EventHandler AircraftPositionReset;

        IAircraftSystems Systems { get; }
        AircraftConfiguration Configuration { get; }
        ControlSurfaceManager ControlSurfaceManager { get; }
        bool UserControlled { get; }

        /// <summary>
        /// How far the fuel dump valve is open, 0 to 1.
        /// </summary>
        float DumpValve { get; }

        void AutoStart();

        void ResetStabilizerSpeedMeters();
    }
}
