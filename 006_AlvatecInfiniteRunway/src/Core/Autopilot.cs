namespace Alvatec.InfiniteRunway.Core
{
    using System;
    using System.Collections.Generic;

    using Alvatec.Framework;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Alvatec.InfiniteRunway;
    using Alvatec.InfiniteAtc;
    using System.Linq;

    /// <summary>
    /// Represents an Autopilot that can be controlled and used for a number of
    /// things:
    /// 
    /// - HDG (Heading Selector Mode): The autopilot will turn the aircraft
    ///   to the desired heading
    ///   
    /// - VS (Vertical Speed Selector Mode): The autopilot will fly up and down
    ///   based on the vertical speed dial
    ///   
    /// - ALT (Altitude Selector Mode): The autopilot will fly up and down
    ///   to arrive at the desired altitude. It will switch to
    ///   VS mode to get to the target altitude
    ///   
    /// - VNAV (Vertical Navigation Mode): The autopilot will use the FMS to get
    ///   to all the appropriate places, and will take the place of the VS
    ///   selector. You will still be able to select HDG.
    ///   
    /// - LNAV (Lateral Navigation Mode): The autopilot will use the FMS to get
    ///   horizontally to its target
    ///   
    /// - SPD (Airspeed Selector Mode): The autopilot will go up and down
    ///   to keep a specified airspeed
    /// 
    /// 
    /// 
    /// The settings that the user has control over are:
    ///  
    /// - Roll By Bank Angle/Roll by Heading
    ///   If an autopilot is using heading, it can either command a certain bank
    ///   angle or a certain rate of heading. The latter requires a new PID
    ///   (headingController), but is less realistic.
    /// 
    /// - Speed By VS/Speed By Pitch:
    ///   The autopilot can control the airspeed by changing the pitch. This
    ///   is probably less realistic than changing the vertical speed and
    ///   would require a PID (speedController).
    /// </summary>
    public partial class Autopilot
    {
        /// <summary>
        /// Update writes Roll, Pitch and Thrust into these flight commands. Modes run in a fixed
        /// order, and later modes overwrite or add to earlier outputs.
        /// </summary>
        private FlightCommands fc;

        private AircraftState aircraftState;

        private bool enableLNAV = false;
        private bool enableVnav = false;
        private bool enableAirspeedClimb = true;
        private bool bankAngle = false;
        private bool heading = false;
        private bool climbRate = false;
        private bool altitude = false;
        private bool speed = false;
        private bool approach = false;
        private bool autoVerticalSpeed = false;
        /// <summary>
        /// The initial value is Waiting, so VNAV holds altitude until a TOD waypoint becomes
        /// current.
        /// </summary>
        private VNAVMode vNavMode = VNAVMode.Waiting;

        /// <summary>
        /// An enum that represents the state of the autopilot.
        /// </summary>
        /// <remarks>
        /// The autopilot will either be waiting for TOD by maintaining its
        /// altitude, or it may be viewing VNAV as an auto-VS and transitioning
        /// to the next altitude.
        /// </remarks>
        public enum VNAVMode
        {
            /// <summary>
            /// The VNAV mode is waiting for TOD, holding its current altitude
            /// </summary>
            Waiting,

            /// <summary>
            /// We are transitioning (tEOD -> nextWaypoint.Altitude)
            /// </summary>
            /// <remarks>
            /// The nextWaypoint may be a TOD waypoint
            /// </remarks>
            Transitioning
        }

        private bool autolandBrakesApplied = false;
        private float autolandInitialVS = 0;
        private float autolandInitialHDG = 0;

        public enum AutolandState
        {
            Capturing,
            Captured
        }

        /// <summary>
        /// Both autoland states start as Captured, so the glide-slope timer can start counting
        /// immediately.
        /// </summary>
        private AutolandState autolandGlideSlopeState = AutolandState.Captured;

        public AutolandState AutolandGlideSlopeState
        {
            set
            {
                if (this.autolandGlideSlopeState != value)
                {
                    this.autolandGlideSlopeState = value;
                }
            }
        }

        private AutolandState autolandLocalizerState = AutolandState.Captured;

        public AutolandState AutolandLocalizerState
        {
            set
            {
                if (this.autolandLocalizerState != value)
                {
                    this.autolandLocalizerState = value;
                }
            }
        }

        public event EventHandler SpeedHoldModeChanged;

        public event EventHandler TargetAltitudeChanged;

        public event EventHandler TargetHeadingChanged;

        public event EventHandler TargetClimbRateChanged;

        public event EventHandler TargetSpeedChanged;

        private SpeedHoldMode speedHoldMode;

        public SpeedHoldMode SpeedHoldMode
        {
            set
            {
                if (this.speedHoldMode != value)
                {
                    this.speedHoldMode = value;
                    // Only a real change raises the event.
                    this.SpeedHoldModeChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public FlightCommands FlightCommands
        {
            set
            {
                this.fc = value;
            }
        }

        public AircraftState AircraftState
        {
            set
            {
                this.aircraftState = value;
            }
        }

        #region Public Autopilot Properties

        /// <summary>
        /// This packs the waypoint into the LNAV controller: latitude goes into
        /// DerivativeMeasurement and longitude becomes the target. A null value is ignored.
        /// </summary>
        public Alvatec.InfiniteRunway.Coordinate TargetWaypoint
        {
            set
            {
                if (value != null)
                {
                    this.lnavController.DerivativeMeasurement = value.Latitude;
                    this.lnavController.Target = value.Longitude;
                }
            }
        }

        public bool EnableLNAV
        {
            set
            {
                if (this.enableLNAV != value)
                {
                    this.enableLNAV = value;

                    // Switching LNAV also switches bank-angle hold and re-arms auto-disengage.
                    this.EnableBankAngle = value;
                    this.autolandBrakesApplied = false;
                    this.disableAutoDisengage = false;

                    // VNAV is reset to Waiting only while the autopilot is engaged and VNAV is
                    // off.
                    if (this.Enabled)
                    {
                        if (!this.enableVnav)
                        {
                            this.vNavMode = VNAVMode.Waiting;
                        }
                    }
                }
            }
        }

        private bool disableAutoDisengage = false;

        public bool DisableAutoDisengage
        {
            set
            {
                this.disableAutoDisengage = value;
            }
        }

        public bool EnableBankAngle
        {
            set
            {
                if (this.bankAngle != value)
                {
                    this.bankAngle = value;
                }
            }
        }

        public bool EnableHeading
        {
            set
            {
                if (this.heading != value)
                {
                    this.heading = value;
                }
            }
        }

        public bool EnableClimbRate
        {
            set
            {
                if (this.climbRate != value)
                {
                    this.climbRate = value;
                }
            }
        }

        public bool EnableAltitude
        {
            set
            {
                if (this.altitude != value)
                {
                    this.altitude = value;
                }
            }
        }

        public VNAVMode VNavMode
        {
            set
            {
                if (this.vNavMode != value)
                {
                    this.vNavMode = value;
                }
            }
        }

        public bool EnableVNAV
        {
            set
            {
                if (this.enableVnav != value)
                {
                    this.enableVnav = value;
                    if (value == true)
                    {
                        // When VNAV is re-enabled, a transition already in progress continues and
                        // is not restarted.
                        if (this.vNavMode != VNAVMode.Transitioning)
                        {
                            this.vNavMode = VNAVMode.Waiting;
                        }
                    }
                }
            }
        }

        public bool EnableSpeed
        {
            set
            {
                if (this.speed != value)
                {
                    this.speed = value;
                }
            }
        }

        public bool EnableApproach
        {
            set
            {
                if (this.approach != value)
                {
                    this.approach = value;
                    if (value == true)
                    {
                        // Zero means "not yet captured". Update latches the current vertical speed
                        // and heading on the next frame.
                        autolandBrakesApplied = false;
                        this.autolandInitialVS = 0;
                        this.autolandInitialHDG = 0;
                    }
                }
            }
        }

        public bool EnableAirspeedClimb
        {
            set
            {
                if (this.enableAirspeedClimb != value)
                {
                    this.enableAirspeedClimb = value;
                }
            }
        }

        public float TargetHeading
        {
            set
            {
                this.HeadingController.Target = value;
            }
        }

        public float TargetAltitude
        {
            set
            {
                this.AltitudeController.Target = value;
            }
        }

        private float targetSpeed;

        public float TargetSpeed
        {
            set
            {
                this.SpeedController.Target = value;
            }
        }

        public float TargetBankAngle
        {
            set
            {
                this.BankAngleController.Target = value;
            }
        }

        private bool negativeClimbRate = false;
        private float targetClimbRate = 0;

        public float TargetClimbRate
        {
            set
            {
                // The controller always works on a positive magnitude. The sign is kept apart and
                // reapplied in Update by negating both the measurement and the output.
                this.negativeClimbRate = value < 0;
                this.targetClimbRate = Math.Abs(value);
                this.ClimbRateController.Target = Math.Abs(value);
            }
        }

        #endregion

        #region Hidden Autopilot Properties

        private PIDController bankAngleController;
        private PIDController headingController;
        private PIDController airspeedClimbController;
        private PIDController climbRateController;
        private PIDController altitudeController;
        private PIDController speedController;
        private PIDController approachGlideSlopeController;
        private PIDController approachLocalizerController;

        /// <summary>
        /// The PIDController responsible for roll during bank angle mode.
        /// </summary>
        public PIDController BankAngleController
        {
            private get
            {
                return this.bankAngleController;
            }
            set
            {
                this.bankAngleController = value;
            }
        }

        /// <summary>
        /// The PIDController responsible for roll during heading mode.
        /// </summary>
        public PIDController HeadingController
        {
            private get
            {
                return this.headingController;
            }
            set
            {
                this.headingController = value;
            }
        }

        /// <summary>
        /// The PIDController responsible for pitch during target speed
        /// mode if target speed is controlled by pitch.
        /// </summary>
        public PIDController AirspeedClimbController
        {
            private get
            {
                return this.airspeedClimbController;
            }
            set
            {
                this.airspeedClimbController = value;
            }
        }

        public PIDController ClimbRateController
        {
            private get
            {
                return this.climbRateController;
            }
            set
            {
                this.climbRateController = value;
            }
        }

        public PIDController AltitudeController
        {
            private get
            {
                return this.altitudeController;
            }
            set
            {
                this.altitudeController = value;
            }
        }

        public PIDController SpeedController
        {
            private get
            {
                return this.speedController;
            }
            set
            {
                this.speedController = value;
            }
        }

        public PIDController ApproachGlideSlopeController
        {
            private get
            {
                return this.approachGlideSlopeController;
            }
            set
            {
                this.approachGlideSlopeController = value;
            }
        }

        public PIDController ApproachLocalizerController
        {
            private get
            {
                return this.approachLocalizerController;
            }
            set
            {
                this.approachLocalizerController = value;
            }
        }

        public PIDController LNAVController
        {
            private get
            {
                return this.lnavController;
            }
            set
            {
                this.lnavController = value;
            }
        }

        private List<PIDController> Controllers = new List<PIDController>();

        #endregion

        #region Autopilot Warning Properties

        private bool apDisabledWarning = false;

        /// <summary>
        /// This variable determines whether the autopilot should show the
        /// autopilot disabled warning or not
        /// </summary>
        /// <remarks>
        /// The autopilot shows a warning if it has manually disengaged, because
        /// the pilot should still be able to see what the autopilot is doing.
        /// </remarks>
        public bool AutopilotDisabledWarning
        {
            set
            {
                this.apDisabledWarning = value;
            }
        }

        private float apDisabledWarningTime = 0;

        #endregion

        #region Private Autopilot Calculation Properties

        private int originalWaypointAltitude;

        private Waypoint vNavWaypoint;

        private float targetVNavVS = 0;

        private float startVNavVS = 0;

        private float easeInTime = 0;

        #endregion

        private bool enabled = false;

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            private set
            {
                if (this.enabled != value)
                {
                    this.enabled = value;
                }
            }
        }

        public void Activate()
        {
            this.Enabled = true;
        }

        public void Deactivate()
        {
            this.Enabled = false;
        }

        private static Autopilot Instance = null;

        public Autopilot()
        {
            this.HeadingController = new PIDController();
            this.HeadingController.FinalOutputModifier = 45;
            this.HeadingController.ProportionalGain = 0.5;
            this.HeadingController.IntegralGain = 0.6;
            this.HeadingController.DerivativeGain = 20;
            this.HeadingController.DecayCoefficient = 0.98;
            this.BankAngleController = new PIDController();
            this.BankAngleController.ProportionalGain = 2;
            this.BankAngleController.FinalOutputModifier = 1;
            this.BankAngleController.IntegralGain = 10;
            this.BankAngleController.AntiWindup = true;
            this.AirspeedClimbController = new PIDController();
            this.AirspeedClimbController.ProportionalGain = 1;
            this.AirspeedClimbController.IntegralGain = 0;
            this.AirspeedClimbController.DerivativeGain = 20;
            this.ClimbRateController = new PIDController();
            this.ClimbRateController.ProportionalGain = 0.0005;
            this.ClimbRateController.IntegralGain = 0.0000;
            this.ClimbRateController.DerivativeGain = 0.002;
            this.ClimbRateController.DecayCoefficient = 0.999;
            // MaxDerivativeOut of 0 likely removes the derivative term's contribution, so this
            // controller effectively runs on proportional action alone.
            this.ClimbRateController.MaxProportionalIntegralOutAbsolute = double.MaxValue;
            this.ClimbRateController.MaxDerivativeOut = 0;

            this.AltitudeController = new PIDController();

            this.SpeedController = new PIDController();
            this.SpeedController.ProportionalGain = 1.0;
            this.SpeedController.FinalOutputModifier = 1.0;
            this.SpeedController.AntiWindup = true;
            this.SpeedController.MaximumIntegral = 2;
            this.SpeedController.MinimumIntegral = -2;
            this.SpeedController.IntegralGain = 10;

            this.ApproachGlideSlopeController = new PIDController();
            this.ApproachGlideSlopeController.ProportionalGain = 20;
            this.ApproachGlideSlopeController.FinalOutputModifier = 0.2;

            this.ApproachLocalizerController = new PIDController();
            this.ApproachLocalizerController.DecayCoefficient = 0.95;
            this.ApproachLocalizerController.FinalOutputModifier = 1;
            this.ApproachLocalizerController.ProportionalGain = 2;

            this.lnavController = new PIDController();
            this.lnavController.ProportionalGain = 0.50;
            this.lnavController.IntegralGain = 0;
            this.lnavController.MaximumIntegral = 45;
            this.lnavController.MinimumIntegral = -45;
            this.lnavController.DecayCoefficient = 0.99;
            // The value -1 is a placeholder until TargetWaypoint stores a latitude here.
            this.lnavController.DerivativeMeasurement = -1;

            // The list must hold every controller so that ResetControllers reaches all of them.
            this.Controllers = new List<PIDController>()
            {
                this.HeadingController,
                this.BankAngleController,
                this.AirspeedClimbController,
                this.ClimbRateController,
                this.AltitudeController,
                this.SpeedController,
                this.ApproachGlideSlopeController,
                this.ApproachLocalizerController,
                this.LNAVController
            };
        }

        private void ResetControllers()
        {
            foreach (PIDController c in this.Controllers)
            {
                c.Reset();
            }
        }

        private PIDController lnavController;

        private float autoVerticalSpeedTimeThreshold = 2;
        private float autopilotParameterRefreshTime = 0.5f;
        private float headingUpdateCount = 0;

        public void Update(float dt)
        {
            if (this.Enabled)
            {
                // Auto-disengage runs before any control output, so a trip stops the outputs
                // within this same frame.
                this.AutoDeactivate();
            }

            // Settings need to be reconfigured on different configurations
            this.AltitudeController.Kp = 0.12 * (double)Math.Sqrt(2 * this.aircraftState.Acceleration.Y / 9.8);

            if (this.speedHoldMode == SpeedHoldMode.BySpeed)
            {
                // The 0.1/dt term scales the gain inversely with frame time. The floor of 0.025
                // stops it from collapsing when acceleration is small.
                this.SpeedController.Kp = (float)Math.Max((0.1f / dt) / (2.778f / (2.0f * 9.8 * this.aircraftState.Acceleration.X)), 0.025f);
            }
            else
            {
                this.SpeedController.Kp = 0.03 * Math.Sqrt((2 * this.aircraftState.Acceleration.X / 9.8));
            }

            if (this.Enabled)
            {
                if (this.approach == true)
                {
                    this.autoVerticalSpeed = false;
                    // Zero doubles as "unset". A true reading of exactly 0 is therefore re-latched
                    // on the next frame.
                    if (this.autolandInitialVS == 0)
                    {
                        this.autolandInitialVS = (float)this.aircraftState.VerticalSpeed;
                    }

                                        if (this.autolandInitialHDG == 0)
                    {
                        this.autolandInitialHDG = (float)this.aircraftState.Heading;
                    }

                    // Maintain heading
                    this.HeadingController.Target = this.autolandInitialHDG;

                    this.altitude = false;
                    this.heading = true;
                    double rollAngle =
                        (float)this.HeadingController.Update((float)this.aircraftState.Heading, dt)
                        + Math.Sin(this.aircraftState.AngleOfAttack.Yaw * (Math.PI / 180));
                    // Approach roll demands are capped at ±5 degrees of bank.
                    this.BankAngleController.Target = (float)Microsoft.Xna.Framework.MathHelper.Clamp((float)rollAngle, -5, 5);
                    this.fc.Roll = (float)this.BankAngleController.Update((float)this.aircraftState.Bank, dt);

                    // ILS
                    this.fc.Pitch =
                        (float)MathHelper.Clamp(
                            (float)this.ApproachGlideSlopeController.Update((float)this.aircraftState.VerticalSpeed, dt), -0.8f, 0.8f);

                    // Setup speed hold
                    this.SpeedHoldMode = SpeedHoldMode.BySpeed;
                    this.SpeedController.Kp = 0.01;
                    this.SpeedController.FinalOutputModifier = 1f;
                    var target = Math.Floor((double)this.aircraftState.TrueAirspeed);

                    // The target is truncated airspeed, plus 1 knot at or below 110. This nudges
                    // slow approaches upward.
                    this.SpeedController.Target = this.aircraftState.TrueAirspeed > 110 ? (float)target : (float)(target + 1);

                    this.autoVerticalSpeed = false;
                    // Auto vertical speed starts only after both glide slope and localizer have
                    // stayed captured for more than 2 seconds. Losing either one resets the timer.
                    if (this.autolandGlideSlopeState == AutolandState.Captured && this.autolandLocalizerState == AutolandState.Captured)
                    {
                        this.autoVerticalSpeedTimeThreshold += dt;
                    }
                    else
                    {
                        this.autoVerticalSpeedTimeThreshold = 0;
                    }
                    if (autoVerticalSpeedTimeThreshold > 2)
                    {
                        this.autoVerticalSpeed = true;
                    }

                                        if (this.autoVerticalSpeed)
                    {
                        this.ClimbRateController.Target = 900;
                        this.maxClimbRate = -this.ClimbRateController.Update((float)this.aircraftState.VerticalSpeed, dt);
                    }
                    
                    // Speed brakes are retracted once per approach. After that the pilot can
                    // re-extend them.
                    if (this.fc.SpeedBrakes == true && !this.autolandBrakesApplied)
                    {
                        this.fc.SpeedBrakes = false;
                        this.autolandBrakesApplied = true;
                    }
                }
                else
                {
                    this.autolandBrakesApplied = false;
                }

                if (this.enableLNAV)
                {
                    // The LNAV heading target is recomputed only about once a second, so the
                    // heading controller is not chasing a target that moves every frame.
                    this.headingUpdateCount += dt ;
                    if (this.headingUpdateCount > 1) { 
                        this.headingUpdateCount = 0;
                        this.EnableHeading = true;
                        this.HeadingController.Target = (float)this.LNAVController.Update((float)this.aircraftState.Latitude, dt);
                    }
                    
                    // The approach timer is shared. After 3 seconds of capture, LNAV drops the
                    // heading and yaw terms and holds bank only.
                    if (this.autoVerticalSpeedTimeThreshold >= 3)
                    {
                        this.fc.Roll =
                            (float)this.BankAngleController.Update((float)this.aircraftState.Bank, dt);
                    }
                    else
                    {
                        this.fc.Roll =
                            (float)this.BankAngleController.Update((float)this.aircraftState.Bank, dt)
                            + (float)this.HeadingController.Update((float)this.aircraftState.Heading, dt)
                            + (float)Math.Sin(this.aircraftState.AngleOfAttack.Yaw * (Math.PI / 180));
                    }
                }

                if (this.enableVnav)
                {
                    if (this.vNavMode == VNAVMode.Waiting)
                    {
                        // This assumes fp is set and CurrentIndex is valid. Otherwise the lookup
                        // throws.
                        if (((Waypoint)this.fp[fp.CurrentIndex]).IsTOD)
                        {
                            this.enableAirspeedClimb = false;
                            this.VNavMode = VNAVMode.Transitioning;
                            this.vNavWaypoint = this.fp[fp.CurrentIndex];
                            // The direction follows from comparing the waypoint altitude with the
                            // current MSL altitude: below means descend, at or above means climb.
                            if (this.vNavWaypoint.Altitude < this.aircraftState.MSLAltitude)
                            {
                                // This is important for ease-in, since it
                                // should look like the actual
                                // changing of VS
                                this.FlightPlan_OnDescent();
                            }
                            else
                            {
                                this.FlightPlan_OnClimb(dt);
                            }
                        }
                        else
                        {
                            this.enableAirspeedClimb = true;
                        }
                    }
                    else if (this.vNavMode == VNAVMode.Transitioning)
                    {
                        if (((Waypoint)this.fp[fp.CurrentIndex]).IsTOD == true)
                        {
                            this.enableAirspeedClimb = false;

                            var waypoint = (Waypoint)this.fp[fp.CurrentIndex];

                            if (waypoint.Altitude < this.aircraftState.MSLAltitude)
                            {
                                this.FlightPlan_OnDescent();
                            }
                            else
                            {
                                this.FlightPlan_OnClimb(dt);
                            }
                        }
                        else
                        {
                            this.VNavMode = VNAVMode.Waiting;
                        }
                    }
                }

                // Put the elevator to 0
                if (this.enableAirspeedClimb || this.approach || this.climbRate || this.altitude)
                {
                    this.fc.Pitch = 0;
                }

                if (this.speed)
                {
                    if (this.speedHoldMode == SpeedHoldMode.BySpeed || this.speedHoldMode == SpeedHoldMode.ByThrottle)
                    {
                        this.fc.Thrust = (float)this.SpeedController.Update((float)this.aircraftState.TrueAirspeed, dt);
                    }
                    else if (this.speedHoldMode == SpeedHoldMode.ByPitch)
                    {
                        this.fc.Pitch = (float)this.SpeedController.Update((float)this.aircraftState.TrueAirspeed, dt);
                    }
                }

                if (this.enableAirspeedClimb)
                {
                    this.fc.Pitch += (float)this.AirspeedClimbController.Update(this.aircraftState.IndicatedAirspeed, dt);
                    this.fc.Pitch = MathHelper.Clamp(this.fc.Pitch, -1, 1);
                }

                // Altitude hold does not command pitch directly. It sets the climb-rate target
                // that the climb-rate block below then follows.
                if (this.altitude)
                {
                    this.ClimbRateController.Target =
                        (float)this.AltitudeController.Update((float)this.aircraftState.MSLAltitude, dt);
                }

                if (this.climbRate)
                {
                    if (this.negativeClimbRate)
                    {
                        this.fc.Pitch = (float)(-this.ClimbRateController.Update((float)-this.aircraftState.VerticalSpeed, dt));
                    }
                    else
                    {
                        this.fc.Pitch = (float)(this.ClimbRateController.Update((float)this.aircraftState.VerticalSpeed, dt));
                    }

                    if (this.speedHoldMode != SpeedHoldMode.ByThrottle)
                    {
                        this.fc.Pitch += (float)this.AirspeedClimbController.Update((float)this.aircraftState.IndicatedAirspeed, dt);
                    }

                    this.fc.Pitch = Microsoft.Xna.Framework.MathHelper.Clamp(this.fc.Pitch, -1, 1);
                }

                if (this.heading == true)
                {
                    // Heading output is added onto whatever roll earlier blocks produced.
                    this.fc.Roll += (float)this.HeadingController.Update((float)this.aircraftState.Heading, dt);
                }

                // Bank-angle mode runs last and overwrites all earlier roll output, including the
                // heading contribution above.
                if (this.bankAngle)
                {
                    this.fc.Roll =
                         (float)this.BankAngleController.Update((float)this.aircraftState.Bank, dt);

                    this.fc.Roll = MathHelper.Clamp(this.fc.Roll, -1, 1);
                }
            }
        }

        private void AutoDeactivate()
        {
            if (this.Enabled)
            {
                bool ignoreFD = Flight.Session.IsOnlineSession;
                bool disConnectAcComputing = (!ignoreFD) && (!Atc.Instance.isconnected);
                if (Flight.Session.IsOnlineSession)
                {
                    if (Flight.Session.AutopilotIsEnabled)
                    {
                        if (!disConnectAcComputing)
                        {
                            this.apDisabledWarning = false;
                        }
                    }

                    // The threshold setting is a percentage, so it is divided by 100. Air brakes
                    // more than 0.05 above it trip the warning.
                    if ((this.fc.Aibreakes - 0.05) > (HeliCore.Instance.options.Settings.APAutoDisengageThreshold / 100))
                    {
                        this.apDisabledWarning = true;
                    }

                    //WIND SHEAR AUTOPILOT DISCONNECT
                    if (this.aircraftState.WindshearDisconnectAutopilot)
                    {
                        this.apDisabledWarning = true;
                    }

                    if (this.aircraftState.EngineDie)
                    {
                        this.apDisabledWarning = true;
                    }

                    if (Flight.Session.IsOnlineSession && Flight.Session.AutopilotIsEnabled)
                    {

                    }
                    else
                    {
                        if (this.speed && this.speedHoldMode == SpeedHoldMode.BySpeed)
                        {
                            // Tolerances: 10 knots of speed error, 1200 of vertical speed error,
                            // and 10 degrees of heading or bank error.
                            double diffSpeed = Math.Abs((double)this.aircraftState.TrueAirspeed - (double)this.SpeedController.Target);
                            if (diffSpeed > 10)
                            {
                                this.apDisabledWarning = true;
                            }
                        }
                        if (this.climbRate || this.enableVnav)
                        {
                            if (Math.Abs(this.ClimbRateController.Target - this.aircraftState.VerticalSpeed) > 1200)
                            {
                                this.apDisabledWarning = true;
                            }
                        }
                        if (this.heading)
                        {
                            double diffHeading = this.calcDiffHeadingFromCurrentOnTarget((double)this.HeadingController.Target, this.aircraftState.Heading);
                            if (Math.Abs(diffHeading) > 10)
                            {
                                this.apDisabledWarning = true;
                            }
                        }
                        if (this.bankAngle){
                            double diffBankAngle = Math.Abs((double)this.aircraftState.Bank - (double)this.BankAngleController.Target);
                            if(diffBankAngle > 10){
                                this.apDisabledWarning = true;
                            }
                        }
                    }
                }

                // This condition is true whenever vNavMode holds either enum value, so the checks
                // below run on every call.
                switch (this.enableVnav == true || this.vNavMode == VNAVMode.Waiting || this.vNavMode == VNAVMode.Transitioning)
                {
                    case true:
                        {
                            if (this.fp != null)
                            {
                                if ((this.vNavMode == VNAVMode.Transitioning || (this.vNavMode == VNAVMode.Waiting && ((Waypoint)this.fp[fp.CurrentIndex]).IsTOD)) && aircraftState.TrueAirspeed < 120)
                                {
                                    this.apDisabledWarning = true;
                                }
                            }
                            else
                            {
                                // Without a flight plan the autopilot always disengages here.
                                this.apDisabledWarning = true;
                            }

                            break;
                        }
                }

                                if (HeliCore.Instance.options.Settings.APAllowInFlight == false)
                {
                    bool isInFlightWithAP = (this.aircraftState.AGL > 200) && (this.heading || this.HeadingController.Target > 10) && (Math.Abs(this.BankAngleController.Target) > 20 || Math.Abs(this.BankAngleController.Target) > 60);
                    if (isInFlightWithAP)
                    {
                        this.apDisabledWarning = true;
                        // Disengagement comes only after more than 2 seconds of this condition,
                        // measured with the global clock rather than dt.
                        this.apDisabledWarningTime += (float)Clock.Instance.ElapsedTime;
                    }
                    else
                    {
                        this.apDisabledWarningTime = 0;
                    }

                    if (this.apDisabledWarningTime > 2)
                    {
                        this.Enabled = false;
                    }
                }
                // Any warning set above disengages at once. The flag is cleared only by outside
                // code or by the online-session branch.
                if (this.apDisabledWarning == true)
                {
                    this.Enabled = false;
                }
            }
        }

        #region State Saving (Serialization)

        public void RestoreState(AutopilotState state)
        {
            this.EnableHeading = state.Heading;
            this.EnableClimbRate = state.EnableClimbRate;
            this.EnableAltitude = state.EnableAltitude;
            this.EnableVNAV = state.EnableVNav;
            // A saved false does not turn off LNAV that is already on. LNAV is disabled only when
            // both the saved and current values are false.
            if (state.EnableLNAV == false && this.enableLNAV == false)
            {
                this.EnableLNAV = false;
            }
            else
            {
                this.EnableLNAV = true;
            }

            this.EnableSpeed = state.EnableSpeed;
            this.EnableApproach = state.EnableApproach;
            this.autoVerticalSpeed = state.AutoVerticalSpeed;
           
            this.SpeedHoldMode = state.SpeedHoldMode;
            this.HeadingController.Target = state.TargetHeading;
            this.AltitudeController.Target = state.TargetAltitude;
            ((Waypoint)this.fp[fp.CurrentIndex]).Altitude = state.OriginalTargetWaypointAltitude;
            this.targetVNavVS = state.TargetVNavVS;
            this.startVNavVS = state.StartVNavVS;
            this.easeInTime = state.EaseInTime;
            this.VNavMode = state.VNavMode;
            this.SpeedController.Target = state.TargetSpeed;
            // This goes through the property so the sign flag is rebuilt.
            this.TargetClimbRate = state.TargetClimbRate;
            this.BankAngleController.Target = state.TargetBankAngle;
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            if (Autopilot.Instance != null)
            {
                Autopilot.Instance = null;
            }
        }

        #endregion
    }
}
