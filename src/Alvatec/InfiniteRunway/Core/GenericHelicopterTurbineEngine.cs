/*
 * Simulates a helicopter turbine engine: each Update call turns throttle, pending start/stop
 * requests and flight state into N1, N2, RPM, a rotor lift force in Forces[0] and a propeller drag
 * force in Forces[1], then burns fuel. For Starting and Stopping, SetState only raises flags or
 * restarts a stopwatch, and Update acts on them on its next call. Starting eases N1 up to 0.2 over
 * 35 seconds. Running follows the throttle through GetThrust. Stopping waits 20 seconds before
 * Stopped, where N1 decays toward an airspeed-driven value.
 */
using Alvatec.Framework;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using System;
using System.Diagnostics;
using System.Linq;

namespace Alvatec.InfiniteRunway.Core
{
    public class GenericHelicopterTurbineEngine : GenericJetEngine
    {


        /// <summary>
        /// Start pending control flag.
        /// </summary>
        private bool startEnginePending;
        /// <summary>
        /// Stop pending control flag
        /// </summary>
        private bool stopEnginePending;

        /// <summary>
        /// Stopwatch used for shutdown sequence.
        /// </summary>
        private Stopwatch shutDownSequenceStopwatch = Stopwatch.StartNew();

        /// <summary>
        /// Timer used for Start up sequence.
        /// </summary>
        private float timer;

        /// <summary>
        /// current time used for start up sequence.
        /// </summary>
        private float currentTime;
        /// <summary>
        /// The current time taken for the animation to complete (depends on rate)
        /// </summary>
        private float currentAnimTime;

        /// <summary>
        /// interpolator to model drag on propeller using rudimentary RPM calcs.
        /// </summary>
        private TableInterpolator interpolator = new TableInterpolator(
      new double[]{        95, 120, 160 },
      new double[]{          1,    1,  0.01 });

        /// <summary>
        /// N1 when start sequence was initiated. (at which to start the interpolation)
        /// </summary>
        private float startN1;

        /// <summary>
        /// Last update time of fuel.
        /// </summary>
        private float updateTime;

        /// <summary>
        /// MaxRPM is the last output of RPMByN1 and IdleRPM its second, so that table needs at
        /// least two outputs. Update relies on Forces[0] being lift and Forces[1] drag.
        /// </summary>
        public GenericHelicopterTurbineEngine(IAircraftSystems aircraftSystems, EngineDefinition definition) : base(aircraftSystems, definition)
        {
            MaxRPM = (float)Definition.RPMByN1.Table2.Last();
            IdleRPM = (float)Definition.RPMByN1.Table2[1];
            // The switch point is 7.5% of MaxRPM, e.g. 450 when MaxRPM is 6000.
            PropellerModelSwitchRPM = MaxRPM * 0.075f;

            Forces = new Force[]
            {
                new Force(){ForceType  = ForceType.Lift},
                new Force(){ForceType  = ForceType.Drag},

            };
        }


        /// <summary>
        /// Skipping the sequence forces Running at once; otherwise a start is queued for Update.
        /// The base call runs after the state has been set.
        /// </summary>
        public override void AutoStart(bool skipStartupSequence)
        {
            if (skipStartupSequence)
            {
                SetState(EngineState.Runnning, true);
            }
            else
            {
                SetState(EngineState.Starting);
            }

            base.AutoStart(skipStartupSequence);
        }

        public override void SetState(EngineState engineState, bool forceImmediate = false)
        {
            if (engineState == EngineState.Runnning)
            {
                // N1 0.2 is the end of the start ramp, and FuelFlow 10 lets Update's Running
                // branch, which needs FuelFlow > 0, produce thrust on the next frame.
                N1 = 0.2f;
                N2 = (float)Definition.N2ByN1.GetValue(N1);
                RPM = (float)Definition.RPMByN1.GetValue(N1);
                stopEnginePending = false;
                startEnginePending = false;
                EngineState = EngineState.Runnning;
                FuelFlow = 10f;
            }
            else if (engineState == EngineState.Starting)
            {
                // EngineState is not changed here; Update consumes the flag and enters Starting.
                startEnginePending = true;
                stopEnginePending = false;
            }
            else if (engineState == EngineState.Stopping)
            {
                // Update measures the 20-second shutdown from this restart.
                shutDownSequenceStopwatch.Restart();
                startEnginePending = false;
                stopEnginePending = true;
            }
            else if (engineState == EngineState.Stopped)
            {
                // Forced stops zero the spool values at once; otherwise N1 is left for Update to
                // decay gradually.
                if (forceImmediate)
                {
                    targetInterpolationN1 = 0;
                    N1 = 0;
                    N2 = 0;
                    RPM = 0;
                    FuelFlow = 0;
                    EngineState = EngineState.Stopped;
                }
                else
                {
                    startEnginePending = false;
                    FuelFlow = 0;
                    EngineState = EngineState.Stopped;
                }
            }

            // The base receives only the requested state, never forceImmediate.
            base.SetState(engineState);
        }

        public override void AutoStop()
        {
            SetState(EngineState.Stopping);
            base.AutoStop();
        }

        public override void Update(float dt)
        {
            float tp = ThrottleLeverPosition;


            // For the user aircraft, leaving the available area or an active pushback forces zero
            // throttle. && binds tighter than ||, so each clause carries its own UserAircraft
            // check.
            if (AircraftSystems.Aircraft is UserAircraft &&
                InfiniteRunwayGame.Instance.CloudService.AirplaneOutOfAvailableArea ||
                AircraftSystems.Aircraft is UserAircraft && UserAircraft.Instance.State.IsPushbackActive)
            {
                tp = 0;
            }

            // Saved before any spool change, so it holds the previous frame's RPM.
            LastRPM = RPM;

            // A pending start is consumed once. The ramp starts from the current N1, so a restart
            // from a still-spinning engine continues without a jump.
            if (startEnginePending)
            {
                startEnginePending = false;
                EngineState = EngineState.Starting;
                //reset the interpolators.
                startN1 = N1;
                currentTime = 0;
                currentAnimTime = 35;
            }

            if (stopEnginePending)
            {
                stopEnginePending = false;
                EngineState = EngineState.Stopping;
            }

            if (EngineState == EngineState.Starting)
            {
                // x = elapsed / 35 with cubic easing. At 17.5 s from N1 0, x³ = 0.125 and N1 =
                // 0.025. Exceeding 0.19 needs x³ > 0.95, about 34.4 s, and the state then becomes
                // Running.
                targetInterpolationN1 = 0.2f;
                currentTime += dt;
                float x = currentTime / currentAnimTime;
                N1 = MathHelper.Lerp(startN1, targetInterpolationN1, x * x * x);
                N2 = (float)Definition.N2ByN1.GetValue(N1);
                RPM = (float)Definition.RPMByN1.GetValue(N1);

                if (N1 > 0.19)
                {
                    EngineState = EngineState.Runnning;
                }

                // Start-up lift is MaxThrust·N1^2.5, e.g. 0.0179·MaxThrust at N1 0.2.
                double pow = Math.Pow(N1, 2.5);
                double force1 = MaxThrust * pow;

                Forces[0].Position.X = Position.X;
                Forces[0].Position.Y = Position.Y;
                Forces[0].Position.Z = Position.Z;
                Forces[0].Value.Z = -(float)force1 * 9.81f;
            }
            else if (EngineState == EngineState.Runnning)
            {
                if (FuelFlow > 0)
                {
                    // N1 lags toward the throttle target, and thrustRatio feeds the drag
                    // calculation further down.
                    GetThrust(dt, tp, out double thrust, out var thrustRatio);

                    Forces[0].Position.X = Position.X;
                    Forces[0].Position.Y = Position.Y;
                    Forces[0].Position.Z = Position.Z;
                    Forces[0].Value.Z = -(float)thrust * 9.81f;
                    int applyRotorModel = 1;

                    // Engine 0 gets an upward thrust direction, which selects the collective
                    // branch below. Other engines keep their definition's direction and use the
                    // cyclic branch. This writes to the Definition object itself.
                    if (EngineIndex == 0)
                    {
                        Definition.ThrustDirection = new Vector3(0, 1, 0);
                    }

                    if (applyRotorModel != 0)
                    {
                        IUserAircraft aircraft = AircraftSystems.Aircraft;
                        float radarRotorDiameter = 20f;
                        float groundEffectFactor = 0.25f;
                        Vector3 position = aircraft.State.Position;
                        FlightSimUtils.ConvertFeetToMeters(aircraft.State.AltitudeAGL);
                        // Ground effect is ×1.25 on the ground and falls linearly to ×1 at 20 m
                        // AGL, e.g. 10 m gives (1 − 0.5)·0.25 + 1 = 1.125. Negative altitude is
                        // clamped to 0.
                        float altitudeAglMeters = Math.Max(0f, FlightSimUtils.ConvertFeetToMeters(aircraft.State.AltitudeAGL));
                        double groundEffectMultiplier = (1.0 - Math.Min(1.0, altitudeAglMeters / radarRotorDiameter))
                            * groundEffectFactor + 1.0;

                        // Axis values are divided by 1000 and halved, then scaled per axis. A full
                        // deflection of 1000 gives 0.125 pitch, 0.0625 roll and 0.25 yaw, with
                        // roll and yaw sign-inverted.
                        float pitchAxis = InputService.Instance.FlightCommands.PitchAxis.Value / 1000f * 0.5f;
                        float rollAxis = -(InputService.Instance.FlightCommands.RollAxis.Value / 1000f) * 0.5f;
                        float yawAxis = -(InputService.Instance.FlightCommands.YawAxis.Value / 1000f) * 0.5f;

                        pitchAxis *= 0.25f;
                        rollAxis *= 0.125f;
                        yawAxis *= 0.5f;

                        //calculate collective control.
                        if (Definition.ThrustDirection.Y == 1)
                        {
                            //hacky, but the Y up is for a collective pitch horizontal rotor (pitch back)
                            Matrix mr = Matrix.CreateFromYawPitchRoll(0, pitchAxis,  rollAxis);

                            // True airspeed is converted to knots, and the table scales thrust by
                            // 1 at 0 kt, 1.37 at 80 kt and 0.9 at 120 kt. The table is rebuilt
                            // every frame.
                            double speedFactor = AircraftSystems.Aircraft.State.TrueAirspeedVector.Length();
                            speedFactor = FlightSimUtils.ConvertMetersPerSecToKnots(speedFactor);
                            
                            TableInterpolator ti = new(
                                new double[] { 0, 80, 120 },
                                new double[] { 1, 1.37, 0.9 });

                            double speedFactor2 = ti.GetValue(speedFactor);

                            thrust = thrust * speedFactor2;

                            // Thrust times ground effect is applied along the pitch/roll-rotated
                            // Up vector, so stick input tilts the lift. All three components
                            // overwrite the Z value set above.
                            float force = (float)(thrust * groundEffectMultiplier);
                            Vector3 fdir = mr.Up * force * 9.81f;

                            Forces[0].Value.X = fdir.X;
                            Forces[0].Value.Y = fdir.Y;
                            Forces[0].Value.Z = fdir.Z;

                        }
                        else
                        {
                            //cyclic control.
                            thrust = yawAxis *  MaxThrust;
                            //apply force as forwards force.
                            Forces[0].Value.X = -(float)thrust * 9.81f;
                            // This branch uses yaw input times MaxThrust as a force along −X and
                            // clears Z.
                            Forces[0].Value.Z = 0;
                        }
                    }


                    //propeller drag factor.
                    double dragForce = 0;
                    // Drag applies only while thrustRatio is below 0.2, or always in reverse. For
                    // example, thrustRatio 0.05 gives dragRatio 0.75.
                    double drag = 0.2f - thrustRatio;
                    if (ReverseThrustState)
                    {
                        drag = 0.2f;
                    }
                    if (drag > 0 || ReverseThrustState)
                    {
                        double dragRatio = drag / 0.2f;
                        float blur = 1;
                        double density = SimInterface.Instance.Atmosphere.AirDensity;
                        double ias = AircraftSystems.Aircraft.State.TrueAirspeedVector.Length();

                        // Dynamic pressure 0.5·ρ·v² uses the true-airspeed magnitude, times the
                        // disk coefficient and the table factor. That factor is 1 up to 120 kt
                        // indicated and 0.01 at 160 kt.
                        dragForce = dragRatio
                            * 0.5
                            * density
                            * (double)blur
                            * (ias * ias)
                            * Definition.PropDiskDragCoeficient
                            * interpolator.GetValue(AircraftSystems.Aircraft.State.IndicatedAirspeedKts);
                    }

                    Forces[1].Position.X = Position.X;
                    Forces[1].Position.Y = Position.Y;
                    Forces[1].Position.Z = Position.Z;

                    // Drag is written as +Z, opposite to the −Z thrust convention.
                    Forces[1].Value.Z = (float)dragForce * 9.81f;

                    
                }
                else
                {
                    // FuelFlow drops to 0 when UpdateFuel finds the tanks empty, which shuts the
                    // engine here.
                    EngineState = EngineState.Stopped;
                }
            }
            else if (EngineState == EngineState.Stopping)
            {
                // Only after 20000 ms since SetState(Stopping) restarted the stopwatch.
                if (shutDownSequenceStopwatch.ElapsedMilliseconds > 20000)
                {
                    SetState(EngineState.Stopped);
                }
            }

            if (EngineState == EngineState.Stopping || EngineState == EngineState.Stopped)
            {
                FuelFlow = 0;

                // N1 decays toward IAS·1.25e-6 at 0.2 per second. For example, from N1 0.2 near
                // zero airspeed with dt 0.016, it drops about 0.00064 per frame. All lift
                // components and drag Z are cleared.
                targetInterpolationN1 = AircraftSystems.Aircraft.State.IndicatedAirspeedKts * 1.25e-6f;
                N1 += (targetInterpolationN1 - N1) * dt * 0.2f;
                N2 = (float)Definition.N2ByN1.GetValue(N1);
                RPM = (float)Definition.RPMByN1.GetValue(N1);

                Forces[0].Position.X = Position.X;
                Forces[0].Position.Y = Position.Y;
                Forces[0].Position.Z = Position.Z;
                Forces[0].Value.X = 0;
                Forces[0].Value.Y = 0;
                Forces[0].Value.Z = 0;
                Forces[1].Value.Z = 0;

            }

            // An Unknown state is normalised to Stopped.
            if (EngineState == EngineState.Unknown)
            {
                EngineState = EngineState.Stopped;
            }

            // Runs every frame in every state, but UpdateFuel throttles itself.
            UpdateFuel(dt);
        }




        /// <summary>
        /// V2 PROP model based on throttle position of a typical turboprop.
        /// assumes a fixed two blade propeller @ 2000 RPM
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="throttlePosition"></param>
        private void GetThrust2(float dt, float throttlePosition, out double force, out double thrustRatio)
        {
            // Each call overwrites the Definition's N1ByThrottle and RPMByN1 tables, which the
            // constructor and GetThrust also read.
            force = 0;
            thrustRatio = 0;

            //N1 is sometimes the thrust lever position as a percentage.
            Definition.N1ByThrottle = new TableInterpolator(
                new double[] { 0, 1 },
                new double[] { 0.08, 1 });

            Definition.RPMByN1 = new TableInterpolator(
               new double[] { 0, 0.5, 1 },
               new double[] { 1100, 2000, 2000 });
                        
            float powerHP = throttlePosition / 850f;


            N1 = (float)Definition.N1ByThrottle.GetValue(throttlePosition);
            RPM = (float)Definition.RPMByN1.GetValue(N1);

            //assume two blade propeller.
            float pitch = 2.311f;
            //assume 0 angle of attack , pitch ~ prop speed.
            float tas = AircraftSystems.Aircraft.State.IndicatedAirspeed;
            float rps = RPM / 60;
            // Advance ratio = speed / (rev/s · pitch), e.g. 50 / (33.3 · 2.311) ≈ 0.65 at 2000
            // RPM.
            float advRatio = tas / (rps * pitch);

            GraphicsManager.PushData("Advance Ratio", advRatio);
            GraphicsManager.PushData("RPM", RPM);
            GraphicsManager.PushData("Power (HP)", powerHP);

            targetInterpolationN1 = (float)Definition.N1ByThrottle.GetValue((double)throttlePosition);

            // The same first-order lag as GetThrust, but at 0.8 per second.
            N1 += (targetInterpolationN1 - N1) * dt * 0.8f;
            N2 = (float)Definition.N2ByN1.GetValue(N1);
            RPM = (float)Definition.RPMByN1.GetValue(N1);

            double pow = Math.Pow(N1, 2.5);
            force = MaxThrust * pow;
            thrustRatio = force / MaxThrust;

            float lookUp = (float)Definition.ThrustByPressureAltitude.GetValue(
                AircraftSystems.Aircraft.State.AltitudeMSL);

            force *= lookUp;

            GraphicsManager.PushData("force", force);

            if (ReverseThrustState)
            {
                force *= -0.4f;
                //simplified - taper to 0 as we reach 0 kts
                if (AircraftSystems.Aircraft.State.LocalGroundSpeedKts <= 0)
                {
                    float taper = 1 - AircraftSystems.Aircraft.State.GroundSpeedKts / 5f;
                    force *= taper;
                }
            }


            Forces[0].Position.X = Position.X;
            Forces[0].Position.Y = Position.Y;
            Forces[0].Position.Z = Position.Z;
            // This writes the thrust and drag forces itself rather than leaving that to Update.
            Forces[0].Value.Z = -(float)force * 9.81f;

            //propeller drag factor.
            double dragForce = 0;
            double drag = 0.2f - thrustRatio;
            if (ReverseThrustState)
            {
                drag = 0.2f;
            }
            if (drag > 0 || ReverseThrustState)
            {
                double dragRatio = drag / 0.2f;
                float blur = 1;
                double density = SimInterface.Instance.Atmosphere.AirDensity;
                double ias = AircraftSystems.Aircraft.State.TrueAirspeedVector.Length();

                dragForce = dragRatio
                    * 0.5
                    * density
                    * (double)blur
                    * (ias * ias)
                    * Definition.PropDiskDragCoeficient
                    * interpolator.GetValue(AircraftSystems.Aircraft.State.IndicatedAirspeedKts);
            }

            Forces[1].Position.X = Position.X;
            Forces[1].Position.Y = Position.Y;
            Forces[1].Position.Z = Position.Z;

            Forces[1].Value.Z = (float)dragForce * 9.81f;
        }

        private void GetThrust(float dt, float throttlePosition, out double force, out double thrustRatio)
        {
            targetInterpolationN1 = (float)Definition.N1ByThrottle.GetValue(throttlePosition);

            // First-order lag at 5.5 per second. For example, dt 0.02 and a gap of 0.5 move N1 by
            // 0.055.
            N1 += (targetInterpolationN1 - N1) * dt * 5.5f;
            N2 = (float)Definition.N2ByN1.GetValue(N1);
            RPM = (float)Definition.RPMByN1.GetValue(N1);

            double pow = Math.Pow(N1, 2.5);
            force = MaxThrust * pow;
            // thrustRatio is taken before the altitude scaling, so drag sees the unscaled ratio.
            thrustRatio = force / MaxThrust;

            float lookUp = (float)Definition.ThrustByPressureAltitude.GetValue(
                AircraftSystems.Aircraft.State.AltitudeMSL);

            force *= lookUp;

            if (ReverseThrustState)
            {
                // Reverse gives 40% thrust backwards. Once local ground speed is ≤ 0, it is scaled
                // by 1 − GroundSpeedKts/5, e.g. 0.6 at 2 kt.
                force *= -0.4f;
                //simplified - taper to 0 as we reach 0 kts
                if (AircraftSystems.Aircraft.State.LocalGroundSpeedKts <= 0)
                {
                    float taper = 1 - AircraftSystems.Aircraft.State.GroundSpeedKts / 5f;
                    force *= taper;
                }
            }
        }

        /// <summary>
        /// Updates fuel of userAircraft.
        /// </summary>
        /// <param name="dt"></param>
        private void UpdateFuel(float dt)
        {
            //if this isnt the user aircraft, just give it unlimited fuel for now.
            if (!(AircraftSystems.Aircraft is UserAircraft))
            {
                // Setting this every frame keeps Update's FuelFlow > 0 check passing for non-user
                // aircraft.
                FuelFlow = 1000;
                return;
            }

            if (FuelBurnData == null)
            {
                //no data for this aircraft.
                return;
            }

            // Time accumulates so tanks are drained about once per second, using the whole elapsed
            // interval.
            updateTime += dt;
            //dont update if too soon. it is dependant on state of aircraft mass - too cpu heavy.
            if (updateTime < 1f) { return; }

            // Live weight updates are paused while tank quantities change and re-enabled at the
            // end.
            UserAircraft.Instance.AircraftPhysics.DisableLiveWeightUpdates = true;

            if (EngineState != EngineState.Stopped)
            {
                // Fuel flow is looked up from N1 and MSL altitude.
                FuelFlow = (float)FuelBurnData.GetValue(N1, SimInterface.Instance.Aircraft.State.AltitudeMSL);

                int numActiveTanks = 0;
                double fuelRemaining = 0;

                //update all fuel tanks equally depending on engine needs.
                for (int i = 0; i < AircraftSystems.SelectedFuelTanks.Length; i++)
                {
                    GenericFuelTank tank = AircraftSystems.SelectedFuelTanks[i];
                    fuelRemaining += tank.Remaining;
                    if (tank.Remaining > 0)
                    {
                        numActiveTanks++;
                    }
                }

                if (fuelRemaining > 0)
                {
                    // Hourly flow times elapsed seconds / 3600, split equally among tanks holding
                    // fuel. For example, 360 per hour over 1 s is 0.1, or 0.05 each from two
                    // tanks.
                    double totalNeed = FuelFlow * updateTime / 3600;
                    for (int i = 0; i < AircraftSystems.SelectedFuelTanks.Length; i++)
                    {
                        if (AircraftSystems.SelectedFuelTanks[i].Remaining > 0)
                        {
                            AircraftSystems.SelectedFuelTanks[i].Remaining -= totalNeed / numActiveTanks;
                        }
                    }
                }
                else
                {
                    // Zero flow makes Update switch a running engine to Stopped.
                    FuelFlow = 0;
                }
            }
            else
            {
                if (EngineState == EngineState.Starting)
                {
                    FuelFlow = 10;
                }
            }

            UserAircraft.Instance.AircraftPhysics.DisableLiveWeightUpdates = false;
            UserAircraft.Instance.UpdateFuel(dt);
            // The accumulator restarts only after a completed drain pass.
            updateTime = 0;
        }


    }
}
