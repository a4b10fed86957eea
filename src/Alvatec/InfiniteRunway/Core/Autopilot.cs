namespace Alvatec.InfiniteRunway.Core
{
    using System;
    using System.Collections.Generic;

    using Alvatec.Framework;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Alvatec.InfiniteRunway;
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
            get
            {
                return this.enableLNAV;
            }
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
            get
            {
                return this.bankAngle;
            }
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
            get
            {
                return this.heading;
            }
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
            get
            {
                return this.climbRate;
            }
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
            get
            {
                return this.altitude;
            }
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
            get
            {
                return this.enableVnav;
            }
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
            get
            {
                return this.speed;
            }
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
            get
            {
                return this.approach;
            }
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
            get
            {
                return this.enableAirspeedClimb;
            }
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
            get
            {
                return (float)this.HeadingController.Target;
            }
            set
            {
                this.HeadingController.Target = value;
            }
        }

        public float TargetAltitude
        {
            get
            {
                return (float)this.AltitudeController.Target;
            }
            set
            {
                this.AltitudeController.Target = value;
            }
        }

        private float targetSpeed;

        public float TargetSpeed
        {
            get
            {
                return (float)this.SpeedController.Target;
            }
            set
            {
                this.SpeedController.Target = value;
            }
        }

        public float TargetBankAngle
        {
            get
            {
                return (float)this.BankAngleController.Target;
            }
            set
            {
                this.BankAngleController.Target = value;
            }
        }

        private bool negativeClimbRate = false;
        private float targetClimbRate = 0;

        public float TargetClimbRate
        {
            get
            {
                return this.negativeClimbRate ? -this.targetClimbRate : this.targetClimbRate;
            }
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

        /// <summary>
        /// The climb rate the autoland's auto vertical speed asks for.
        /// </summary>
        private double maxClimbRate;

        /// <summary>
        /// The flight plan VNAV flies: the situation's, while it has a waypoint at its current
        /// index.
        /// </summary>
        private FlightPlan fp
        {
            get
            {
                FlightPlan plan = InfiniteRunwayCore.Instance?.CurrentSituation?.FlightPlan;
                return plan != null && plan.CurrentIndex < plan.Waypoints.Count ? plan : null;
            }
        }

        /// <summary>
        /// The aircraft flies an online session while the ATC world is connected.
        /// </summary>
        private static bool IsOnlineSession => ATC.ATCManager.Instance?.World?.UDPClient?.IsConnected == true;

        /// <summary>
        /// The turn from the current heading onto the target, -180 to 180 degrees.
        /// </summary>
        private double calcDiffHeadingFromCurrentOnTarget(double target, double current)
        {
            double diff = (target - current) % 360;
            return diff > 180 ? diff - 360 : diff < -180 ? diff + 360 : diff;
        }

        /// <summary>
        /// VNAV descends to the TOD waypoint's altitude: the altitude hold takes it as its target
        /// and the climb-rate hold flies there.
        /// </summary>
        private void FlightPlan_OnDescent()
        {
            this.originalWaypointAltitude = this.vNavWaypoint.Altitude;
            this.AltitudeController.Target = this.vNavWaypoint.Altitude;
            this.altitude = true;
            this.climbRate = true;
        }

        /// <summary>
        /// VNAV climbs to the waypoint's altitude, easing the climb rate in from the one it
        /// had when the transition began over autopilotParameterRefreshTime.
        /// </summary>
        private void FlightPlan_OnClimb(float dt)
        {
            if (this.easeInTime == 0)
            {
                this.startVNavVS = this.aircraftState.VerticalSpeed;
            }
            this.FlightPlan_OnDescent();
            this.easeInTime = Math.Min(this.easeInTime + dt, this.autopilotParameterRefreshTime);
            this.targetVNavVS = (float)this.AltitudeController.Update(this.aircraftState.MSLAltitude, dt);
            this.TargetClimbRate = MathHelper.Lerp(this.startVNavVS, this.targetVNavVS, this.easeInTime / this.autopilotParameterRefreshTime);
            this.altitude = false;
        }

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
