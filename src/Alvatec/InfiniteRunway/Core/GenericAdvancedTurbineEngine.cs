/*
 * Drives the start and shutdown states of a turbine engine on GenericJetEngine. It uses the same
 * AutoStart as GenericAdvancedJetEngine but a simpler SetState, with no receptacle,
 * ForceExternalGOH or EGT handling. Every Off request ends in Stopping at once, including an
 * aborted start, which also disengages the starter and restarts the stopwatch. Update only calls
 * the base, and GetThrust2 turns N1 into a thrust ratio and force through a table.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System.Diagnostics;


namespace Alvatec.InfiniteRunway.Core
{
    public class GenericAdvancedTurbineEngine : GenericJetEngine
    {
		Stopwatch shutDownSequenceStopwatch = new Stopwatch();
		bool startEnginePending;
		bool stopEnginePending;
		float timer;
		float currentTime;
		float currentAnimTime;
		float startN1;
		TableInterpolator interpolator;
        float updateTime;

        public GenericAdvancedTurbineEngine(IAircraftSystems aircraftSystems, EngineDefinition definition) : base(aircraftSystems, definition)
        {
        }

        /// <summary>
        /// On the ground it starts only with the parking brake set, throttle below 0.02 and idle
        /// lock on. In the air it always starts, with a starter duration of 60.
        /// </summary>
        public override void AutoStart(bool skipStartupSequence)
        {
            if (Aircraft.IsOnGround)
            {
                if (Aircraft.IsParkingBrakeEngaged && Aircraft.Throttle < 0.02 && Aircraft.EngineIdleLocked)
                {
                    AircraftSystems.FuelSystems.FuelValve = 1;
                    AircraftSystems.StarterSystem.Duration = AircraftSystems.RunningOnBattery ? 2.5f : 10;
                    AircraftSystems.StarterSystem.Engage(this);

                    if (skipStartupSequence)
                        SetState(EngineState.Running);
                    else
                        SetState(EngineState.Starting);
                }
            }
            else
            {
                // in air
                AircraftSystems.FuelSystems.FuelValve = 1;
                AircraftSystems.StarterSystem.Duration = 60;
                AircraftSystems.StarterSystem.Engage(this);

                if (skipStartupSequence)
                    SetState(EngineState.Running);
                else
                    SetState(EngineState.Starting);
            }
        }
        public override void SetState(EngineState engineState, bool forceImmediate = false)
        {
            // The start counters reset only when the request is forced, the parking brake is set
            // or the aircraft is airborne. The state changes below happen in every case.
            if (forceImmediate || Aircraft.ParkingBrakeEngaged|| !Aircraft.IsOnGround)
            {
                if (engineState == EngineState.Starting)
                {
                    startN1 = 0.0f;
                    currentTime = 0;
                    currentAnimTime = 0;
                    updateTime = 0;
                }
                else if (engineState == EngineState.Off)
                {
                    startN1 = 0.0f;
                    currentTime = 0;
                    currentAnimTime = 0;
                    updateTime = 0;
                }
            }

            startEnginePending = false;
            stopEnginePending = false;

            if (State == EngineState.Starting && engineState == EngineState.Off)
            {
                AircraftSystems.StarterSystem.Disengage();

                shutDownSequenceStopwatch.Restart();
            }
            else if (engineState == EngineState.Off)
                shutDownSequenceStopwatch.Stop();
            else if (engineState == EngineState.Running)
            {
                startN1 = _n1 > 2.0f ? _n1 : 2.0f;

                // A Running request sets Starting and keeps it, because the final step handles
                // only Starting and Off. startN1 is the current N1, or 2 if N1 is lower.
                _state = EngineState.Starting;

                shutDownSequenceStopwatch.Stop();
            }

            // A start request begins the start sequence; a stop runs the engine down.
            if (engineState == EngineState.Starting || engineState == EngineState.Off)
                _state = engineState == EngineState.Off ? EngineState.Stopping : engineState;
        }

        public override void AutoStop()
        {
            if (Aircraft.IsOnGround)
            {
                if (Aircraft.Throttle <= 0 || State == EngineState.Starting)
                {
                    // On the ground the engine stops only at zero throttle or while it is
                    // starting, and startN1 and N1 are zeroed straight away.
                    SetState(EngineState.Off);
                    startN1 = 0;
                    N1 = 0;
                }
            }
            else
                SetState(EngineState.Off);
        }
        public override void Update(float dt)
        {
            base.Update(dt);
        }

        void GetThrust2(float dt, float throttlePosition, out double force, out double thrustRatio)
        {
            var n1Value = (float)_n1;

            if(Aircraft.IsOnGround)
            {
                // On the ground, half the gap between the given throttle and the aircraft throttle
                // is added. For example, a table value of 0.4 with throttle 0.8 against 0.6 gives
                // 0.5.
                thrustRatio = interpolator.GetValue(n1Value) + (throttlePosition - Aircraft.Throttle) / 2;
            }
            else
            {
                thrustRatio = interpolator.GetValue(n1Value);
            }

            // The force scales the ratio by MaximumThrust, so 0.5 of 50000 gives 25000.
            force = thrustRatio * MaximumThrust;
        }

        void GetThrust(float dt, float throttlePosition, out double force, out double thrustRatio)
        {
            force = 0;
            thrustRatio = 0;
        }

		void UpdateFuel(float dt)
		{
        }
    }
}
