/*
 * Drives the start and shutdown states of a jet engine on top of GenericJetEngine. AutoStart
 * checks the ground preconditions, opens the fuel valve, engages the starter and asks SetState for
 * Starting or Running. SetState resets the start counters, moves the receptacle and
 * ForceExternalGOH, and sets _state; even a Running request goes through Starting. A start aborted
 * at low N1 or EGT gets a 3-second grace on a stopwatch, and Update ends that grace by finishing
 * the stop.
 */
using Alvatec.Framework;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using System.Diagnostics;

namespace Alvatec.InfiniteRunway.Core
{
    public class GenericAdvancedJetEngine : GenericJetEngine
    {
		/// <summary>
		/// Set only on a Running request, to the air temperature plus 720 times startN1/MaximumN1.
		/// For example, startN1 2 of a MaximumN1 of 100 gives the air temperature plus 14.4.
		/// </summary>
		float targetEGT;
		float _egt;
		float _thrustPercentage;
		Stopwatch shutDownSequenceStopwatch = new Stopwatch();
		bool startEnginePending;
		bool stopEnginePending;
		float timer;
		float currentTime;
		float currentAnimTime;
		float startN1;
        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Backing Fields                                                 ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////
        float targetOilPressure;
        float targetOilTemperature;
        float updateTime;

        public float EGT
        {
            get
            {
                return _egt;
            }
            set
            {
                // Stores the value plus Scenery.AirTemperature, so written values are relative to
                // the air temperature: writing 900 at an air temperature of 15 reads back 915.
                _egt = value + Scenery.AirTemperature;
            }
        }

		public float ThrustPercentage 
		{
            get
            {
                return _thrustPercentage;
            }
            private set
            {
                _thrustPercentage = value;

                if (_thrustPercentage < 0)
                    _thrustPercentage = 0;
            }
		}

        public GenericAdvancedJetEngine(IAircraftSystems aircraftSystems, EngineDefinition definition) : base(aircraftSystems, definition)
        {
        }

        public override void AutoStart(bool skipStartupSequence = false)
        {
            if (Aircraft.IsOnGround)
            {
                if (Aircraft.IsParkingBrakeEngaged && Aircraft.Throttle < 0.02 && Aircraft.EngineIdleLocked)
                {
                    AircraftSystems.FuelSystems.FuelValve = 1;
                    // The starter runs for 2.5 on battery power and 10 otherwise; in the air it
                    // gets 60.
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
            // The counters reset and the receptacle moves only for Starting or Off requests, and
            // only when the request is forced, the parking brake is set or the aircraft is
            // airborne. On the ground with the brake off, the state changes below still happen.
            if (forceImmediate || Aircraft.ParkingBrakeEngaged || !Aircraft.IsOnGround)
            {
                if (engineState == EngineState.Starting)
                {
                    startN1 = 0.0f;
                    currentTime = 0;
                    currentAnimTime = 0;
                    updateTime = 0;

                    AircraftSystems.ReceptacleSystem.SetReceptacleExtended(true);
                    Aircraft.ForceExternalGOH = true;
                }
                else if (engineState == EngineState.Off)
                {
                    startN1 = 0.0f;
                    currentTime = 0;
                    currentAnimTime = 0;
                    updateTime = 0;

                    AircraftSystems.ReceptacleSystem.SetReceptacleExtended(false);
                    Aircraft.ForceExternalGOH = false;
                }
            }

            startEnginePending = false;
            stopEnginePending = false;

            if (State == EngineState.Starting && engineState == EngineState.Off)
            {
                AircraftSystems.StarterSystem.Disengage();

                // Aborting a start with N1 at least 5 and EGT above 650 writes EGT 900 through the
                // setter and skips the grace, so the final step sets Stopping at once.
                if (_n1 >= 5f && _egt > 650)
                {
                    EGT = 900;
                }
                else
                {
                    // Otherwise a 3-second grace starts, and the final step leaves _state at
                    // Starting. For example, aborting at N1 3 keeps Starting; 3 s later Update
                    // sets Off and SetState(Off) ends in Stopping.
                    shutDownSequenceStopwatch.Restart();
                }
            }
            else if (engineState == EngineState.Off)
                shutDownSequenceStopwatch.Stop();
            else if (engineState == EngineState.Running)
            {
                // A Running request starts from the current N1, or from 2 if N1 is lower, and
                // still enters Starting. So even skipStartupSequence spins up through the start.
                startN1 = _n1 > 2.0f ? _n1 : 2.0f;

                var startN1Percent = startN1 / MaximumN1;
                targetEGT = Scenery.AirTemperature + (720f * startN1Percent);

                _state = EngineState.Starting;

                shutDownSequenceStopwatch.Stop();
            }

            // A start request begins the start sequence; a stop (but an aborted start's grace) runs the engine down.
            if (engineState == EngineState.Starting || (engineState == EngineState.Off && !shutDownSequenceStopwatch.IsRunning))
                _state = engineState == EngineState.Off ? EngineState.Stopping : engineState;
        }

        public override void AutoStop()
        {
            if (Aircraft.IsOnGround)
            {
                if (Aircraft.Throttle <= 0 || State == EngineState.Starting)
                {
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

            // Both checks are needed because Elapsed keeps its value after Stop. _state is set to
            // Off first, so SetState takes its plain Off branch, stops the watch and ends in
            // Stopping.
            if (shutDownSequenceStopwatch.Elapsed.TotalSeconds >= 3f && shutDownSequenceStopwatch.IsRunning)
            {
                shutDownSequenceStopwatch.Stop();
                _state = EngineState.Off;
                SetState(EngineState.Off);
            }
        }

		void UpdateFuel(float dt, bool force = false)
		{
		}
    }
}
