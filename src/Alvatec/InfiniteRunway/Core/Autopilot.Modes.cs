/*
 * Runs the autopilot once per frame. Update first lets AutoDeactivate drop the autopilot on
 * warning conditions, then retunes the altitude and speed gains from the aircraft's acceleration.
 * While still enabled, it runs each active mode in a fixed order, each writing fc.Roll, fc.Pitch
 * or fc.Thrust from its controller. Order decides which mode wins: approach and LNAV set roll
 * first, heading adds onto it, and bank-angle hold overwrites it last; pitch is zeroed when a
 * pitch-building mode is on, and altitude hold feeds the climb-rate target rather than the
 * controls. Sums of dt gate the slow steps, and RestoreState puts saved mode flags and targets
 * back.
 */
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
    /// The autopilot's modes flown each frame: heading, bank, climb rate, altitude, speed,
    /// approach, LNAV and VNAV along the flight plan, and the automatic disengage.
    /// </summary>
    public partial class Autopilot
    {
        /// <summary>
        /// Called once per frame; the timers below compare sums of dt with 1, 2 and 3. The gains
        /// are retuned even while disabled, but the controls are written only while Enabled.
        /// </summary>
        public void Update(float dt)
        {
            if (this.Enabled)
            {
                // Runs before the mode block, so a disengage it triggers takes effect this same
                // frame: Enabled is read again below.
                this.AutoDeactivate(dt);
            }

            // Settings need to be reconfigured on different configurations
            this.AltitudeController.Kp = 0.12 * (double)Math.Sqrt(2 * this.aircraftState.Acceleration.Y / 9.8);

            // For the altitude gain above, an Acceleration.Y of 9.8 gives 0.12·√2 ≈ 0.17, and a
            // negative value gives NaN.
            if (this.speedHoldMode == SpeedHoldMode.BySpeed)
            {
                // This equals 0.1·2·9.8·Acceleration.X/(dt·2.778) with a floor of 0.025: dt 0.02
                // and Acceleration.X 1 give about 35, while zero or negative acceleration gives
                // the 0.025 floor.
                this.SpeedController.Kp = (float)Math.Max((0.1f / dt) / (2.778f / (2.0f * 9.8 * this.aircraftState.Acceleration.X)), 0.025f);
            }
            else
            {
                // An Acceleration.X of 4.9 gives 0.03, and a negative value gives NaN.
                this.SpeedController.Kp = 0.03 * Math.Sqrt((2 * this.aircraftState.Acceleration.X / 9.8));
            }

            if (this.Enabled)
            {
                // Approach flies the latched heading with the bank target held within ±5, pitches
                // from the glide-slope controller on vertical speed, and holds thrust near the
                // current speed.
                if (this.approach == true)
                {
                    this.autoVerticalSpeed = false;
                    // Zero means not yet latched, so the first approach frame stores the current
                    // value; a reading that really is 0 is read again every frame.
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
                    // The heading controller's output plus the sine of the yaw angle, converted
                    // from degrees to radians (yaw 5° adds about 0.087), is then clamped to ±5 as
                    // the bank target.
                    double rollAngle =
                        (float)this.HeadingController.Update((float)this.aircraftState.Heading, dt)
                        + Math.Sin(this.aircraftState.AngleOfAttack.Yaw * (Math.PI / 180));
                    this.BankAngleController.Target = (float)Microsoft.Xna.Framework.MathHelper.Clamp((float)rollAngle, -5, 5);
                    this.fc.Roll = (float)this.BankAngleController.Update((float)this.aircraftState.Bank, dt);

                    // ILS
                    this.fc.Pitch =
                        (float)MathHelper.Clamp(
                            (float)this.ApproachGlideSlopeController.Update((float)this.aircraftState.VerticalSpeed, dt), -0.8f, 0.8f);

                    // Setup speed hold
                    this.SpeedHoldMode = SpeedHoldMode.BySpeed;
                    // This fixed low gain replaces the one computed at the top for this frame; the
                    // top recomputes it each frame, and approach overwrites it again.
                    this.SpeedController.Kp = 0.01;
                    this.SpeedController.FinalOutputModifier = 1f;
                    var target = Math.Floor((double)this.aircraftState.TrueAirspeed);

                    // The target trails the current speed: 112.4 gives 112, at or just under it,
                    // and 108.6 gives 109, just over it.
                    this.SpeedController.Target = this.aircraftState.TrueAirspeed > 110 ? (float)target : (float)(target + 1);

                    this.autoVerticalSpeed = false;
                    if (this.autolandGlideSlopeState == AutolandState.Captured && this.autolandLocalizerState == AutolandState.Captured)
                    {
                        // Counts seconds with both glide slope and localizer captured, and any
                        // frame without both starts the count over.
                        this.autoVerticalSpeedTimeThreshold += dt;
                    }
                    else
                    {
                        this.autoVerticalSpeedTimeThreshold = 0;
                    }
                    // After more than 2 continuous captured seconds, vertical speed hold aims at
                    // 900 and stores the negated controller output in maxClimbRate rather than on
                    // the controls.
                    if (autoVerticalSpeedTimeThreshold > 2)
                    {
                        this.autoVerticalSpeed = true;
                    }

                                        if (this.autoVerticalSpeed)
                    {
                        this.ClimbRateController.Target = 900;
                        this.maxClimbRate = -this.ClimbRateController.Update((float)this.aircraftState.VerticalSpeed, dt);
                    }
                    
                    // Speed brakes are retracted once per approach; the flag stops repeats, so
                    // brakes set again later in the approach stay out, and leaving approach clears
                    // it.
                    if (this.fc.SpeedBrakes > 0 && !this.autolandBrakesApplied)
                    {
                        this.fc.SpeedBrakes = 0;
                        this.autolandBrakesApplied = true;
                    }
                }
                else
                {
                    this.autolandBrakesApplied = false;
                }

                if (this.enableLNAV)
                {
                    // Takes a new heading target from LNAV only once more than a second of dt has
                    // piled up (roughly every 50 frames at dt 0.02), and LNAVController gets only
                    // that frame's dt.
                    this.headingUpdateCount += dt ;
                    if (this.headingUpdateCount > 1) { 
                        this.headingUpdateCount = 0;
                        this.EnableHeading = true;
                        this.HeadingController.Target = (float)this.LNAVController.Update((float)this.aircraftState.Latitude, dt);
                    }
                    
                    // The threshold grows only during approach with both beams captured. From 3
                    // seconds on, roll comes from bank hold alone; otherwise bank, heading and the
                    // yaw sine are summed, and either way this replaces the approach roll set
                    // above.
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
                    // Waiting watches for an IsTOD waypoint at the plan's current index, and until
                    // one comes, airspeed climb stays on.
                    if (this.vNavMode == VNAVMode.Waiting)
                    {
                        if (((Waypoint)this.fp[fp.CurrentIndex]).IsTOD)
                        {
                            this.enableAirspeedClimb = false;
                            this.VNavMode = VNAVMode.Transitioning;
                            this.vNavWaypoint = this.fp[fp.CurrentIndex];
                            // A waypoint below the aircraft starts a descent, otherwise a climb.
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
                        // While the current waypoint stays IsTOD, descent or climb is driven again
                        // every frame against it; once the plan moves past it, VNAV returns to
                        // Waiting.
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
                    // Airspeed climb adds onto fc.Pitch below, so zeroing first keeps its
                    // correction from piling up over frames.
                    this.fc.Pitch = 0;
                }

                if (this.speed)
                {
                    // BySpeed and ByThrottle both drive thrust, while ByPitch drives pitch
                    // instead, replacing the zeroed value.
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
                    // Adds the correction to whatever pitch is already set, such as speed-by-pitch
                    // output, then limits the sum to ±1.
                    this.fc.Pitch += (float)this.AirspeedClimbController.Update(this.aircraftState.IndicatedAirspeed, dt);
                    this.fc.Pitch = MathHelper.Clamp(this.fc.Pitch, -1, 1);
                }

                if (this.altitude)
                {
                    // Altitude hold moves no control itself: its output becomes the climb-rate
                    // target, which the block below uses when climbRate is also on.
                    this.ClimbRateController.Target =
                        (float)this.AltitudeController.Update((float)this.aircraftState.MSLAltitude, dt);
                }

                if (this.climbRate)
                {
                    // Negative climb rate mirrors the loop: the controller sees the negated
                    // vertical speed (a 500 descent reads as 500), and its output is negated into
                    // pitch.
                    if (this.negativeClimbRate)
                    {
                        this.fc.Pitch = (float)(-this.ClimbRateController.Update((float)-this.aircraftState.VerticalSpeed, dt));
                    }
                    else
                    {
                        this.fc.Pitch = (float)(this.ClimbRateController.Update((float)this.aircraftState.VerticalSpeed, dt));
                    }

                    // Speed by throttle already holds speed with thrust, so pitch then gets no
                    // airspeed term.
                    if (this.speedHoldMode != SpeedHoldMode.ByThrottle)
                    {
                        this.fc.Pitch += (float)this.AirspeedClimbController.Update((float)this.aircraftState.IndicatedAirspeed, dt);
                    }

                    this.fc.Pitch = Microsoft.Xna.Framework.MathHelper.Clamp(this.fc.Pitch, -1, 1);
                }

                if (this.heading == true)
                {
                    // Adds onto whatever roll is already set this frame, rather than replacing it.
                    this.fc.Roll += (float)this.HeadingController.Update((float)this.aircraftState.Heading, dt);
                }

                if (this.bankAngle)
                {
                    // Runs last, so bank hold overwrites every roll set above, limited to ±1.
                    this.fc.Roll =
                         (float)this.BankAngleController.Update((float)this.aircraftState.Bank, dt);

                    this.fc.Roll = MathHelper.Clamp(this.fc.Roll, -1, 1);
                }
            }
        }

        /// <summary>
        /// Raises apDisabledWarning from the checks below and turns the autopilot off once it is
        /// raised.
        /// </summary>
        private void AutoDeactivate(float dt)
        {
            if (this.Enabled)
            {
                bool ignoreFD = IsOnlineSession;
                bool disConnectAcComputing = (!ignoreFD) && (!IsOnlineSession);
                // In an online session the warning is first cleared, then raised again by brake
                // use beyond the setting, wind shear or engine failure.
                if (IsOnlineSession)
                {
                    if (this.Enabled)
                    {
                        if (!disConnectAcComputing)
                        {
                            this.apDisabledWarning = false;
                        }
                    }

                    // Trips when Aibreakes exceeds the auto-disengage setting divided by 100 by
                    // more than 0.05.
                    if ((this.fc.Aibreakes - 0.05) > (ApplicationSettings.Instance.APAutoDisengageThreshold / 100))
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

                    if (IsOnlineSession && this.Enabled)
                    {

                    }
                    else
                    {
                        if (this.speed && this.speedHoldMode == SpeedHoldMode.BySpeed)
                        {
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

                // The switch has only a true case: with VNAV on or its mode Waiting or
                // Transitioning, a missing flight plan raises the warning, and so does a true
                // airspeed under 120 while heading for an IsTOD waypoint.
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
                                this.apDisabledWarning = true;
                            }

                            break;
                        }
                }

                                if (ApplicationSettings.Instance.APAllowInFlight == false)
                {
                    // All three must hold: AGL over 200, heading hold on or a heading target over
                    // 10, and a bank target beyond 20 either way; for example, AGL 500 with
                    // heading on and a bank target of -25 meets them.
                    bool isInFlightWithAP = (this.aircraftState.AGL > 200) && (this.heading || this.HeadingController.Target > 10) && (Math.Abs(this.BankAngleController.Target) > 20 || Math.Abs(this.BankAngleController.Target) > 60);
                    if (isInFlightWithAP)
                    {
                        this.apDisabledWarning = true;
                        // Disengagement comes only after more than 2 seconds of this condition,
                        // counted over the frames' dt.
                        this.apDisabledWarningTime += dt;
                    }
                    else
                    {
                        // Resetting here makes the 2 seconds count only while the condition holds
                        // without a break.
                        this.apDisabledWarningTime = 0;
                    }

                    if (this.apDisabledWarningTime > 2)
                    {
                        this.Enabled = false;
                    }
                }
                // Whatever raised the warning turns the autopilot off, and because Update reads
                // Enabled again, no mode runs this frame.
                if (this.apDisabledWarning == true)
                {
                    this.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Writes a saved AutopilotState back through the mode properties, then onto the controller
        /// targets and VNAV fields. The flight plan's current waypoint also gets its saved altitude
        /// back, so fp must be set.
        /// </summary>
        public void RestoreState(AutopilotState state)
        {
            this.EnableHeading = state.EnableHeading;
            this.EnableClimbRate = state.EnableClimbRate;
            this.EnableAltitude = state.EnableAltitude;
            this.EnableVNAV = state.EnableVNav;
            // LNAV ends up on if either the saved state or the current autopilot has it on, and
            // only both off leaves it off.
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
            this.TargetClimbRate = state.TargetClimbRate;
            this.BankAngleController.Target = state.TargetBankAngle;
        }
    }
}
