/*
 * Simulates a propeller piston engine as a state machine over Stopped, Starting, Runnning and
 * Stopping. The constructor reads the EngineDefinition for position, MaxRPM and IdleRPM and sets
 * up one thrust Force. AutoStart, AutoStop, SetState and Update are explicit IAircraftEngine
 * members, so they can be called only through that interface. The first three only change the
 * state, open the fuel valve or snap RPM. Update then eases RPM toward a target set by the state,
 * turns RPM into a thrust force at the engine's position, and burns fuel evenly from the selected
 * tanks that hold fuel, stopping the engine when all are empty. Most other properties are plain
 * stores for cockpit and gauge values.
 */
using Alvatec.Framework;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway.Core
{
    public partial class PistonEngine : IAircraftPistonEngine
    {
        EngineNodeWrapper[] _nodes;
        bool _hasReverseThrust;
        float propellerModelSwitchRPM;
        float _washRadius;
        float _washFalloutDistance;
        /// <summary>
        /// The WashRadius and WashFalloutDistance setters keep these squares in step; writing the
        /// fields directly skips that.
        /// </summary>
        protected float washLengthSquared;
        protected float washRadiusSquared;
        float _washVelocity;
        bool _isAutoStart;
        float _manifoldPressure;
        public float _mixtureLeverPosition;
        public float _propellerLeverPosition;
        float _cowlFlap;
        float _alternateAir;
        public bool _leftMag;
        public bool _rightMag;
        float _tit;
        float _cht;
        float targetEGT;
        float _egt;
        ValueInterpolator _vacuum;
        float _hydraulicsPressure;
        float _hydraulicsFluidLevel;
        public float _throttleLeverPosition;
        ValueInterpolator _rpm;
        ValueInterpolator _oilTemperature;
        ValueInterpolator _oilPressure;
        float _fuelFlow;
        int _fuelPump;
        float _oilLevel;
        float _fuelPressure;
        float _fuelValve;
		int _engineIndex;
		Force[] _forces;
		IgnitionState _ignitionState;
		public TableInterpolator powerInterpolator;
		public TableInterpolator rpmInterpolator;
		bool startPending;
		bool stopPending;
		float targetRPM;
		double MAXIMUM_THRUST;
		double BSFCLow;
		double BSFCHigh;
        float updateTime;
        TableInterpolator densityAltitudeInterpolator;
        Vector3 position;
        /// <summary>
        /// Seconds spent in Starting; SetState(Starting) resets it and Update advances it.
        /// </summary>
        float startTime;

		//////////////////////////////////////////////////////////////////////////
		///                                                                    ///
		///     Properties                                                     ///
		///                                                                    ///
		//////////////////////////////////////////////////////////////////////////
		public EngineNodeWrapper[] Nodes {
			get {
				return _nodes;
			}
			set {
				_nodes = value;
			}
		}

        public bool HasReverseThrust
        {
            get
            {
                return _hasReverseThrust;
            }
            set
            {
                _hasReverseThrust = value;
            }
        }

        public float PropellerModelSwitchRPM
        {
            get
            {
                return propellerModelSwitchRPM;
            }
            set
            {
                propellerModelSwitchRPM = value;
            }
        }

		public Vector3 Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}

        public float WashRadius
        {
            get
            {
                return _washRadius;
            }
            set
            {
                _washRadius = value;
                washRadiusSquared = value * value;
            }
        }

        public float WashFalloutDistance
        {
            get
            {
                return _washFalloutDistance;
            }
            set
            {
                _washFalloutDistance = value;
                washLengthSquared = value * value;
            }
        }

        public float WashVelocity
        {
            get
            {
                return _washVelocity;
            }
            set
            {
                // Order matters: set WashRadius and WashFalloutDistance first. A velocity written
                // while either is 0 or less is stored as 0, and setting them later does not
                // restore it.
                if (WashRadius > 0 && WashFalloutDistance > 0)
                    _washVelocity = value;
                else
                    _washVelocity = 0;
            }
        }

        public float ManifoldPressure
        {
            get
            {
                return _manifoldPressure;
            }
            set
            {
                _manifoldPressure = value;
            }
        }

        public float MixtureLeverPosition
        {
            get
            {
                return _mixtureLeverPosition;
            }
            set
            {
                _mixtureLeverPosition = value;
            }
        }

        public float PropellerLeverPosition
        {
            get
            {
                return _propellerLeverPosition;
            }
            set
            {
                _propellerLeverPosition = value;
            }
        }

        public float CowlFlap
        {
            get
            {
                return _cowlFlap;
            }
            set
            {
                _cowlFlap = value;
            }
        }

        public float AlternateAir
        {
            get
            {
                return _alternateAir;
            }
            set
            {
                _alternateAir = value;
            }
        }

        public bool LeftMag
        {
            get
            {
                return _leftMag;
            }
            set
            {
                _leftMag = value;
            }
        }

        public bool RightMag
        {
            get
            {
                return _rightMag;
            }
            set
            {
                _rightMag = value;
            }
        }

		public float TIT {
			get {
				return _tit;
			}
			set {
				_tit = value;
			}
		}

		public float CHT {
			get {
				return _cht;
			}
			set {
				_cht = value;
			}
		}

		public float EGT {
			get {
				return _egt;
			}
			set {
				_egt = value;
			}
		}

		public float Vacuum {
			get {
				// Vacuum, RPM, OilTemperature and OilPressure keep their values in
				// ValueInterpolator objects made in the constructor, so those objects exist on
				// every instance.
				return _vacuum.Value;
			}
			set {
				_vacuum.Value = value;
			}
		}

		public float HydraulicsPressure {
			get {
				return _hydraulicsPressure;
			}
			set {
				_hydraulicsPressure = value;
			}
		}

        public float HydraulicsFluidLevel
        {
            get
            {
                return _hydraulicsFluidLevel;
            }
            set
            {
                _hydraulicsFluidLevel = value;
            }
        }

        public float ThrottleLeverPosition
        {
            get
            {
                return _throttleLeverPosition;
            }
            set
            {
                _throttleLeverPosition = value;
            }
        }

		public float RPM {
			get {
				return _rpm.Value;
			}
			set {
				_rpm.Value = value;
			}
		}

        public float OilTemperature
        {
            get
            {
                return _oilTemperature.Value;
            }
            set
            {
                _oilTemperature.Value = value;
            }
        }

        public float OilPressure
        {
            get
            {
                return _oilPressure.Value;
            }
            set
            {
                _oilPressure.Value = value;
            }
        }

        public float FuelFlow
        {
            get
            {
                return _fuelFlow;
            }
            set
            {
                _fuelFlow = value;
            }
        }

		public int FuelPump {
			get {
				return _fuelPump;
			}
			set {
                // Writing the value already held calls nothing; a different value goes to
                // UpdateFuelPump.
                if (_fuelPump != value)
                    UpdateFuelPump(value);
			}
		}

        public float OilLevel
        {
            get
            {
                return _oilLevel;
            }
            set
            {
                _oilLevel = value;
            }
        }

        public float FuelPressure
        {
            get
            {
                return _fuelPressure;
            }
            set
            {
                _fuelPressure = value;
            }
        }

        public float FuelValve
        {
            get
            {
                return _fuelValve;
            }
            set
            {
                _fuelValve = value;
            }
        }

		public int EngineIndex {
			get {
				return _engineIndex;
			}
			set {
				_engineIndex = value;
			}
		}

		public Force[] Forces {
			get {
				return _forces;
			}
			set {
				_forces = value;
			}
		}

		public IgnitionState IgnitionState {
			get {
				return _ignitionState;
			}
			set {
				_ignitionState = value;
			}
		}

        /// <summary>
        /// A stopped engine of the definition, at its place, with its propeller's thrust as
        /// Forces[0].
        /// </summary>
        public PistonEngine(IAircraftSystems aircraftSystems, EngineDefinition definition)
        {
            AircraftSystems = aircraftSystems;
            Definition = definition;
            position = definition.Position;
            MaxRPM = definition.MaxRPM;
            // IdleRPM is RPMByN1 at the N1 for throttle 0: if N1ByThrottle(0) is 0.2 and
            // RPMByN1(0.2) is 600, idle is 600. Without N1ByThrottle it looks up N1 0. Without
            // RPMByN1 idle is 0, and Starting then turns up only to 0.
            IdleRPM = definition.RPMByN1 == null ? 0 : (float)definition.RPMByN1.GetValue(definition.N1ByThrottle == null ? 0 : definition.N1ByThrottle.GetValue(0));
            _rpm = new ValueInterpolator(0, 0);
            _oilTemperature = new ValueInterpolator(0, 0);
            _oilPressure = new ValueInterpolator(0, 0);
            _vacuum = new ValueInterpolator(0, 0);
            // Update writes _forces[0] every frame, so any array put into Forces needs at least
            // one element.
            _forces = new Force[] { new Force() };
            EngineState = EngineState.Stopped;
        }

        /// <summary>
        /// May be null. Update reaches the aircraft and tanks through ?., so without systems the
        /// engine runs with no altitude factor, no airspeed cap and no fuel burn.
        /// </summary>
        public IAircraftSystems AircraftSystems { get; }

        public EngineDefinition Definition { get; set; }

        public EngineState EngineState { get; set; }

        /// <summary>
        /// The RPM of the previous frame, written at the top of Update before RPM moves.
        /// </summary>
        public float LastRPM { get; set; }
        public float MaxRPM { get; }
        public float IdleRPM { get; }
        /// <summary>
        /// Gives 0 when MaxRPM is 0 or less instead of dividing by it; 1350 of 2700 gives 0.5.
        /// </summary>
        public float NormalizedRPM => MaxRPM > 0 ? RPM / MaxRPM : 0;

        public float PropellerAngle { get; set; }

        public PropellerModelState PropellerState { get; set; }

        /// <summary>
        /// Opens the fuel valve and starts the engine, or with skipStartupSequence sets it running
        /// at idle at once.
        /// </summary>
        void IAircraftEngine.AutoStart(bool skipStartupSequence)
        {
            // Skipping goes to Runnning forced, so RPM jumps to IdleRPM. Otherwise the state
            // becomes Starting, unforced, and Update turns the propeller up.
            FuelValve = 1;
            ((IAircraftEngine)this).SetState(skipStartupSequence ? EngineState.Runnning : EngineState.Starting, skipStartupSequence);
        }

        /// <summary>
        /// Stopping never snaps RPM, so Update runs it down until it falls below 1% of MaxRPM and
        /// the state becomes Stopped.
        /// </summary>
        void IAircraftEngine.AutoStop()
        {
            ((IAircraftEngine)this).SetState(EngineState.Stopping);
        }

        /// <summary>
        /// Forced Runnning puts the propeller at idle and forced Stopped at rest; otherwise the
        /// state only changes and Update turns the propeller from where it is.
        /// </summary>
        void IAircraftEngine.SetState(EngineState engineState, bool forceImmediate)
        {
            // Every Starting request restarts the start clock, so a second start runs the full
            // duration again.
            if (engineState == EngineState.Starting)
                startTime = 0;
            // Only forced Runnning and forced Stopped touch RPM; forced Starting or Stopping
            // behave like unforced requests.
            if (forceImmediate && engineState == EngineState.Runnning)
                RPM = IdleRPM;
            else if (forceImmediate && engineState == EngineState.Stopped)
                RPM = 0;
            // Any state is accepted from any other. For example, an unforced Runnning from Stopped
            // lets Update raise RPM from 0 with the running formula.
            EngineState = engineState;
        }

        /// <summary>
        /// Running, the throttle sets the power: the definition's power rating by throttle
        /// (N1ByThrottle; the throttle itself without one), times its factor for the altitude
        /// (ThrustByPressureAltitude), and the RPM follows the power (RPMByN1). Starting, the
        /// starter turns the propeller up to idle in StartupDuration (default 5 s); stopping, it
        /// runs down. The propeller pulls with MaxThrust (kg) at MaxRPM standing still, as the
        /// square of the RPM; moving, with at most the power over the true airspeed (375 hp / mph,
        /// in newtons P / V) when the definition gives the engine's MaximumHorsepower. Fuel burns
        /// at MaxThrustFuelBurn (kg/h) times the power from the selected tanks that hold fuel; with
        /// none left the engine stops.
        /// </summary>
        void IAircraftEngine.Update(float dt)
        {
            LastRPM = RPM;
            // In Stopped and Stopping, power and the target stay 0, so RPM decays and no fuel
            // burns. This local targetRPM hides the field of the same name, which this method
            // leaves untouched.
            float power = 0, targetRPM = 0;
            if (EngineState == EngineState.Starting)
            {
                startTime += dt;
                float duration = Definition.StartupDuration > 0 ? Definition.StartupDuration : 5f;
                // With IdleRPM 600 and a duration of 5, 2 s in gives a target of 240. The state
                // turns Runnning on the frame the duration is reached, with power still 0 for that
                // frame.
                targetRPM = IdleRPM * Math.Min(1f, startTime / duration);
                if (startTime >= duration)
                    EngineState = EngineState.Runnning;
            }
            else if (EngineState == EngineState.Runnning)
            {
                // The lever field is read directly and clamped, so values outside 0 to 1 act as
                // the nearest end.
                float throttle = MathHelper.Clamp(_throttleLeverPosition, 0, 1);
                // Throttle 0.5 with no tables gives power 0.5 and a target RPM of 0.5 x 2700 =
                // 1350. An altitude factor of 0.8 would make the power 0.4 and the target 1080.
                power = Definition.N1ByThrottle == null ? throttle : (float)Definition.N1ByThrottle.GetValue(throttle);
                if (Definition.ThrustByPressureAltitude != null && AircraftSystems?.Aircraft?.State != null)
                    power *= (float)Definition.ThrustByPressureAltitude.GetValue(AircraftSystems.Aircraft.State.AltitudeMSL);
                targetRPM = Definition.RPMByN1 == null ? power * MaxRPM : (float)Definition.RPMByN1.GetValue(power);
            }
            // The propeller closes 2 x dt of its gap to the RPM each frame.
            RPM += (targetRPM - RPM) * Math.Min(1f, dt * 2f);
            // The easing above reaches 0 exactly only when dt is 0.5 or more, so the stop ends
            // below 1% of MaxRPM: 27 for 2700, or 0.01 when MaxRPM is below 1.
            if (EngineState == EngineState.Stopping && RPM < 0.01f * Math.Max(MaxRPM, 1))
                EngineState = EngineState.Stopped;

            double thrust = 0;
            if (EngineState == EngineState.Runnning)
            {
                // MaxThrust is in kg, and 9.81 turns it into newtons: 300 kg at 1350 of 2700 RPM
                // gives 300 x 9.81 x 0.25 = 735.75 N. With no MaxRPM, power is used linearly.
                thrust = Definition.MaxThrust * 9.81 * (MaxRPM > 0 ? Math.Pow(RPM / MaxRPM, 2) : power);
                // True airspeed arrives in knots and is converted to m/s. With no aircraft state
                // it is 0, and the power cap below is skipped.
                double airspeed = AircraftSystems?.Aircraft?.State == null ? 0 : FlightSimUtils.ConvertKnotsToMetersPerSecond(AircraftSystems.Aircraft.State.TrueAirspeed);
                // Power over speed gives newtons: 0.5 x 180 hp x 745.7 W/hp / 100 m/s = 671.13 N,
                // which caps the 735.75 N above.
                if (Definition.MaximumHorsepower > 0 && airspeed > 0)
                    thrust = Math.Min(thrust, power * Definition.MaximumHorsepower * 745.7 / airspeed);
            }
            // Written every frame, so when the engine is not running the force drops to zero
            // instead of keeping the last thrust.
            _forces[0].Position = position;
            _forces[0].Value = Definition.ThrustDirection * (float)thrust;

            // Fuel flow per hour scales with power, and nothing burns outside Runnning.
            _fuelFlow = EngineState == EngineState.Runnning ? Definition.MaxThrustFuelBurn * power : 0;
            GenericFuelTank[] tanks = AircraftSystems?.SelectedFuelTanks;
            // With no flow or no selected tanks the method ends here, and nothing is drawn from
            // any tank.
            if (_fuelFlow <= 0 || tanks == null || tanks.Length == 0)
                return;
            int withFuel = tanks.Count(tank => tank.Remaining > 0);
            // When every selected tank is empty the engine is sent to Stopping, after this frame's
            // thrust has already been set.
            if (withFuel == 0)
            {
                ((IAircraftEngine)this).SetState(EngineState.Stopping);
                return;
            }
            // The burn is split evenly among tanks that hold fuel and converted from per hour to
            // this frame. For example, 36 per hour with dt 1 and 2 tanks takes 0.005 from each,
            // never going below 0.
            foreach (GenericFuelTank tank in tanks)
                if (tank.Remaining > 0)
                    tank.Remaining = Math.Max(0, tank.Remaining - _fuelFlow * dt / 3600.0 / withFuel);
        }

        void UpdateTables()
		{
		}

        void UpdateFuel(float dt)
		{
		}

        public void GetWashVelocity(ref Vector3 point, ref Vector3 washVector)
        {
        }

        public IElectricalSwitch FuelPumpSwitch
        {
            get;
        }

        public IElectricalSwitch AlternatorSwitch
        {
            get;
        }

        public IElectricalSwitch StarterSwitch
        {
            get;
        }

        void UpdateThrottleLever(float value)
        {
        }

        void UpdateMixtureLever(float value)
        {
        }

        void UpdateFuelPump(int value)
        {
        }

        void UpdateEngineIndex(int value)
        {
        }
	}
}
