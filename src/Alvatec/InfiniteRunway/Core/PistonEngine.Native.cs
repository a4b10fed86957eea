/*
 * Runs one piston engine frame by frame. AutoStart, SetState and AutoStop move the engine between
 * Off, Starting and Running: a forced change is applied at once, and any other change only leaves
 * a start or stop pending flag. Update reads the lever fields and builds a target RPM from tables,
 * wind, density and altitude. It then moves the actual RPM toward that target, slowly along a
 * timed sequence while Starting or by spooling once started, and derives the other readings from
 * it. Last it gives each propeller node its RPM and pushes prop wash onto nearby bodies. The Pitch
 * setter and Update share _propellerLeverPosition: each writes what the other reads.
 */
using Alvatec.Framework;
using Alvatec.Framework.Extensions;
using Alvatec.Physics;
using LibNoise.Xna.Generator;
using Microsoft.Xna.Framework;
using System;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The piston engine as its engine framework runs it: ignition, start and stop sequences, RPM
    /// against the air and the propeller's pitch, temperatures and pressures, propeller wash.
    /// </summary>
    public partial class PistonEngine : Engine, IAircraftPistonEngine
    {
		/// <summary>
		/// Update reads this table with the wind speed and the propeller pitch. Every value in it
		/// is negative, so once it is scaled by the pitch factor it can only lower the target RPM.
		/// </summary>
		TableInterpolator powerSpeedInterpolator = new TableInterpolator { new XYTablePoint(763, -0.002f), new XYTablePoint(1500, -0.23f), new XYTablePoint(2500, -0.3f), new XYTablePoint(12000, -0.3f) };

        /// <summary>
        /// This runs at the start of every Update. While the aircraft is on the ground with
        /// ignition On, the throttle lever is replaced each frame by one minus the throttle result
        /// of its own current value.
        /// </summary>
        void UpdateIgnitionState()
        {
            if (Aircraft.IsOnGround && _ignitionState.Equals(IgnitionState.On))
            {
                var throttleResult = 1 - GetThrottleResult(_throttleLeverPosition);
                _throttleLeverPosition = throttleResult;
            }
        }

		//////////////////////////////////////////////////////////////////////////
		///                                                                    ///
		///     Auto-Start                                                     ///
		///                                                                    ///
		//////////////////////////////////////////////////////////////////////////

		public void AutoStart(bool skipStartupSequence)
		{
			// Need to set the fuelValve to 1 otherwise the engine will not automatically start 
			AircraftSystems.FuelSystems.FuelValve = 1;

			// The fuel pump is switched on only when it is off. Aircraft of class "CY-TRE" also
			// get their electrical pump switch set.
			if (_fuelPump == 0) {
				if (Aircraft.Class == "CY-TRE")
					AircraftSystems.FuelSystems.FuelPumpElectricalSwitch = 1;

				AircraftSystems.FuelSystems.FuelPump = 1;
			}

			// Skipping the sequence sets N1 to its maximum, N2 to 0.948 of its maximum and fuel
			// pressure to 25 right away.
			if (skipStartupSequence) 
			{
				SetState (EngineState.Running, true);
				_n1 = MaximumN1;
				_n2 = MaximumN2 * 0.948f;
				FuelPressure = 25;
			} 
			else 
			{
				SetState (EngineState.Starting);
				startPending = false;
			}
		}

		/// <summary>
		/// Nothing changes while a start is pending. A forced Starting resets fuel flow,
		/// temperatures and oil readings to zero, RPM to half of RPMSZ, pitch to MinPitch and the
		/// update clock to zero. A forced Off keeps the temperatures as they are. An unforced call
		/// only clears the stop request and the shutdown stopwatch, then raises startPending or
		/// stopPending.
		/// </summary>
		public virtual void SetState(EngineState engineState, bool forceImmediate = false)
		{
            if (!startPending)
            {
                if (forceImmediate)
                {
                    if (engineState == EngineState.Starting)
                    {
                        _ignitionState = IgnitionState.Starting;

                        _fuelFlow = 0;
                        _egt = 0;
                        _tit = 0;
                        _cht = 0;
                        _rpm.Value = RPMSZ / 2;
                        _oilPressure.Value = 0;
                        _oilTemperature.Value = 0;
                        OilLevel = 100;
                        Pitch = Maths.Deg2Rad(MinPitch);
                        updateTime = 0;
                    }
                    else if (engineState == EngineState.Off)
                    {
                        _ignitionState = IgnitionState.Off;
                        _fuelFlow = 0;
                        updateTime = 0;
                        Pitch = Maths.Deg2Rad(MinPitch);
                    }
                }
                else
                {
                    if (Aircraft.IsReplayMode)
                        AircraftSystems.StarterSystem.ReplayMode = true;

                    stopPending = false;
                    shutDownSequenceStopwatchActive = false;

                    if (engineState == EngineState.Starting)
                        startPending = true;
                    else if (engineState == EngineState.Off)
                        stopPending = true;
                }
            }
		}

		public virtual void AutoStop()
		{
			// On the ground below 27 km/h, the engine is stopped only with the throttle at or
			// below zero or while it is still Starting, and RPM is then pinned to 1280. Airborne
			// or faster, the stop is always requested. Both paths use an unforced SetState, so
			// they only request the change.
			if (Aircraft.IsOnGround && Math.Abs(Aircraft.Model.Scenery.GroundSpeedKmh) < 27) 
			{
				if (Aircraft.Throttle <= 0 || State == EngineState.Starting) 
				{
					SetState (EngineState.Off);
					_rpm.Value = 1280;
					RPM = 1280;
				}
			} 
			else
			{
				SetState(EngineState.Off);
			}
		}
        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Update                                                         ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////
        public override void Update(float dt)
        {
            // The lever is halved before the lerp. For example, with MinPitch 10 and MaxPitch 30
            // (both in degrees), a lever of 0.5 gives 0.25 and a pitch of 15°.
            var propellerLeverValue = _propellerLeverPosition / 2;
            var minPropPitch = _minPitch;
            propellerLeverValue = MathHelper.Lerp(minPropPitch, _maxPitch, propellerLeverValue);

            Pitch = Maths.Deg2Rad(propellerLeverValue);

            // The RPM before this frame, kept for the oil pressure change and the low-RPM rounding
            // further down.
            var rpmLast = _rpm.Value;

            UpdateIgnitionState();
            UpdateFuel(dt);

            var throttleResult = GetThrottleResult(_throttleLeverPosition);

            var mixturePercentage = _mixtureLeverPosition * 100;

            // The lever pitch is rescaled from MinPitch..MaxPitch onto MinPitch..11°. Continuing
            // the example, 15° becomes 10 + 5/20 × 1 = 10.25°.
            var pitch = minPropPitch + ((propellerLeverValue - minPropPitch) / (_maxPitch - minPropPitch) * (11.0f - minPropPitch));

            pitch = Maths.Deg2Rad(pitch);

            var rpmValue = rpmInterpolator.GetInterpolatedValueFor(mixturePercentage, throttleResult);

            var powerSpeedInterpolatedValue = powerSpeedInterpolator.GetInterpolatedValueFor(Scenery.WindSpeed, pitch);
            // This uses the field pitch that the Pitch property just set, not the local value
            // above. For example, 0.2 rad gives (30 − 0.2)/120 ≈ 0.248. On the ground the factor
            // is fixed at 0.5.
            var powerSpeedPitchFactor = (30f - this.pitch) / 120;

            if (Aircraft.IsOnGround)
                powerSpeedPitchFactor = 0.5f;

            powerSpeedInterpolatedValue *= powerSpeedPitchFactor;

            rpmValue += powerSpeedInterpolatedValue;
            rpmValue -= Scenery.Density * 1.5f;

            // The starting ramp and the running lerps below both chase targetRPM.
            targetRPM = rpmValue;

            // Between altitudes 0 and 15000, the table result is overwritten by linear bands: 1 up
            // to 5000, 0.8 at 8000, 0.4 at 12000 and 0.2 at 15000. For example, 6500 gives 1 −
            // 1500/3000 × 0.2 = 0.9. Outside that span the table value stays.
            var densityAltitude = densityAltitudeInterpolator.GetInterpolatedValueFor(throttleResult, mixturePercentage, (float)Scenery.Density);

            float alt = (float)Aircraft.AltitudeMsl;

            if (alt >= 0 && alt <= 5000)
                densityAltitude = 1f;
            else if (alt > 5000 && alt <= 8000)
                densityAltitude = 1 - (alt - 5000) / (8000 - 5000) * (1f - 0.8f);
            else if (alt > 8000 && alt <= 12000)
                densityAltitude = 0.8f - (alt - 8000) / (12000 - 8000) * (0.8f - 0.4f);
            else if (alt > 12000 && alt <= 15000)
                densityAltitude = 0.4f - (alt - 12000) / (15000 - 12000) * (0.4f - 0.2f);

            power *= densityAltitude;

            double thrust = 0;
            double fuelPowerValue = 0f;

            // Thrust exists only when fuel flow is above 1. Otherwise it stays 0, and so does the
            // thrust ratio.
            if (_fuelFlow > 1)
            {
                fuelPowerValue = powerInterpolator.GetInterpolatedValueFor(throttleResult, mixturePercentage) * MaximumHorsepower;
                thrust = 375 * fuelPowerValue / airspeedTrue;
            }

            MAXIMUM_THRUST = MaximumHorsepower / 200;

            var thrustRatio = thrust / MAXIMUM_THRUST;

            if (thrust < 0)
            {
                thrustRatio = 0;
            }

            // On battery power TIT reads 0. Otherwise TIT lerps from the sea-level ISA temperature
            // toward _maximumTIT by density altitude × throttle × a factor (0.925 with auto-start,
            // 0.5 without), less the air temperature.
            if (AircraftSystems.RunningOnBattery)
                _tit = 0;
            else
            {
                var titFactor = _isAutoStart ? 0.925f : 0.5f;

                _tit = MathHelper.Lerp(ISATemperatureSea, _maximumTIT, densityAltitude * throttleResult * titFactor);
                _tit -= Scenery.AirTemperature;

                var shaftPower = power * 745.7f;

                // With no thrust, EGT always lands between 600 and 650, because SmoothStep keeps
                // value2 within 0..1. A shaft power ratio of 0.5 to 0.8 × MaximumHorsepower gives
                // 650, and a ratio of 1.5 or more gives 600.
                if (thrustRatio > 0)
                    _egt = 650 + 225 * (shaftPower / MaximumHorsepower);
                else
                {
                    var lowPower = MaximumHorsepower * 0.8f;
                    float value2 = 1 - ((shaftPower / lowPower) - 0.5f);
                    value2 = MathHelper.SmoothStep(0, 1, value2);

                    if (value2 > 0)
                        _egt = MathHelper.Lerp(600, 650, value2);
                    else
                        _egt = MathHelper.Lerp(450, 600, 1 + value2);
                }
            }

            // While Starting, the start-of-sequence ramp runs. Ignition turns On after 20 s of
            // timer, and all three clocks restart then.
            if (State == EngineState.Starting)
            {
                var sequenceDuration = 20f;
                var starterEngaged = AircraftSystems.StarterSystem.Engaged;
                var starterRpmLerp = _ignitionState.Equals(IgnitionState.Starting) ? 0.1f : 0.2f;

                // After 20 s of timer, ignition turns On and all sequence clocks restart from
                // zero, once.
                if (timer >= sequenceDuration && !_ignitionState.Equals(IgnitionState.On))
                {
                    _ignitionState = IgnitionState.On;

                    currentTime = 0;
                    currentAnimTime = 0;
                    timer = 0;
                }

                // currentTime advances at dt/2.5, so its 30-unit ramp spans 75 s. The lerp at 1029
                // then keeps only 0.1 of the ramped value (0.2 once ignition is On, 0.5 at
                // currentTime 0). For example, at currentTime 15 with the starter engaged, the
                // ramp is halfway, and the kept RPM is 0.05 of the way from startN1 to the target.
                if (currentTime < sequenceDuration + 10)
                {
                    var currentTimeLerp = currentTime / (sequenceDuration + 10);

                    if (_ignitionState.Equals(IgnitionState.Starting) && starterEngaged)
                        _rpm.Value = MathHelper.Lerp(startN1, targetRPM, Math.Min(currentTimeLerp, 1));
                    else
                        _rpm.Value = MathHelper.Lerp(startN1, targetRPM, Math.Min(currentTimeLerp + 0.7f, 1));
                }
                else
                    _rpm.Value = targetRPM;

                _rpm.Value = MathHelper.Lerp(startN1, _rpm.Value, currentTime > 0 ? starterRpmLerp : 0.5f);

                // After the restart at 20 s, currentTime needs 30 s to reach 12. The engine
                // therefore turns Running, set directly rather than through SetState, about 50
                // simulated seconds after Starting began.
                if (currentAnimTime >= 10 && currentTime >= 12f && _ignitionState.Equals(IgnitionState.On))
                {
                    _state = EngineState.Running;
                }

                timer += dt;
                currentTime += (dt / 2.5f);
                currentAnimTime += dt;
            }
            else
            {
                // Once started, RPM moves only when it is further from the target than the
                // spooling band: 2500 up to half throttle, narrowing to 1700 at full throttle.
                // Rising uses the mixture lerp, about 0.097 at 100 % mixture. Falling uses 0.1. A
                // stall switches the ignition off instead.
                var engineSpoolingRpm = 2500f;

                if (throttleResult > 0.5f)
                    engineSpoolingRpm -= (throttleResult - 0.5f) * 2f * 800f;

                var multiplier = 0.25f - (mixturePercentage * 0.25f / 100f);
                var mix = 0.1f - (((mixturePercentage - 5f) / 35f) * 0.001f) - multiplier;

                if (Math.Abs(_rpm.Value - targetRPM) > engineSpoolingRpm)
                {
                    if (!IsEngineStalling())
                    {
                        if (_rpm.Value < targetRPM)
                            _rpm.Value = MathHelper.Lerp(_rpm.Value, targetRPM, mix);
                        else
                            _rpm.Value = MathHelper.Lerp(_rpm.Value, targetRPM, 0.1f);
                    }
                    else
                        _ignitionState = IgnitionState.Off;
                }

                // The clocks are zeroed here, so the next start sequence begins from zero.
                timer = 0;
                currentTime = 0;
                currentAnimTime = 0;
            }

            var ignitionStateLerp = _ignitionState.Equals(IgnitionState.Starting) ? 0.01f : 0.025f;

            // With ignition and engine both Off and the fuel pump below 1, RPM decays by 10 % per
            // frame and the target follows it down. While Running with ignition On or Starting,
            // RPM lerps toward the target by 0.025, or 0.01 during Starting ignition.
            if (_ignitionState.Equals(IgnitionState.Off) && _state.Equals(EngineState.Off) && AircraftSystems.FuelPump < 1) 
            {
                _rpm.Value = MathHelper.Lerp (_rpm.Value, 0, 0.1f);
                targetRPM = _rpm.Value;
            } 
            else 
            {
                if ((_ignitionState.Equals (IgnitionState.On) || _ignitionState.Equals (IgnitionState.Starting)) && _state.Equals (EngineState.Running))
                    _rpm.Value = MathHelper.Lerp (_rpm.Value, targetRPM, ignitionStateLerp);
            }

            // Within 0.1 RPM of the target, the value snaps onto it.
            if (Math.Abs(_rpm.Value - targetRPM).IsCloseTo(0, 0.1f))
                _rpm.Value = targetRPM;

            _rpm.Value = Math.Max(0f, _rpm.Value);

            if (!_ignitionState.Equals(IgnitionState.Off) && !_ignitionState.Equals(IgnitionState.Starting) && !_state.Equals(EngineState.Starting))
                _rpm.Value += Scenery.Turbulence * 2;

            // At 0.95 throttle or more with wind turbulence of at least 4, Perlin noise sampled at
            // the camera position is taken off the RPM.
            if (Aircraft.Throttle >= 0.95f && Aircraft.WindTurbulence >= 4)
                _rpm.Value -= (ushort)(((180 + new Perlin().GetValue(Aircraft.CameraPosition.X, Aircraft.CameraPosition.Y, Aircraft.CameraPosition.Z)) * 10) - 100);

            ComputePropWash();

            if (!_ignitionState.Equals(IgnitionState.Off) && !_ignitionState.Equals(IgnitionState.Starting))
                StallHandling();

            var centerOfGravity = Aircraft.Definition.WeightAndBalanceDefinition.CenterOfGravity;

            for (int propIndex = 0; propIndex < _nodes.Length; propIndex++)
            {
                // rR is the wind speed over the RPM per second, capped at 1.
                var rR = Math.Min(Scenery.WindSpeed / (_rpm.Value / SecondsToMinutes), 1f);
                var propX = _nodes[propIndex].Node.RelativePosition.X;
                var X = Math.Abs(propX / (centerOfGravity * 1.5f));
                // With UseNewRPM: an rR of 0 gives the aligned RPM, auto-start gives 3540 + 276 ×
                // the node's X (X = −2 gives 2988), and any other case gives the rounded RPM × rR.
                // Without UseNewRPM, the rounded RPM × rR is always used. An overclocked flight
                // passes targetRPM instead.
                var newrp = Aircraft.BSPConfig.Engine.UseNewRPM ? rR == 0 ? MathHelperEx.IntervalAlignment(_rpm.Value, 100, 5, 16000) : _isAutoStart ? 3540 + 276 * propX : MathHelperEx.ClampedRoundNearest(_rpm.Value * rR) : MathHelperEx.ClampedRoundNearest(_rpm.Value * rR);
                var dudeRpm = Aircraft.Model.Flight.Configuration.IsOverClocked ? targetRPM : newrp;

                // Nodes lying further than 1.62 × the centre of gravity along X get 5 RPM less.
                if (X > 1.08f)
                    dudeRpm -= 5;

                _nodes[propIndex].Node.SetParam(_nodes[propIndex].Rpm, dudeRpm);
            }

            // Nothing later in Update changes _rpm.Value, so after each Update it is never below
            // 35 % of MaximumRPM. The nodes above were set before this floor applied.
            if (_rpm.Value < 0.35f * MaximumRPM)
                _rpm.Value = 0.35f * MaximumRPM;

            if (_rpm.Value < 1600 && State.Equals(EngineState.Running))
                RPM = MathHelperEx.RoundToNearest(rpmLast, 1280);

            // With ignition Running, oil pressure eases toward 60 (5 % per frame) while RPM is
            // below fuel flow / 20, and toward 42 (4 %) otherwise, then adds the RPM change in
            // tens. In any other ignition state it rises by 10 per frame.
            if (_ignitionState == IgnitionState.Running)
            {
                if (_rpm.Value < _fuelFlow / 20)
                    OilPressure += (60 - OilPressure) * 0.05f;
                else
                    OilPressure += (42 - OilPressure) * 0.04f;

                _oilPressure.Value += MathHelperEx.RoundToNearest(_rpm.Value - rpmLast, 10) / 10;
            }
            else
                OilPressure += 10f;

            _oilPressure.Value = MathHelperEx.Clamp(_oilPressure.Value * dt, 0, MAX_OIL_PRESSURE);
            // Hydraulic pressure is 0.2 × density, or 0.2 when density is not positive, then
            // reduced by the hydraulics damage below.
            _hydraulicsPressure = Scenery.Density > 0 ? Scenery.Density * 0.2f : 0.2f;
            _egt = Math.Max(Scenery.AirTemperature, _egt);
            _tit = Math.Max(Scenery.AirTemperature, _tit);
            // Fluid and oil levels start from 100 and lose their system's part damage.
            _hydraulicsFluidLevel = 100 - AircraftSystems.HydraulicsSystem.PartDamage;
            _oilLevel = 100 - AircraftSystems.OilSystem.PartDamage;
            _hydraulicsPressure -= AircraftSystems.HydraulicsSystem.PartDamage;
            _oilTemperature.Value = 1000 - 500 * (1 - _egt / EGT_ZERO_LOAD_WARM_HOT) * (0.9f - (_oilLevel / 3));
            _oilTemperature.Value *= _oilTemperature.Value;
            _vacuum.Value = 1200;

            if ((res_cowl_flaps_none_exists && Aircraft.BSPConfig.Engine.AnalogPropMode) || _cowlFlap > 0)
            {
                var COWLFLAPTEMPLOWRANGE = 50;
                var TEMP_HIGH_RANGE = 350;
                var TEMP_LOW_RANGE = 250;
                var value2 = COWLFLAPTEMPLOWRANGE / (TEMP_HIGH_RANGE - COWLFLAPTEMPLOWRANGE);
                var value3 = (TEMP_LOW_RANGE - COWLFLAPTEMPLOWRANGE) / (TEMP_HIGH_RANGE - COWLFLAPTEMPLOWRANGE);
                // Open cowl flaps bring CHT closer to the EGT cap of 500. At flap 1, CHT is
                // exactly min(EGT, 500).
                var cowlFlapLerp = (1 - _cowlFlap) / 3;

                _cht = MathHelper.Lerp(180 + (_fuelFlow * 10) + (value3 - value2), Math.Min(EGT, 500), 1 - cowlFlapLerp);
            }
            else
            {
                var cowlFlapLerp = (1 - _cowlFlap) / 3;
                // At flap 0, CHT goes two thirds of the way from 170 toward min(EGT, 500). With
                // EGT 650 that gives 170 + 330 × 2/3 = 390.
                _cht = MathHelper.Lerp(170, Math.Min(EGT, 500), 1 - cowlFlapLerp);
            }

            // Above-freezing air adds 40 to CHT. CHT is then floored at the air temperature, as
            // EGT and TIT were.
            if (Scenery.AirTemperature > 0)
                _cht += 40;

            _cht = Math.Max(Scenery.AirTemperature, _cht);
        }

        /// <summary>
        /// Pitch in radians
        /// </summary>
        public double Pitch
        {
            get
            {
                return pitch;
            }
            // Setting the pitch also rewrites the lever position that Update reads, mapped into
            // 0..0.5, or 0.5 past MaxPitch. Each Update then sets Pitch again from that lever.
            set
            {
                pitch = value;
                var max = this._maxPitch;
                var min = this._minPitch;
                var value2 = 53.2f;
                var num3 = value > value2 ? min + (value - value2) * (max - min) / (max - value2) : min;
                var rad2Deg = Maths.RadianToDegrees((float)num3);
                _propellerLeverPosition = rad2Deg > _maxPitch ? 0.5f : rad2Deg.MapRange((float)_minPitch, (float)_maxPitch, 0, 0.5f, true);
            }
        }

        /// <summary>
        /// In degrees, stored as float. Update lerps between MinPitch and MaxPitch and converts the
        /// result to radians.
        /// </summary>
        public double MaxPitch
        {
            get
            {
                return _maxPitch;
            }
            set
            {
                _maxPitch = (float)value;
            }
        }

        public double MinPitch
        {
            get
            {
                return _minPitch;
            }
            set
            {
                _minPitch = (float)value;
            }
        }

        /// <summary>
        /// Prop wash works only with a positive radius, fallout distance and wash velocity. Each
        /// physics node inside the wash cone and within the radius, measured radially from the
        /// propeller axis, and with a positive arm gets the wash velocity. That velocity is made
        /// finite, scaled to a tenth, and applied as an impulse to the node's body at its position.
        /// </summary>
        void ComputePropWash()
		{
            if (WashRadius > 0 && WashFalloutDistance > 0 && _washVelocity > 0) 
            {
                float radiusSquared;
                float falloutDistanceSquared;
                float velocityScale;
                Matrix3 rotation;
                Vector3 translation;
                PropWashGetVectorData(out radiusSquared, out falloutDistanceSquared, out velocityScale, out rotation, out translation);

                var physicsInfo = PropWashGetNodeData();

                uint rootIndex;
                uint index;

                renderer.LinkedGetPhysicsBodyIndex(Aircraft.ModelHandle, PhysicsBodyIndex, out rootIndex, out index);

                for (int i = 0; i < physicsInfo.Length; i++)
                {
                    var info = physicsInfo[i];
                    var physicsPosition = info.pos;
                    var translatedPosition = PropWashTranslateToProp(physicsPosition, translation);

                    if (PropWashInCone(translatedPosition)) 
                    {
                        var rotatedPosition = PropWashRotateToProp(translatedPosition, rotation);
                        var radial = Math.Abs(rotatedPosition.y);
                        var radialSquared = radial * radial;

                        if (radialSquared < radiusSquared) 
                        {
                            var arm = PropWashGetWashArm(falloutDistanceSquared, radiusSquared, ref translatedPosition, radial);

                            if (arm > 0) 
                            {
                                var velocity = PropWashGetWashVelocity(translatedPosition, arm, velocityScale, rotation);
                                const float velocityDampener = .1f;
                                MathHelperEx.MakeFinite(ref velocity);
                                velocity *= velocityDampener;
                                renderer.AddImpulse(Aircraft.ModelHandle, physicsInfo[i].bodyHandle, velocity, physicsPosition, 0);
                            }
                        }
                    }
                }
            }
		}
	}
}
