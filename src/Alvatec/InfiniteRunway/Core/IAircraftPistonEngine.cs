/*
 * Extends IAircraftEngine with piston-specific controls and readings. These are manifold pressure,
 * the mixture and propeller levers, cowl flap, alternate air, vacuum, two magneto flags, EGT, TIT
 * and CHT, plus a read-only fuel pump switch.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IAircraftPistonEngine : IAircraftEngine
    {
        float ManifoldPressure { get; set; }

        float MixtureLeverPosition { get; set; }
        float PropellerLeverPosition { get; set; }
        float CowlFlap { get; set; }
        float AlternateAir { get; set; }

        float Vacuum { get; set; }

        bool LeftMag { get; set; }
        bool RightMag { get; set; }

        float EGT { get; set; }
        float TIT { get; set; }
        float CHT { get; set; }

        IElectricalSwitch FuelPumpSwitch { get; }
    }
}
