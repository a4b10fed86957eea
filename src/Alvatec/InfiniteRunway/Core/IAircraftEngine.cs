/*
 * Contract for one aircraft engine, covering RPM, throttle, oil, fuel and hydraulics readings,
 * electrical switches, propwash geometry and start or stop control. Most readings have public
 * setters, so both callers and the implementation can write them. MaxRPM, IdleRPM and
 * NormalizedRPM are read-only here.
 */
using Alvatec.Physics;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IAircraftEngine
    {
        float HydraulicsPressure { get; set; }
        float HydraulicsFluidLevel { get; set; }

        float LastRPM { get; set; }
        float RPM { get; set; }
        float MaxRPM { get; }
        float IdleRPM { get; }
        float NormalizedRPM { get; }

        float ThrottleLeverPosition { get; set; }

        float OilTemperature { get; set; }
        float OilPressure { get; set; }
        float OilLevel { get; set; }

        float FuelFlow { get; set; }
        float FuelPressure { get; set; }
        float FuelValve { get; set; }

        /// <summary>
        /// The alternator and starter switches are read-only properties. Callers change their state
        /// through IElectricalSwitch members rather than replacing the switch objects.
        /// </summary>
        IElectricalSwitch AlternatorSwitch { get; }
        IElectricalSwitch StarterSwitch { get; }

        int EngineIndex { get; set; }

        void AutoStart(bool skipStartupSequence = false);

        Force[] Forces { get; set; }

        void Update(float dt);

        /// <summary>
        /// Both vectors are passed by ref, so the implementation can write into the caller's
        /// washVector without returning a value.
        /// </summary>
        void GetWashVelocity(ref Vector3 point, ref Vector3 washVector);

        Vector3 Position { get; set; }
        float WashRadius { get; set; }
        float WashFalloutDistance { get; set; }
        float WashVelocity { get; set; }
        bool HasReverseThrust { get; set; }

        EngineState EngineState { get; set; }

        EngineDefinition Definition { get; set; }

        void AutoStop();

        float PropellerAngle { get; set; }

        PropellerModelState PropellerState { get; set; }

        /// <summary>
        /// forceImmediate defaults to false. EngineState also has a public setter, which gives a
        /// second way to change the state.
        /// </summary>
        void SetState(EngineState engineState, bool forceImmediate = false);

        float PropellerModelSwitchRPM { get; set; }
    }
}
