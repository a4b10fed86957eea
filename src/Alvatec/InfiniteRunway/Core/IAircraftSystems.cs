/*
 * Gathers an aircraft's engines, fuel tanks, autopilot, GPS and supporting systems behind one
 * object, with update, auto-start, variable-setting and disposal calls.
 */
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IAircraftSystems
    {
        IAircraftEngine[] Engines { get; }
        /// <summary>
        /// FuelTanks is read-only, while SelectedFuelTanks can be reassigned.
        /// </summary>
        GenericFuelTank[] FuelTanks { get; }
        GenericFuelTank[] SelectedFuelTanks { get; set; }



        Autopilot Autopilot { get; }
        /// <summary>
        /// Gyroscope is set-only and cannot be read back through this interface.
        /// </summary>
        Gyroscope Gyroscope { set; }
        IGPS GPS { get; }

        IUserAircraft Aircraft { get; }

        StarterSystem StarterSystem { get; }
        FuelSystem FuelSystems { get; }
        ReceptacleSystem ReceptacleSystem { get; }
        bool RunningOnBattery { get; }

        bool HasReverseThrust { get; set; }
        ReverseThrustRestrictions ReverseRestrictions { get; set; }

        void UpdateVariable(float dt);

        void Update(float dt);

        /// <summary>
        /// Unlike IAircraftEngine.AutoStart, skipStartupSequence has no default here, so callers
        /// must pass it.
        /// </summary>
        void AutoStart(bool skipStartupSequence);

        /// <summary>
        /// Runs the work on the flight model's variables while no other thread changes them.
        /// </summary>
        void AircraftVar(System.Action action);

        void SetVariableValue(string name, object value, bool updateForGlass);

        /// <summary>
        /// Dispose is declared directly rather than through IDisposable, so a using statement
        /// cannot take an IAircraftSystems reference.
        /// </summary>
        void Dispose();
    }
}
