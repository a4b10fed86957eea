using System;
using Alvatec.Physics;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Jet engine from its definition's tables: the throttle sets a target N1, N1 spools towards it,
    /// N2 and RPM follow N1, and thrust is MaxThrust (kg) x N1^2.5 x the pressure-altitude factor,
    /// handed to the physics as Forces[0] (newtons) along the definition's thrust direction.
    /// Fuel is burnt from the selected tanks; an engine with none left winds down.
    /// </summary>
    public class GenericJetEngine : IAircraftEngine
    {
        /// <summary>
        /// N1 the engine is spooling towards.
        /// </summary>
        protected float targetInterpolationN1;

        float startTime;

        public GenericJetEngine(IAircraftSystems aircraftSystems, EngineDefinition definition)
        {
            AircraftSystems = aircraftSystems;
            Definition = definition;
            Position = definition.Position;
            MaxThrust = definition.MaxThrust;
            MaxRPM = definition.MaxRPM;
            HasReverseThrust = aircraftSystems != null && aircraftSystems.HasReverseThrust;
            Forces = new Force[] { new Force() };
            EngineState = EngineState.Stopped;
        }

        public IAircraftSystems AircraftSystems { get; }

        public EngineDefinition Definition { get; set; }

        public FuelBurnData FuelBurnData => Definition.FuelBurnData;

        /// <summary>
        /// Static thrust at full N1 and sea level, kg.
        /// </summary>
        public float MaxThrust { get; set; }

        protected float _n1;
        public float N1 { get { return _n1; } set { _n1 = value; } }

        /// <summary>
        /// N1 at full throttle.
        /// </summary>
        public float MaximumN1 => (float)Definition.N1ByThrottle.GetValue(1);

        public float MaximumThrust => MaxThrust;

        public float N2 { get; set; }

        public bool ReverseThrustState { get; set; }

        public float HydraulicsPressure { get; set; }
        public float HydraulicsFluidLevel { get; set; }

        public float LastRPM { get; set; }
        public float RPM { get; set; }
        public float MaxRPM { get; protected set; }
        public float IdleRPM { get; protected set; }
        public float NormalizedRPM => MaxRPM > 0 ? RPM / MaxRPM : N1;

        public float ThrottleLeverPosition { get; set; }

        public float OilTemperature { get; set; }
        public float OilPressure { get; set; }
        public float OilLevel { get; set; }

        /// <summary>
        /// kg per hour.
        /// </summary>
        public float FuelFlow { get; set; }
        public float FuelPressure { get; set; }
        public float FuelValve { get; set; }

        public IElectricalSwitch AlternatorSwitch { get; }
        public IElectricalSwitch StarterSwitch { get; }

        public int EngineIndex { get; set; }

        public Force[] Forces { get; set; }

        public Vector3 Position { get; set; }
        public float WashRadius { get; set; }
        public float WashFalloutDistance { get; set; }
        public float WashVelocity { get; set; }
        public bool HasReverseThrust { get; set; }

        protected EngineState _state;
        public EngineState EngineState { get { return _state; } set { _state = value; } }
        public EngineState State => _state;

        /// <summary>
        /// The aircraft whose levers and brakes the engine's start reads.
        /// </summary>
        protected UserAircraft Aircraft => AircraftSystems?.Aircraft as UserAircraft;

        /// <summary>
        /// The air the engine breathes: the situation's weather.
        /// </summary>
        protected static class Scenery
        {
            public static float AirTemperature => InfiniteRunwayCore.Instance?.CurrentSituation?.Weather?.Temperature ?? 15;
        }

        public float PropellerAngle { get; set; }

        public PropellerModelState PropellerState { get; set; }

        public float PropellerModelSwitchRPM { get; set; }

        /// <summary>
        /// Opens the fuel valve and starts the engine, or with skipStartupSequence sets it running
        /// at idle at once.
        /// </summary>
        public virtual void AutoStart(bool skipStartupSequence = false)
        {
            FuelValve = 1;
            SetState(skipStartupSequence ? EngineState.Runnning : EngineState.Starting, skipStartupSequence);
        }

        public virtual void AutoStop()
        {
            SetState(EngineState.Stopping);
        }

        /// <summary>
        /// Forced Runnning puts the spools at idle and forced Stopped at rest; otherwise the state
        /// only changes and Update spools from where the engine is.
        /// </summary>
        public virtual void SetState(EngineState engineState, bool forceImmediate = false)
        {
            if (forceImmediate && engineState == EngineState.Runnning)
                SetSpools((float)Definition.N1ByThrottle.GetValue(0));
            else if (forceImmediate && engineState == EngineState.Stopped)
                SetSpools(0);
            EngineState = engineState;
        }

        void SetSpools(float n1)
        {
            N1 = targetInterpolationN1 = n1;
            N2 = (float)Definition.N2ByN1.GetValue(N1);
            RPM = (float)Definition.RPMByN1.GetValue(N1);
        }

        public virtual void Update(float dt)
        {
            LastRPM = RPM;
            float idle = (float)Definition.N1ByThrottle.GetValue(0);

            // A start turns the spools up to idle in StartupDuration (default 30 s) with the
            // starter, then the engine runs on its own; each start counts from its beginning.
            if (EngineState != EngineState.Starting)
                startTime = 0;
            if (EngineState == EngineState.Starting)
            {
                startTime += dt;
                float duration = Definition.StartupDuration > 0 ? Definition.StartupDuration : 30f;
                targetInterpolationN1 = idle * Math.Min(1f, startTime / duration);
                N1 = targetInterpolationN1;
                if (startTime >= duration)
                    EngineState = EngineState.Runnning;
            }
            else if (EngineState == EngineState.Runnning)
            {
                targetInterpolationN1 = (float)Definition.N1ByThrottle.GetValue(MathHelper.Clamp(ThrottleLeverPosition, 0, 1));
                // First-order spool: N1 closes 1.5 x dt of its gap each frame (about 2 s to 95%).
                N1 += (targetInterpolationN1 - N1) * Math.Min(1f, dt * 1.5f);
            }
            else
            {
                // Stopping or stopped: the spools run down; a stopping engine is stopped below 1%.
                targetInterpolationN1 = 0;
                N1 += -N1 * Math.Min(1f, dt * 0.2f);
                if (EngineState == EngineState.Stopping && N1 < 0.01f)
                    EngineState = EngineState.Stopped;
            }

            N2 = (float)Definition.N2ByN1.GetValue(N1);
            RPM = (float)Definition.RPMByN1.GetValue(N1);

            double thrust = 0;
            if (EngineState == EngineState.Runnning)
            {
                thrust = MaxThrust * Math.Pow(N1, 2.5);
                if (Definition.ThrustByPressureAltitude != null && AircraftSystems?.Aircraft?.State != null)
                    thrust *= Definition.ThrustByPressureAltitude.GetValue(AircraftSystems.Aircraft.State.AltitudeMSL);
                if (ReverseThrustState)
                    thrust *= -0.4;
            }

            Forces[0].Position = Position;
            Forces[0].Value = Definition.ThrustDirection * (float)thrust * 9.81f;

            UpdateFuel(dt, thrust);
        }

        /// <summary>
        /// Burns FuelBurnData's flow for N1 and altitude, or MaxThrustFuelBurn (kg/h) in
        /// proportion to thrust, shared by the selected tanks that hold fuel.
        /// </summary>
        void UpdateFuel(float dt, double thrust)
        {
            if (EngineState != EngineState.Runnning && EngineState != EngineState.Starting)
            {
                FuelFlow = 0;
                return;
            }
            float altitude = AircraftSystems?.Aircraft?.State != null ? AircraftSystems.Aircraft.State.AltitudeMSL : 0;
            FuelFlow = FuelBurnData != null
                ? FuelBurnData.GetValue(N1, altitude)
                : (float)(Definition.MaxThrustFuelBurn * Math.Max(0, thrust) / Math.Max(1, MaxThrust));

            GenericFuelTank[] tanks = AircraftSystems?.SelectedFuelTanks;
            if (tanks == null || tanks.Length == 0)
                return;
            int withFuel = 0;
            foreach (GenericFuelTank tank in tanks)
                if (tank.Remaining > 0)
                    withFuel++;
            if (withFuel == 0)
            {
                if (EngineState == EngineState.Runnning)
                    SetState(EngineState.Stopping);
                return;
            }
            double burnt = FuelFlow * dt / 3600.0 / withFuel;
            foreach (GenericFuelTank tank in tanks)
                if (tank.Remaining > 0)
                    tank.Remaining = Math.Max(0, tank.Remaining - burnt);
        }

        /// <summary>
        /// Jet exhaust is not modelled as wash on the airframe.
        /// </summary>
        public void GetWashVelocity(ref Vector3 point, ref Vector3 washVector)
        {
        }
    }
}
