/*
 * Drives an engine-indication display that can run as several instances. Per-instance data sits in
 * a struct array indexed by the instrument handle, while the aircraft state handles, fonts, flap
 * stop table and text buffer are static and shared by all instances. Create registers each
 * instance's on, isbooted and page states and resolves its power inputs. Update resolves the
 * shared handles and fonts on first use, decides from input voltage whether the instance is on,
 * and advances its boot timer. Render shows a start-up screen for the first seconds, then one of
 * three fixed-layout pages chosen by the page state, with DrawGauge, RenderCircularScale and
 * ToControlAngle producing the dials. Destroy unregisters an instance's states and invalidates
 * every shared handle, so the next Update resolves them again.
 */
using System;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Create must run for a handle before Update or Render does, because the power check in Update
    /// loops over the input handle arrays that Create allocates; without them it throws
    /// NullReferenceException.
    /// </summary>
    public static class BoeingEICAS
    {
        /// <summary>
        /// Handles into the simulator's state store, all starting Invalid. Update resolves them
        /// together on its first call, and Destroy sets them back to Invalid, which makes the next
        /// Update resolve them again. Draw code compares many of them with Invalid before reading,
        /// falling back to a zero value.
        /// </summary>
        static StateHandle localTimeState = StateHandle.Invalid;
        static StateHandle airspeedState = StateHandle.Invalid;
        static StateHandle courseState = StateHandle.Invalid;
        static StateHandle groundspeedState = StateHandle.Invalid;
        static StateHandle altitudeState = StateHandle.Invalid;
        static StateHandle altitudeAGLState = StateHandle.Invalid;
        static StateHandle verticalSpeedState = StateHandle.Invalid;
        static StateHandle turnRateState = StateHandle.Invalid;
        static StateHandle headingState = StateHandle.Invalid;
        static StateHandle trueAirspeedState = StateHandle.Invalid;
        static StateHandle oatState = StateHandle.Invalid;
        static StateHandle machSpeedState = StateHandle.Invalid;
        static StateHandle flapsState = StateHandle.Invalid;
        static StateHandle flapsStopsState = StateHandle.Invalid;
        static StateHandle flapsAngleState = StateHandle.Invalid;
        /// <summary>
        /// Angle of each flap stop, indexed by stop number and filled in Update from the aircraft
        /// configuration. The last entry serves as the full-scale angle of the flaps bar. It is
        /// empty until the first Update and is rebuilt whenever the handles are re-resolved.
        /// </summary>
        static float[] flapsAngles = new float[0];
        static StateHandle apuRPMState = StateHandle.Invalid;
        static StateHandle apuState = StateHandle.Invalid;
        static StateHandle spoilersState = StateHandle.Invalid;
        static StateHandle isOnGroundState = StateHandle.Invalid;
        static StateHandle isOnRunwayState = StateHandle.Invalid;
        static StateHandle seatbeltSignState = StateHandle.Invalid;
        static StateHandle noSmokingSignState = StateHandle.Invalid;
        static StateHandle strobeLightState = StateHandle.Invalid;
        static StateHandle landingLightState = StateHandle.Invalid;
        static StateHandle parkingBrakeState = StateHandle.Invalid;
        static StateHandle airspeedChangeRateState = StateHandle.Invalid;
        static StateHandle landingGearState = StateHandle.Invalid;
        static StateHandle landingGearLeverState = StateHandle.Invalid;
        static StateHandle totalFuelRemainingState = StateHandle.Invalid;
        /// <summary>
        /// Five fuel-flow slots, resolved in Update as engines/0 to engines/4; the array length
        /// alone decides how many are looked up.
        /// </summary>
        static StateHandle[] fuelFlowState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
        /// <summary>
        /// Three tank slots for tanks 0 to 2. The fuel box in DrawUpperScreen shows tank 0 at the
        /// left, tank 2 in the middle and tank 1 at the right.
        /// </summary>
        static StateHandle[] fuelTankRemainingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle engine1N1State = StateHandle.Invalid;
        static StateHandle engine2N1State = StateHandle.Invalid;
        static StateHandle engine1TargetN1State = StateHandle.Invalid;
        static StateHandle engine2TargetN1State = StateHandle.Invalid;
        static StateHandle engine1EGTState = StateHandle.Invalid;
        static StateHandle engine2EGTState = StateHandle.Invalid;
        static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
        static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
        static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
        static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
        static StateHandle autopilotOnState = StateHandle.Invalid;
        static StateHandle autopilotSpeedTargetState = StateHandle.Invalid;
        static StateHandle autopilotSpeedOnState = StateHandle.Invalid;
        static StateHandle autopilotNavOnState = StateHandle.Invalid;
        static StateHandle gpsDistanceToNextState = StateHandle.Invalid;
        static StateHandle gpsDesiredTrackState = StateHandle.Invalid;
        static StateHandle gpsCrossTrackDistanceState = StateHandle.Invalid;
        static StateHandle gpsNameState = StateHandle.Invalid;
        static StateHandle gpsBearingState = StateHandle.Invalid;
        static StateHandle gpsLatitudeState = StateHandle.Invalid;
        static StateHandle gpsLongitudeState = StateHandle.Invalid;
        static StateHandle gpsAltitudeState = StateHandle.Invalid;
        static StateHandle gpsETEToNextState = StateHandle.Invalid;

        static StateHandle nav1NameState = StateHandle.Invalid;
        static StateHandle nav1BearingState = StateHandle.Invalid;
        static StateHandle nav1GlideslopeAngleState = StateHandle.Invalid;
        static StateHandle nav1LocalizerAngleState = StateHandle.Invalid;
        static StateHandle nav1CourseState = StateHandle.Invalid;
        static StateHandle nav1LatitudeState = StateHandle.Invalid;
        static StateHandle nav1LongitudeState = StateHandle.Invalid;
        static StateHandle nav1AltitudeState = StateHandle.Invalid;
        static StateHandle nav1DistanceState = StateHandle.Invalid;
        static StateHandle nav1FrequencyState = StateHandle.Invalid;

        static StateHandle windVelocityState = StateHandle.Invalid;
        static StateHandle windDirectionState = StateHandle.Invalid;

        /// <summary>
        /// Control-axis handles read by the hydraulics page. Update resolves them only outside
        /// replay; while they are Invalid the page draws each pointer at the position for value 0.
        /// </summary>
        static StateHandle rollState = StateHandle.Invalid;
        static StateHandle pitchState = StateHandle.Invalid;
        static StateHandle rudderState = StateHandle.Invalid;

        enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// Per-instance data for one display. Update copies IsOn, IsBooted and Page in from the
        /// state store at the start of each call, so these three fields mirror the registered
        /// name/on, name/isbooted and name/page values rather than holding separate state.
        /// </summary>
        struct State
        {
            public string Name;
            public bool IsOn;
            /// <summary>
            /// Seconds accumulated from game time since power came on. It is reset to 0 when power
            /// returns or is lost. CheckPowerStatus sets it to float.MaxValue while IsBooted is
            /// true, which makes Render skip the start-up screen at once.
            /// </summary>
            public double BootTime;
            public bool IsBooted;
            /// <summary>
            /// Selects the page drawn by Render: 0 is the engine page, 1 the checklist menu and 2
            /// the hydraulics and controls page. Any other value leaves only the background.
            /// </summary>
            public int Page;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle PageState;
            /// <summary>
            /// One handle per input name passed to Create, pointing at that input's voltage and
            /// amp_draw states; CheckPowerStatus reads the voltage handles and takes the highest
            /// value.
            /// </summary>
            public StateHandle[] InputVoltageHandle { get; set; }
            public StateHandle[] InputAmpDrawHandle { get; set; }
            public float AmpDraw { get; set; }
            public float Voltage { get; set; }
        }

        /// <summary>
        /// Storage indexed by the integer value of the InstrumentHandle, so a handle must lie
        /// between 0 and 2047 or every method throws IndexOutOfRangeException. Entries are structs,
        /// so methods take a ref to the element to change it in place.
        /// </summary>
        static State[] states = new State[2048];

        /// <summary>
        /// Scratch text buffer shared by every draw method and every instance; each use clears it
        /// before appending.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Font handles from the rendering context, where 0 means not yet loaded. Update loads all
        /// six together, gated on the size-6 handle, and each loads the B612-Regular face at the
        /// size given by the field name's suffix.
        /// </summary>
        static int fontDejaVuSansCondensedBold6 = 0;
        static int fontDejaVuSansCondensedBold13 = 0;
        static int fontDejaVuSansCondensedBold14 = 0;
        static int fontDejaVuSansCondensedBold16 = 0;
        static int fontDejaVuSansCondensedBold18 = 0;
        static int fontDejaVuSansCondensedBold22 = 0;

        /// <summary>
        /// Removes the three states Create registered, using the stored name, and resets every
        /// shared aircraft handle to Invalid. The handles are static, so this also affects every
        /// other instance: the next Update of any instance resolves them again. The states entry
        /// itself, the fonts and flapsAngles are left as they are.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;

            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");
            StateManager.Unregister(name + "/page");

            localTimeState = StateHandle.Invalid;
            pitchState = StateHandle.Invalid;
            airspeedState = StateHandle.Invalid;
            courseState = StateHandle.Invalid;
            groundspeedState = StateHandle.Invalid;
            altitudeState = StateHandle.Invalid;
            altitudeAGLState = StateHandle.Invalid;
            verticalSpeedState = StateHandle.Invalid;
            turnRateState = StateHandle.Invalid;
            headingState = StateHandle.Invalid;
            trueAirspeedState = StateHandle.Invalid;
            oatState = StateHandle.Invalid;
            machSpeedState = StateHandle.Invalid;
            flapsState = StateHandle.Invalid;
            flapsStopsState = StateHandle.Invalid;
            flapsAngleState = StateHandle.Invalid;
            spoilersState = StateHandle.Invalid;
            isOnGroundState = StateHandle.Invalid;
            isOnRunwayState = StateHandle.Invalid;
            seatbeltSignState = StateHandle.Invalid;
            noSmokingSignState = StateHandle.Invalid;
            strobeLightState = StateHandle.Invalid;
            landingLightState = StateHandle.Invalid;
            parkingBrakeState = StateHandle.Invalid;
            airspeedChangeRateState = StateHandle.Invalid;
            totalFuelRemainingState = StateHandle.Invalid;
            engine1N1State = StateHandle.Invalid;
            engine2N1State = StateHandle.Invalid;
            engine1TargetN1State = StateHandle.Invalid;
            engine2TargetN1State = StateHandle.Invalid;
            engine1EGTState = StateHandle.Invalid;
            engine2EGTState = StateHandle.Invalid;
            // The fresh arrays keep the lengths five and three, which the lookup loops in Update
            // use to decide how many handles to resolve.
            fuelFlowState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
            fuelTankRemainingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
            autopilotAltitudeTargetState = StateHandle.Invalid;
            autopilotHeadingTargetState = StateHandle.Invalid;
            autopilotHeadingOnState = StateHandle.Invalid;
            autopilotAltitudeOnState = StateHandle.Invalid;
            autopilotOnState = StateHandle.Invalid;
            autopilotSpeedTargetState = StateHandle.Invalid;
            autopilotSpeedOnState = StateHandle.Invalid;
            autopilotNavOnState = StateHandle.Invalid;
            gpsDistanceToNextState = StateHandle.Invalid;
            gpsDesiredTrackState = StateHandle.Invalid;
            gpsCrossTrackDistanceState = StateHandle.Invalid;
            gpsNameState = StateHandle.Invalid;
            gpsBearingState = StateHandle.Invalid;
            gpsLatitudeState = StateHandle.Invalid;
            gpsLongitudeState = StateHandle.Invalid;
            gpsAltitudeState = StateHandle.Invalid;
            gpsETEToNextState = StateHandle.Invalid;
            nav1NameState = StateHandle.Invalid;
            nav1BearingState = StateHandle.Invalid;
            nav1GlideslopeAngleState = StateHandle.Invalid;
            nav1LocalizerAngleState = StateHandle.Invalid;
            nav1CourseState = StateHandle.Invalid;
            nav1LatitudeState = StateHandle.Invalid;
            nav1LongitudeState = StateHandle.Invalid;
            nav1AltitudeState = StateHandle.Invalid;
            nav1DistanceState = StateHandle.Invalid;
            nav1FrequencyState = StateHandle.Invalid;
            windVelocityState = StateHandle.Invalid;
            windDirectionState = StateHandle.Invalid;
            landingGearState = StateHandle.Invalid;
            landingGearLeverState = StateHandle.Invalid;
            apuRPMState = StateHandle.Invalid;
            apuState = StateHandle.Invalid;
            pitchState = StateHandle.Invalid;
            rollState = StateHandle.Invalid;
            rudderState = StateHandle.Invalid;
        }

        /// <summary>
        /// Binds an instance slot to a name and its power inputs. The three registered states start
        /// as off, not booted and page 0. Each input string is a base path whose voltage and
        /// amp_draw states are looked up. An empty inputs array leaves the instance with no voltage
        /// source, so CheckPowerStatus never powers it; a null array throws on inputs.Length.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // The name is kept so Destroy can unregister the same three paths.
            states[(int)handle].Name = name;

            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].PageState = StateManager.Register(name + "/page", 0);

            // Both arrays are sized to the input count and indexed in step with inputs, so entry i
            // of each belongs to inputs[i].
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (int i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];

                // Lookup by path happens once here; each frame Update reads voltages through the
                // stored handles.
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        /// <summary>
        /// Runs the per-frame logic for one instance. It resolves shared handles and fonts on
        /// demand, reads the instance's on, booted and page values, applies the power rule, writes
        /// the on state back and advances the boot timer. It draws nothing; the rendering context
        /// serves here only to load fonts.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // gpsNameState acts as the flag for the whole block: every handle is resolved
            // together, so the block runs on the first call and again after Destroy. If the lookup
            // leaves gpsNameState Invalid, the block repeats on the next call.
            if (gpsNameState == StateHandle.Invalid)
            {
                airspeedState = StateManager.GetHandle("aircraft/0/indicated_airspeed");
                courseState = StateManager.GetHandle("aircraft/0/course");
                groundspeedState = StateManager.GetHandle("aircraft/0/groundspeed");
                trueAirspeedState = StateManager.GetHandle("aircraft/0/true_airspeed");
                altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
                altitudeAGLState = StateManager.GetHandle("aircraft/0/altitude_agl");
                verticalSpeedState = StateManager.GetHandle("aircraft/0/vertical_speed");
                turnRateState = StateManager.GetHandle("aircraft/0/turn_rate");
                headingState = StateManager.GetHandle("aircraft/0/heading_magnetic");
                oatState = StateManager.GetHandle("aircraft/0/oat");
                machSpeedState = StateManager.GetHandle("aircraft/0/mach_speed");
                spoilersState = StateManager.GetHandle("aircraft/0/systems/spoilers/state");
                isOnGroundState = StateManager.GetHandle("aircraft/0/is_on_ground");
                isOnRunwayState = StateManager.GetHandle("aircraft/0/is_on_runway");
                seatbeltSignState = StateManager.GetHandle("aircraft/0/systems/signs/seatbelt");
                noSmokingSignState = StateManager.GetHandle("aircraft/0/systems/signs/no_smoking");
                strobeLightState = StateManager.GetHandle("aircraft/0/systems/electrical_switch/strobe_lights_switch/state");
                landingLightState = StateManager.GetHandle("aircraft/0/systems/electrical_switch/landing_lights_switch/state");
                parkingBrakeState = StateManager.GetHandle("aircraft/0/systems/parking_brake/state");
                airspeedChangeRateState = StateManager.GetHandle("aircraft/0/airspeed_change_rate");
                flapsStopsState = StateManager.GetHandle("aircraft/0/configuration/flaps/stops");
                flapsState = StateManager.GetHandle("aircraft/0/systems/flaps/state");
                flapsAngleState = StateManager.GetHandle("aircraft/0/systems/flaps/left_flap_angle");

                apuRPMState = StateManager.GetHandle("aircraft/0/systems/apu/apu/rpm");
                apuState = StateManager.GetHandle("aircraft/0/systems/apu/apu/state");

                // The stop count comes from the configuration, and flapsAngles gets exactly that
                // many entries; a count of 0 yields an empty table. DrawUpperScreen indexes this
                // table both by the current flap state and by its last entry.
                int flapsStops = 0;
                StateManager.GetValue(flapsStopsState, out flapsStops);

                flapsAngles = new float[flapsStops];

                for (int i = 0; i < flapsStops; i++)
                {
                    // Each stop's angle is read from configuration/flaps/{i}/angle straight into
                    // its table slot; for a count of 3 this fills flapsAngles[0], [1] and [2].
                    StateManager.GetValue(StateManager.GetHandle(string.Format("aircraft/0/configuration/flaps/{0}/angle", i)), out flapsAngles[i]);
                }

                totalFuelRemainingState = StateManager.GetHandle("aircraft/0/systems/fuel/fuel_remaining");

                string prefix = "aircraft/0/systems/engines/";

                // Paths are built as prefix plus index, giving engines/0/fuel_flow through
                // engines/4/fuel_flow for the five-slot array.
                for (int i = 0; i < fuelFlowState.Length; i++)
                {
                    string id = prefix + i.ToString();

                    fuelFlowState[i] = StateManager.GetHandle(id + "/fuel_flow");
                }

                prefix = "aircraft/0/systems/fuel/tank/";

                // Same pattern for tanks: tank/0/fuel_remaining through tank/2/fuel_remaining.
                for (int i = 0; i < fuelTankRemainingState.Length; i++)
                {
                    string id = prefix + i.ToString();

                    fuelTankRemainingState[i] = StateManager.GetHandle(id + "/fuel_remaining");
                }

                localTimeState = StateManager.GetHandle("simulator/time_local");
                engine1N1State = StateManager.GetHandle("aircraft/0/systems/engines/0/n1");
                engine2N1State = StateManager.GetHandle("aircraft/0/systems/engines/1/n1");
                engine1TargetN1State = StateManager.GetHandle("aircraft/0/systems/engines/0/n1_target");
                engine2TargetN1State = StateManager.GetHandle("aircraft/0/systems/engines/1/n1_target");
                engine1EGTState = StateManager.GetHandle("aircraft/0/systems/engines/0/egt");
                engine2EGTState = StateManager.GetHandle("aircraft/0/systems/engines/1/egt");
                autopilotAltitudeTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/target");
                autopilotHeadingTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/target");
                autopilotSpeedTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/target");
                autopilotAltitudeOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/on");
                autopilotHeadingOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/on");
                autopilotSpeedOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/on");
                autopilotNavOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/nav/on");
                autopilotOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/on");
                gpsDesiredTrackState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/desired_track");
                gpsCrossTrackDistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/xtrack_distance");
                gpsNameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/next_waypoint_name");
                gpsBearingState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/bearing");
                gpsLatitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/latitude");
                gpsLongitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/longitude");
                gpsAltitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/altitude");
                gpsDistanceToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/distance_to_next");
                gpsETEToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/ete_to_next");
                nav1NameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/name");
                nav1CourseState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/course");
                nav1BearingState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/bearing");
                nav1GlideslopeAngleState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/vertical_deflection");
                nav1LocalizerAngleState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/horizontal_deflection");
                nav1LatitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/latitude");
                nav1LongitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/longitude");
                nav1AltitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/altitude");
                nav1DistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/distance");
                nav1FrequencyState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/frequency");
                windVelocityState = StateManager.GetHandle("environment/wind_velocity");
                windDirectionState = StateManager.GetHandle("environment/wind_direction_true");
                landingGearState = StateManager.GetHandle("aircraft/0/systems/landing_gear/state");
                landingGearLeverState = StateManager.GetHandle("aircraft/0/systems/landing_gear/lever_state");

                // Axis handles are skipped during replay playback. This runs inside the one-time
                // block, so an instance first updated during replay keeps them Invalid until
                // Destroy resets gpsNameState.
                if (InfiniteRunwayCore.Instance.ReplayManager.PlayState != PlayState.Replay)
                {
                    pitchState = StateManager.GetHandle("aircraft/0/systems/axes/pitch");
                    rollState = StateManager.GetHandle("aircraft/0/systems/axes/roll");
                    rudderState = StateManager.GetHandle("aircraft/0/systems/axes/yaw");
                }
            }

            // Fonts load on the first Update because they need the rendering context; a size-6
            // handle of 0 triggers loading of all six.
            if (fontDejaVuSansCondensedBold6 == 0)
            {
                fontDejaVuSansCondensedBold6 = rc.GetFont("B612-Regular", 6);
                fontDejaVuSansCondensedBold13 = rc.GetFont("B612-Regular", 13);
                fontDejaVuSansCondensedBold14 = rc.GetFont("B612-Regular", 14);
                fontDejaVuSansCondensedBold16 = rc.GetFont("B612-Regular", 16);
                fontDejaVuSansCondensedBold18 = rc.GetFont("B612-Regular", 18);
                fontDejaVuSansCondensedBold22 = rc.GetFont("B612-Regular", 22);
            }
            // The ref local points at the array element, so the GetValue outputs and the changes
            // made by CheckPowerStatus land directly in the stored struct.
            ref var state = ref states[(int)handle];

            // Values written to name/on, name/isbooted and name/page by other code are copied in
            // here, so a page change or booted flag set elsewhere takes effect on this frame.
            StateManager.GetValue(states[(int)handle].IsOnState, out state.IsOn);
            StateManager.GetValue(states[(int)handle].IsBootedState, out state.IsBooted);
            StateManager.GetValue(states[(int)handle].PageState, out state.Page);

            // Power decides IsOn: whatever was read from name/on is replaced by the voltage rule,
            // and the next line writes the result back.
            CheckPowerStatus(ref state);

            StateManager.SetValue(states[(int)handle].IsOnState, state.IsOn);

            // When unpowered, the boot timer and booted flag are cleared and the flag is written
            // back, so the next power-up runs the start-up sequence from zero. Page is kept.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(states[(int)handle].IsBootedState, state.IsBooted);
                return;
            }

            // When powered, the timer grows by the frame's elapsed seconds; Render compares it
            // with 2 and 7 seconds to choose between the start-up screen and the pages.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Draws one instance, and draws nothing while IsOn is false. For the first 7 seconds of
        /// BootTime it fills the background, adding the initializing message from 2 seconds on;
        /// after that it fills the background and draws the page selected by state.Page.
        /// </summary>
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            if (!states[(int)handle].IsOn)
            {
                return;
            }

            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

            double timeSinceBoot = state.BootTime;

            // Example: at BootTime 1.5 only the background is filled; at 4.0 the background and
            // centred message show; at 7.0 or more, or at float.MaxValue once booted, the page is
            // drawn.
            if (timeSinceBoot < 7)
            {
                rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor);
                if (timeSinceBoot > 2)
                {
                    rc.DrawString("EICAS Initializing\n\nPlease wait...", 0, 0, width, height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }

                return;
            }
            rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor);

            // Page values outside 0 to 2 match no case and leave a plain background.
            switch (state.Page)
            {
                case 0:
                    DrawUpperScreen(ref state, rc, gameTime, width, height);
                    break;
                case 1:
                    DrawLowerScreen(ref state, rc, gameTime, width, height);
                    break;
                case 2:
                    DrawLowerHydraulicsScreen(ref state, rc, gameTime, width, height);
                    break;
            }
        }

        /// <summary>
        /// Draws a STATUS heading at fixed pixel positions, with a horizontal rule under it from x
        /// 417 to 563 and a vertical divider at x 487 running down to y 488. No aircraft state is
        /// read.
        /// </summary>
        static void DrawStatusPage(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            rc.BeginPath();
            rc.MoveTo(417, 50);
            rc.LineTo(563, 50);

            rc.MoveTo(487, 65);
            rc.LineTo(487, 488);

            rc.Stroke(Color.LightGray, 3);

            rc.ClosePath();

            rc.DrawString("STATUS", 417, 13, 140, 29, fontDejaVuSansCondensedBold22, Color.LightGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Applies the power rule to one instance. The highest voltage among the inputs must exceed
        /// 23 for the display to count as powered: inputs reading 24 and 0 give 24 and power it,
        /// while exactly 23 does not. Losing power clears IsOn and IsBooted. Gaining it while off
        /// restarts BootTime at 0 and sets IsOn. Staying on keeps the running timer. An instance
        /// with no inputs sees 0 volts and stays off.
        /// </summary>
        static void CheckPowerStatus(ref State state)
        {
            bool isPowered = false;

            float voltage = 0;

            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                float inputVoltage = 0;

                StateManager.GetValue(state.InputVoltageHandle[i], out inputVoltage);

                // Math.Max keeps the strongest source, so one live input is enough even when the
                // others read 0.
                voltage = Math.Max(inputVoltage, voltage);
            }

            state.Voltage = voltage;

            if (state.Voltage > 23)
            {
                isPowered = true;
            }

            if (!isPowered)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                // AmpDraw is set to a fixed 2 on every powered call.
                state.AmpDraw = 2f;
            }

            // A booted instance has BootTime forced to float.MaxValue on every call, so Render
            // skips the start-up screen regardless of elapsed time. Within this class the flag is
            // only ever cleared.
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Draws a checklist menu: a row of three tabs, a banner naming the current menu and a
        /// column of nine checklist title boxes. Every label is a literal and no state is read, so
        /// the page looks the same every frame.
        /// </summary>
        static void DrawLowerScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            var grayColor = new Color(110, 110, 110);

            int padding = 10;
            int lowerPadding = 5;

            // The tab row spans the width minus 10 px of padding on each side and is 57 px high;
            // each tab starts as a third of it.
            var multiplePagesTile = new Rectangle(padding, padding, width - padding * 2, 57);

            var toRender = new Rectangle(multiplePagesTile.X, multiplePagesTile.Y, multiplePagesTile.Width / 3, multiplePagesTile.Height);


            rc.DrawRectangle(toRender, grayColor, Color.Transparent);

            toRender.X += toRender.Width + lowerPadding;
            rc.DrawRectangle(toRender, grayColor, Color.Transparent);
            toRender.X += toRender.Width + lowerPadding;
            // The third tab is stretched so it ends at x 758. Example with width 768: the tabs are
            // 748 / 3 = 249 wide at x 10 and 264, so the third starts at 518 and gets 758 - 518 =
            // 240, ending at the right padding.
            toRender.Width = 758 - toRender.X;
            rc.DrawRectangle(toRender, grayColor, Color.Transparent);
            // The banner below the tabs starts at y 77 (10 + 57 + 10) and spans the full padded
            // width.
            rc.DrawRectangle(padding, padding + 57 + padding, width - padding * 2, 57, grayColor, Color.Transparent, 0, 0, 0, 0, 0);
            // The rectangle is rebuilt from the first tab so the labels follow the same x steps
            // and final width as the outlines drawn above.
            toRender = new Rectangle(multiplePagesTile.X, multiplePagesTile.Y, multiplePagesTile.Width / 3, multiplePagesTile.Height);

            stringBuilder.Clear();
            stringBuilder.Append("NORMAL MENU");

            rc.DrawString(stringBuilder, toRender.X, toRender.Y, toRender.Width, toRender.Height, fontDejaVuSansCondensedBold16, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            toRender.X += toRender.Width + lowerPadding;

            stringBuilder.Clear();
            stringBuilder.Append("RESETS");
            rc.DrawString(stringBuilder, toRender.X, toRender.Y, toRender.Width, toRender.Height, fontDejaVuSansCondensedBold16, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            stringBuilder.Clear();

            toRender.X += toRender.Width + lowerPadding;
            toRender.Width = 758 - toRender.X;
            stringBuilder.Clear();
            stringBuilder.Append("NON-NORMAL MENU");

            rc.DrawString(stringBuilder, toRender.X, toRender.Y, toRender.Width, toRender.Height, fontDejaVuSansCondensedBold16, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            stringBuilder.Clear();
            // Draw current page
            stringBuilder.Append("NORMAL MENU");

            rc.DrawString(stringBuilder, padding, padding + 57 + padding, width - padding * 2, 57, fontDejaVuSansCondensedBold16, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // The checklist column starts at y 140 and is 505 px tall. Dividing by the nine titles
            // with integer division gives 56 px rows, each box inset 5 px above and below to 46
            // px, so the rows occupy y 140 to 644.
            var pageRect = new Rectangle(multiplePagesTile.X, 140, multiplePagesTile.Width, 505);

            string[] titles = new string[] { "COCKPIT PREPARATION", "BEFORE PUSHBACK", "ENGINE START", "BEFORE TAKEOFF", "AFTER TAKEOFF", "APPROACH DESCENT", "FINAL DESCENT", "TAXI IN", "PARKING" };

            int y = pageRect.Y;

            // Boxes are drawn in one pass and titles in a second with the same y stepping and
            // insets, so each title lands centred in the box of its index.
            for (int i = 0; i < titles.Length; i++)
            {
                stringBuilder.Clear();
                stringBuilder.Append("NON-NORMAL MENU");

                rc.DrawRectangle(pageRect.X + lowerPadding, y + lowerPadding, 313, pageRect.Height / titles.Length - lowerPadding * 2, grayColor, Color.Transparent, 0, 0, 0, 0, 0);

                y += pageRect.Height / titles.Length;
            }

            y = pageRect.Y;

            for (int i = 0; i < titles.Length; i++)
            {
                stringBuilder.Clear();

                stringBuilder.Append(titles[i]);

                rc.DrawString(stringBuilder, pageRect.X + lowerPadding, y + lowerPadding, 313, pageRect.Height / titles.Length - lowerPadding * 2, fontDejaVuSansCondensedBold16, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                y += pageRect.Height / titles.Length;
            }
        }

        /// <summary>
        /// Draws the hydraulics and controls page: a framed hydraulic panel with fixed figures, a
        /// brake temperature header with four brake outlines, and position scales for the left and
        /// right aileron, elevator, rudder and flight spoilers. Only the axis, spoiler and
        /// on-ground states are read. A missing handle falls back to 0, which centres an axis
        /// pointer and leaves the spoilers at their stowed position.
        /// </summary>
        static void DrawLowerHydraulicsScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            // Hydraulics section
            var toRender = new Rectangle(290, 50, 170, 20);

            // The frame is drawn first and the title box, filled with the background colour, after
            // it. The title box spans y 50 to 70 across the frame's top edge at y 60, so it hides
            // that stretch of the frame line behind the HYDRAULIC label.
            rc.DrawRectangle(toRender.X - 140, toRender.Y + 10, 450, 125, Color.Transparent, InstrumentUtils.GarminBlue, 3, 8, 8, 8, 8);
            rc.DrawRectangle(toRender.X, toRender.Y, toRender.Width, toRender.Height, InstrumentUtils.BoeingLCDBackgroundColor, Color.Transparent, 3, 8, 8, 8, 8);

            rc.DrawString("HYDRAULIC", toRender.X, toRender.Y, toRender.Width, toRender.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // Labels
            rc.DrawString("A", toRender.X + 10, toRender.Y + 30, 150, toRender.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("B", toRender.X + 130, toRender.Y + 30, 150, toRender.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            rc.DrawString("QTY %", toRender.X - 120, toRender.Y + 60, 150, toRender.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.LeftAlign | TextFormatFlags.VerticalCenter);
            // The quantity and pressure figures are literal strings; no state is read for them.
            rc.DrawString("98", toRender.X + 10, toRender.Y + 60, 150, toRender.Height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("98", toRender.X + 130, toRender.Y + 60, 150, toRender.Height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            rc.DrawString("PRESS", toRender.X - 120, toRender.Y + 100, 150, toRender.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.LeftAlign | TextFormatFlags.VerticalCenter);
            rc.DrawString("2930", toRender.X + 10, toRender.Y + 100, 150, toRender.Height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("2930", toRender.X + 130, toRender.Y + 100, 150, toRender.Height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // Brake temp
            var brakeRect = new Rectangle(290, 250, 170, 20);
            // The header line at y 260 runs from x 220 to 530, and the BRAKE TEMP box drawn next
            // covers its centre in the same way as the hydraulic title.
            rc.DrawLine(new Vector2(brakeRect.X - 70, brakeRect.Y + 10), new Vector2(brakeRect.X + 240, brakeRect.Y + 10), InstrumentUtils.GarminBlue, 3);
            rc.DrawRectangle(brakeRect.X, brakeRect.Y, brakeRect.Width, brakeRect.Height, InstrumentUtils.BoeingLCDBackgroundColor, Color.Transparent, 3, 8, 8, 8, 8);
            rc.DrawString("BRAKE TEMP", brakeRect.X, brakeRect.Y, brakeRect.Width, brakeRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("L", brakeRect.X - 90, brakeRect.Y, 10, brakeRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("R", brakeRect.X + 260, brakeRect.Y, 10, brakeRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // Four brake outlines, two per side, each a rounded 60 x 100 shape with a yellow 10 x
            // 40 bar beside it and a short line joining the pair; all positions are fixed pixels.
            rc.DrawRectangle(130, 330, 10, 40, Color.Yellow, Color.Transparent, 3, 1, 1, 1, 1);
            rc.DrawRectangle(140, 300, 60, 100, InstrumentUtils.BoeingLCDBackgroundColor, InstrumentUtils.GarminBlue, 3, 30, 30, 30, 30);
            rc.DrawLine(new Vector2(200, 350), new Vector2(230, 350), InstrumentUtils.GarminBlue, 3);
            rc.DrawRectangle(280, 330, 10, 40, Color.Yellow, Color.Transparent, 3, 1, 1, 1, 1);
            rc.DrawRectangle(220, 300, 60, 100, InstrumentUtils.BoeingLCDBackgroundColor, InstrumentUtils.GarminBlue, 3, 30, 30, 30, 30);

            rc.DrawRectangle(470, 330, 10, 40, Color.Yellow, Color.Transparent, 3, 1, 1, 1, 1);
            rc.DrawRectangle(480, 300, 60, 100, InstrumentUtils.BoeingLCDBackgroundColor, InstrumentUtils.GarminBlue, 3, 30, 30, 30, 30);
            rc.DrawLine(new Vector2(540, 350), new Vector2(560, 350), InstrumentUtils.GarminBlue, 3);
            rc.DrawRectangle(620, 330, 10, 40, Color.Yellow, Color.Transparent, 3, 1, 1, 1, 1);
            rc.DrawRectangle(560, 300, 60, 100, InstrumentUtils.BoeingLCDBackgroundColor, InstrumentUtils.GarminBlue, 3, 30, 30, 30, 30);

            // The scales are placed relative to the surface centre; each vertical scale starts 50
            // px below it and is controlsScale (200) px long, with ticks at both ends and the
            // middle.
            var controlsCenter = new Vector2(width / 2, height / 2);

            int controlsScale = 200;
            // Aileron up (left stick)
            float controlValue = 0;

            if (rollState != StateHandle.Invalid)
            {
                StateManager.GetValue(rollState, out controlValue);
            }

            // The left aileron maps an axis value from -1000 to 1000 onto 0 to 200 px down its
            // scale: 0 lands at the middle tick (offset 100), 1000 at the bottom and -1000 at the
            // top. No clamp is applied, so values outside that range put the pointer past the
            // scale ends.
            float renderControlY = controlsCenter.Y + 50 + (controlValue + 1000) / 2000 * controlsScale;

            rc.BeginPath();
            rc.AddTriangle(25, renderControlY - 10,
                            45, renderControlY,
                            25, renderControlY + 10);
            rc.Fill(InstrumentUtils.GarminBlue);
            rc.ClosePath();

            rc.DrawLine(new Vector2(50, controlsCenter.Y + 50), new Vector2(50, controlsCenter.Y + 50 + controlsScale), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(40, controlsCenter.Y + 50), new Vector2(60, controlsCenter.Y + 50), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(40, controlsCenter.Y + 50 + controlsScale), new Vector2(60, controlsCenter.Y + 50 + controlsScale), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(40, controlsCenter.Y + 50 + controlsScale / 2), new Vector2(60, controlsCenter.Y + 50 + controlsScale / 2), InstrumentUtils.GarminBlue, 3);

            rc.DrawString("AIL", 35, controlsCenter.Y + 70 + controlsScale, 35, 20, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // Aileron down (right stick)
            float renderControlYR = controlsCenter.Y + 50 + (controlValue / 2000 * -controlsScale + (controlsScale / 2));

            rc.BeginPath();
            // This triangle points left toward the scale at width - 50, mirroring the left
            // triangle that points right toward x 50.
            rc.AddTriangle(width - 045, renderControlYR,
                            width - 025, renderControlYR - 10,
                            width - 025, renderControlYR + 10);
            rc.Fill(InstrumentUtils.GarminBlue);
            rc.ClosePath();
            rc.DrawLine(new Vector2(width - 50, controlsCenter.Y + 50), new Vector2(width - 50, controlsCenter.Y + 50 + controlsScale), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(width - 60, controlsCenter.Y + 50), new Vector2(width - 40, controlsCenter.Y + 50), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(width - 60, controlsCenter.Y + 50 + controlsScale), new Vector2(width - 40, controlsCenter.Y + 50 + controlsScale), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(width - 60, controlsCenter.Y + 50 + controlsScale / 2), new Vector2(width - 40, controlsCenter.Y + 50 + controlsScale / 2), InstrumentUtils.GarminBlue, 3);

            rc.DrawString("AIL", width - 70, controlsCenter.Y + 70 + controlsScale, 35, 20, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // RUDDER
            float controlValueRudder = 0;

            if (rudderState != StateHandle.Invalid)
            {
                StateManager.GetValue(rudderState, out controlValueRudder);
            }

            // The rudder pointer moves horizontally with the sign reversed: a value of 1000 shifts
            // it 100 px left of centre and -1000 shifts it 100 px right, matching the scale ends
            // at centre ± 100.
            float renderControlXRudder = controlsCenter.X + (controlValueRudder / 2000 * -controlsScale);

            rc.BeginPath();
            rc.AddTriangle(renderControlXRudder - 10, height - 40,
                            renderControlXRudder, height - 60,
                            renderControlXRudder + 10, height - 40);
            rc.Fill(InstrumentUtils.GarminBlue);
            rc.ClosePath();

            rc.DrawLine(new Vector2(controlsCenter.X - controlsScale / 2, height - 60), new Vector2(controlsCenter.X + controlsScale / 2, height - 60), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X - controlsScale / 2, height - 70), new Vector2(controlsCenter.X - controlsScale / 2, height - 50), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X, height - 70), new Vector2(controlsCenter.X, height - 50), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X + controlsScale / 2, height - 70), new Vector2(controlsCenter.X + controlsScale / 2, height - 50), InstrumentUtils.GarminBlue, 3);

            rc.DrawString("RUDDER", controlsCenter.X - 50, height - 25, 100, 20, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // ELEV
            float controlValueElev = 0;

            if (pitchState != StateHandle.Invalid)
            {
                StateManager.GetValue(pitchState, out controlValueElev);
            }

            // The elevator uses the same downward mapping as the left aileron on a scale at the
            // horizontal centre, so 0 sits at the middle tick.
            float renderControlYElev = controlsCenter.Y + 50 + (controlValueElev + 1000) / 2000 * controlsScale;

            rc.BeginPath();
            rc.AddTriangle(controlsCenter.X - 20, renderControlYElev - 10,
                            controlsCenter.X, renderControlYElev,
                            controlsCenter.X - 20, renderControlYElev + 10);
            rc.Fill(InstrumentUtils.GarminBlue);
            rc.ClosePath();

            rc.DrawLine(new Vector2(controlsCenter.X, controlsCenter.Y + 50), new Vector2(controlsCenter.X, controlsCenter.Y + 50 + controlsScale), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X - 10, controlsCenter.Y + 50), new Vector2(controlsCenter.X + 10, controlsCenter.Y + 50), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X - 10, controlsCenter.Y + 50 + controlsScale), new Vector2(controlsCenter.X + 10, controlsCenter.Y + 50 + controlsScale), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X - 10, controlsCenter.Y + 50 + controlsScale / 2), new Vector2(controlsCenter.X + 10, controlsCenter.Y + 50 + controlsScale / 2), InstrumentUtils.GarminBlue, 3);

            rc.DrawString("ELEV", controlsCenter.X - 30, controlsCenter.Y + 70 + controlsScale, 60, 20, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // Spoilers
            int spoilersState2 = 0;

            if (spoilersState != StateHandle.Invalid)
            {
                StateManager.GetValue(spoilersState, out spoilersState2);
            }

            bool onGround = false;

            if (isOnGroundState != StateHandle.Invalid)
            {
                StateManager.GetValue(isOnGroundState, out onGround);
            }

            var isSpoilerDeployed = false;

            // Spoiler state 1 always counts as deployed, and state 2 counts as deployed only while
            // on the ground. Any other value, including the 0 left when the handle is Invalid,
            // counts as stowed.
            if (spoilersState2 == 1)
            {
                isSpoilerDeployed = true;
            }
            else if (spoilersState2 == 2 && onGround)
            {
                isSpoilerDeployed = true;
            }

            // The pointer has only two positions: deployed moves both pointers to the bottom of
            // their 100 px scales, and otherwise they sit at the top.
            int spoilerRenderOffset = isSpoilerDeployed ? controlsScale / 2 : 0;

            rc.BeginPath();
            rc.AddTriangle(controlsCenter.X - 170, controlsCenter.Y + 50 + spoilerRenderOffset - 10,
                            controlsCenter.X - 150, controlsCenter.Y + 50 + spoilerRenderOffset,
                            controlsCenter.X - 170, controlsCenter.Y + 50 + spoilerRenderOffset + 10);
            rc.Fill(InstrumentUtils.GarminBlue);
            rc.ClosePath();

            rc.DrawLine(new Vector2(controlsCenter.X - 150, controlsCenter.Y + 50), new Vector2(controlsCenter.X - 150, controlsCenter.Y + 50 + controlsScale / 2), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X - 150 - 10, controlsCenter.Y + 50), new Vector2(controlsCenter.X - 150 + 10, controlsCenter.Y + 50), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X - 150 - 10, controlsCenter.Y + 50 + controlsScale / 2), new Vector2(controlsCenter.X - 150 + 10, controlsCenter.Y + 50 + controlsScale / 2), InstrumentUtils.GarminBlue, 3);

            rc.DrawString("FLT\nSPLR", controlsCenter.X - 150 - 30, controlsCenter.Y + 70 + controlsScale / 2, 60, 20 * 2.5f, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            rc.BeginPath();
            rc.AddTriangle(controlsCenter.X + 150, controlsCenter.Y + 50 + spoilerRenderOffset,
                            controlsCenter.X + 170, controlsCenter.Y + 50 + spoilerRenderOffset - 10,
                            controlsCenter.X + 170, controlsCenter.Y + 50 + spoilerRenderOffset + 10);

            rc.Fill(InstrumentUtils.GarminBlue);
            rc.ClosePath();

            rc.DrawLine(new Vector2(controlsCenter.X + 150, controlsCenter.Y + 50), new Vector2(controlsCenter.X + 150, controlsCenter.Y + 50 + controlsScale / 2), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X + 160, controlsCenter.Y + 50), new Vector2(controlsCenter.X + 140, controlsCenter.Y + 50), InstrumentUtils.GarminBlue, 3);
            rc.DrawLine(new Vector2(controlsCenter.X + 160, controlsCenter.Y + 50 + controlsScale / 2), new Vector2(controlsCenter.X + 140, controlsCenter.Y + 50 + controlsScale / 2), InstrumentUtils.GarminBlue, 3);

            rc.DrawString("FLT\nSPLR", controlsCenter.X + 120, controlsCenter.Y + 70 + controlsScale / 2, 60, 20 * 2.5f, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Draws the engine page: N1 and EGT dial pairs for two engines, the fuel quantity box,
        /// gear and flaps indications, the status message area and the temperature readouts at the
        /// top. It first rewrites the shared n1Info and egtInfo scale settings. It then draws each
        /// pair by changing only Value and BlueDot between the two DrawGauge calls.
        /// </summary>
        static void DrawUpperScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            float engine1N1 = 0;
            float egt1 = 0;

            float engine1TargetN1 = 0;

            float engine2N1 = 0;
            float egt2 = 0;

            float engine2TargetN1 = 0;

            // All six engine handles are resolved together in Update, so all six are read once
            // engine 1 N1 is valid; otherwise every gauge shows 0.
            if (engine1N1State != StateHandle.Invalid)
            {
                StateManager.GetValue(engine1N1State, out engine1N1);
                StateManager.GetValue(engine2N1State, out engine2N1);
                StateManager.GetValue(engine1TargetN1State, out engine1TargetN1);
                StateManager.GetValue(engine2TargetN1State, out engine2TargetN1);
                StateManager.GetValue(engine1EGTState, out egt1);
                StateManager.GetValue(engine2EGTState, out egt2);
            }

            // These assignments replace the static initializer's N1 scale on every call: a single
            // 0-100 arc across 0 to 200 degrees with one red tick at 100. Colors must have at
            // least as many entries as Ticks, because RenderCircularScale colours tick i with
            // Colors[i].
            n1Info.Colors = new Color[] { Color.Red };
            n1Info.StartValues = new float[] { 000 };
            n1Info.EndValues = new float[] { 100 };
            n1Info.Ticks = new float[] { 100 };
            n1Info.Labels = new float[0];
            n1Info.MinValue = 0;
            n1Info.MaxValue = 100;
            n1Info.StartAngle = 0;
            n1Info.EndAngle = 200;
            n1Info.Precision = 1;

            // EGT keeps its initializer arc segments 0-900 and 900-1000 but now spans 0 to 200
            // degrees, with an orange tick at 900 (180°) and a red tick at 1000 (200°).
            egtInfo.Colors = new Color[] { Color.Orange, Color.Red };
            egtInfo.Ticks = new float[] { 900, 1000 };
            egtInfo.Labels = new float[0];
            egtInfo.MinValue = 0;
            egtInfo.MaxValue = 1000;
            egtInfo.StartAngle = 0;
            egtInfo.EndAngle = 200;
            egtInfo.Precision = 1;

            int backgroundLightingYOffset = 165;
            // Engine 1 N1
            int engineN1YOffset = 32;
            int engineN1LabelYOffset = 150;

            // N1 states are fractions scaled to percent: a target of 0.9 and an actual 0.85 give a
            // marker at 90 and a value of 85, drawn at 180° and 170°.
            n1Info.BlueDot = engine1TargetN1 * 100;
            n1Info.Value = engine1N1 * 100;

            DrawGauge(rc, gameTime, new Rectangle(32, engineN1YOffset, 144, 144), n1Info);

            // Engine 2 N1
            n1Info.BlueDot = engine2TargetN1 * 100;
            n1Info.Value = engine2N1 * 100;

            DrawGauge(rc, gameTime, new Rectangle(234, engineN1YOffset, 144, 144), n1Info);
            rc.DrawString("N1", 34, engineN1LabelYOffset, 344, 40, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // The second row sits 165 px lower, with the dials at y 197 and the EGT label at y
            // 315.
            engineN1YOffset += backgroundLightingYOffset;
            engineN1LabelYOffset += backgroundLightingYOffset;

            // Engine 1 EGT
            egtInfo.BlueDot = -1;
            egtInfo.Value = egt1;
            // With BlueDot at -1 the target marker is hidden. An EGT of 650 is drawn at 650 / 1000
            // * 200 = 130°.
            DrawGauge(rc, gameTime, new Rectangle(32, engineN1YOffset, 144, 144), egtInfo);

            // Engine 2 EGT
            egtInfo.BlueDot = -1;
            egtInfo.Value = egt2;
            DrawGauge(rc, gameTime, new Rectangle(234, engineN1YOffset, 144, 144), egtInfo);

            rc.DrawString("EGT", 34, engineN1LabelYOffset, 344, 40, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // Fuel
            rc.DrawRectangle(478, 630, 265, 40, Color.Transparent, InstrumentUtils.GarminBlue, 3, 8, 8, 8, 8);
            // The black patch over the frame's top edge at y 630 sits behind the FUEL QTY label.
            rc.DrawRectangle(550, 622, 120, 20, Color.Black, Color.Transparent, 3, 8, 8, 8, 8);
            stringBuilder.Clear();
            stringBuilder.Append("FUEL QTY");
            rc.DrawString(stringBuilder, 478, 620, 265, 20, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);


            float fuelRemainingR = 0;


            // One variable carries each tank reading in turn. The three values share one text row
            // and differ only in alignment: tank 0 left, tank 2 centred and tank 1 right.
            if (fuelTankRemainingState[0] != StateHandle.Invalid)
            {
                StateManager.GetValue(fuelTankRemainingState[0], out fuelRemainingR);
            }

            stringBuilder.Clear();
            // Stored fuel is converted from kilograms to pounds and shown in thousands with one
            // decimal, matching the LBS X 1000 label.
            stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertKgsToLbs(fuelRemainingR) / 1000, 1);
            rc.DrawString(stringBuilder, 490, 630, 265, 40, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.LeftAlign | TextFormatFlags.VerticalCenter);

            if (fuelTankRemainingState[2] != StateHandle.Invalid)
            {
                StateManager.GetValue(fuelTankRemainingState[2], out fuelRemainingR);
            }

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertKgsToLbs(fuelRemainingR) / 1000, 1);
            rc.DrawString(stringBuilder, 478, 630, 265, 40, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(0, 1);

            if (fuelTankRemainingState[1] != StateHandle.Invalid)
            {
                StateManager.GetValue(fuelTankRemainingState[1], out fuelRemainingR);
            }

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertKgsToLbs(fuelRemainingR) / 1000, 1);
            // A width of 253 pulls the right-aligned figure 12 px in from the frame's right edge
            // at x 743.
            rc.DrawString(stringBuilder, 478, 630, 253, 40, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.RightAlign | TextFormatFlags.VerticalCenter);
            stringBuilder.Clear();
            stringBuilder.Append("TOTAL FUEL");
            rc.DrawString(stringBuilder, 479, 687, 121, 20, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.RightAlign | TextFormatFlags.Top);
            stringBuilder.Clear();
            stringBuilder.Append("LBS X\n1000");
            rc.DrawString(stringBuilder, 650, 679, 100, 75, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.RightAlign | TextFormatFlags.Top);

            float fuelRemaining = 0;

            if (totalFuelRemainingState != StateHandle.Invalid)
            {
                StateManager.GetValue(totalFuelRemainingState, out fuelRemaining);
            }

            stringBuilder.Clear();
            // Total fuel uses the same kilograms-to-thousands-of-pounds formatting in the larger
            // font.
            stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertKgsToLbs(fuelRemaining) / 1000, 1);
            rc.DrawString(stringBuilder, 609, 681, 100, 75, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            stringBuilder.Clear();
            stringBuilder.Append("TEMP");
            rc.DrawString(stringBuilder, 479, 720, 121, 20, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.RightAlign | TextFormatFlags.Top);
            stringBuilder.Clear();
            // The TEMP figure is a literal; no state is read for it.
            stringBuilder.Append("10c");
            rc.DrawString(stringBuilder, 609, 718, 100, 75, fontDejaVuSansCondensedBold18, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);


            // Gear
            int landingGearValue = 0;

            if (landingGearState != StateHandle.Invalid)
            {
                StateManager.GetValue(landingGearState, out landingGearValue);
            }

            // Only the Down gear state draws anything: a green DOWN box with the GEAR label
            // beneath. Any other gear value leaves the area empty.
            if ((GearState)landingGearValue == GearState.Down)
            {
                stringBuilder.Clear();
                stringBuilder.Append("DOWN");
                rc.DrawString(stringBuilder, 551, 353, 95, 40, fontDejaVuSansCondensedBold16, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                rc.DrawRectangle(561, 360, 76, 25, Color.Transparent, InstrumentUtils.GarminGreen, 2, 0, 0, 0, 0);

                stringBuilder.Clear();
                stringBuilder.Append("GEAR");
                rc.DrawString(stringBuilder, 551, 387, 95, 26, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            //Flaps
            int flapsStateValue = 0;
            float flapsAngleRad = 0;

            // The flap state is used as an index into flapsAngles, so it must lie between 0 and
            // the stop count minus 1; a value outside that range throws IndexOutOfRangeException.
            if (flapsState != StateHandle.Invalid)
            {
                StateManager.GetValue(flapsState, out flapsStateValue);
                StateManager.GetValue(flapsAngleState, out flapsAngleRad);

                // actualFlapAngle is the table angle of the selected stop, while flapsAngleRad is
                // the flap's current angle. The bar shows the current angle; the white line and
                // the label show the selected stop.
                var actualFlapAngle = flapsAngles[flapsStateValue];

                // When both the selected stop angle and the current angle are 0, the flaps
                // indication is hidden entirely.
                if (flapsAngleRad != 0 || actualFlapAngle != 0)
                {
                    var maxFlapsAngle = flapsAngles[flapsAngles.Length - 1];

                    // Both angles become fractions of the last stop's angle. Example with a last
                    // stop of 40: a current angle of 20 gives 0.5, a bar 85 px into the 170 px
                    // area; a selected stop of 30 gives 0.75, putting the line at 428 + 127 = 555
                    // after the int cast.
                    float flapsAngleRadToPercent = (float)flapsAngleRad / maxFlapsAngle;
                    float actualFlapAngleToPercent = (float)actualFlapAngle / maxFlapsAngle;

                    var flapsScaleArea = new Rectangle(585, 428, 27, 170);

                    var flapsScale = new Rectangle(flapsScaleArea.X, flapsScaleArea.Y, flapsScaleArea.Width, (int)(flapsScaleArea.Height * flapsAngleRadToPercent));

                    rc.DrawRectangle(flapsScale, Color.DarkGray, Color.Transparent, 4);
                    rc.BeginPath();
                    rc.MoveTo(flapsScale.X - 5, flapsScaleArea.Y + (int)(flapsScaleArea.Height * actualFlapAngleToPercent));
                    rc.LineTo(flapsScale.Right + 5, flapsScaleArea.Y + (int)(flapsScaleArea.Height * actualFlapAngleToPercent));

                    rc.Stroke(Color.White, 4);

                    rc.ClosePath();

                    rc.DrawRectangle(flapsScaleArea, Color.Transparent, Color.White, 4);

                    stringBuilder.Clear();
                    stringBuilder.AppendDecimal((long)actualFlapAngle);
                    // The label colour uses exact float comparison: magenta while the current
                    // angle differs from the selected stop angle at all, green once they are
                    // equal.
                    rc.DrawString(stringBuilder, flapsScaleArea.Right + 10, flapsScaleArea.Y + (int)(flapsScaleArea.Height * actualFlapAngleToPercent) - 7, 150, 16, fontDejaVuSansCondensedBold14, flapsAngleRad != actualFlapAngle ? Color.Magenta : InstrumentUtils.GarminGreen, TextFormatFlags.LeftAlign | TextFormatFlags.VerticalCenter);

                    stringBuilder.Clear();
                    stringBuilder.Append("F\nL\nA\nP\nS");
                    rc.DrawString(stringBuilder, flapsScaleArea.X - 25, flapsScaleArea.Y, 15, flapsScaleArea.Height, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }

            // Status page.
            if (apuState != StateHandle.Invalid)
            {
                int statusRaw;

                // Status messages are drawn only when the APU state handle resolved; the raw
                // integer is cast straight to the APU enum.
                StateManager.GetValue(apuState, out statusRaw);

                GenericAPU.APUState apuState2 = (GenericAPU.APUState)statusRaw;

                bool isOnGround;
                bool isOnRunway;
                bool isSeatbeltOn;
                bool isNoSmokingOn;
                int strobeLightsOn;
                int landingLightsOn;
                bool parkingBrakeOn;
                float verticalSpeed;
                float airspeedChangeRate;
                float altitudeAGL;

                StateManager.GetValue(isOnGroundState, out isOnGround);
                StateManager.GetValue(isOnRunwayState, out isOnRunway);
                StateManager.GetValue(seatbeltSignState, out isSeatbeltOn);
                StateManager.GetValue(noSmokingSignState, out isNoSmokingOn);
                StateManager.GetValue(strobeLightState, out strobeLightsOn);
                StateManager.GetValue(landingLightState, out landingLightsOn);
                StateManager.GetValue(parkingBrakeState, out parkingBrakeOn);
                StateManager.GetValue(verticalSpeedState, out verticalSpeed);
                StateManager.GetValue(airspeedChangeRateState, out airspeedChangeRate);
                StateManager.GetValue(altitudeAGLState, out altitudeAGL);

                // Message box at (420, 10), 348 x 340. Normal messages are drawn bottom-aligned in
                // white, and the TCAS message top-aligned in orange in the same box.
                var statusBounds = new Rectangle(420, 10, 348, 340);

                stringBuilder.Clear();
                // Any APU state other than Off and Cooldown is reported as running.
                if (apuState2 != GenericAPU.APUState.Off)
                {
                    if (apuState2 == GenericAPU.APUState.Cooldown)
                    {
                        stringBuilder.Append("APU COOLDOWN\n");
                    }
                    else
                    {
                        stringBuilder.Append("APU RUNNING\n");
                    }

                }

                // Each message ends in a newline, so messages stack one per line.
                if (isSeatbeltOn)
                {
                    stringBuilder.Append("SEATBELTS ON\n");
                }

                string status = stringBuilder.ToString();

                // The last message's trailing newline is removed. With no messages the string is
                // empty, this branch is skipped and the draw call below receives an empty buffer.
                if (!string.IsNullOrEmpty(status))
                {
                    status = status.Substring(0, status.Length - 1);

                    stringBuilder.Clear();
                    stringBuilder.Append(status);
                }

                rc.DrawString(stringBuilder, statusBounds.X, statusBounds.Y, statusBounds.Width, statusBounds.Height, fontDejaVuSansCondensedBold13, Color.White, TextFormatFlags.LeftAlign | TextFormatFlags.Bottom);

                stringBuilder.Clear();
                // TCAS OFF is shown whenever the aircraft is on the ground.
                if (isOnGround)
                {
                    stringBuilder.Append("TCAS OFF\n");
                }

                rc.DrawString(stringBuilder, statusBounds.X, statusBounds.Y, statusBounds.Width, statusBounds.Height, fontDejaVuSansCondensedBold13, Color.Orange, TextFormatFlags.LeftAlign | TextFormatFlags.Top);
            }

            // Outside temperature and Mach fall back to 0 when their handles are missing; with
            // Mach 0 the computed total temperature equals the outside temperature.
            float temp = 0;
            if (oatState != StateHandle.Invalid)
            {
                StateManager.GetValue(oatState, out temp);
            }

            float machSpeed = 0;
            if (machSpeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(machSpeedState, out machSpeed);

                // Mach is rounded to two decimals, with exact halves going to the even digit,
                // before it enters the temperature formula.
                machSpeed = (float)(Math.Round(machSpeed, 2, MidpointRounding.ToEven));
            }

            rc.DrawString("TAT", 30, 20, 112, 50, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.Top | TextFormatFlags.LeftAlign);

            //https://en.wikipedia.org/wiki/Total_air_temperature
            float kelvin = FlightSimUtils.CelciusToKelvin(temp);
            // Total air temperature T * (1 + 0.2 * M²) is computed in kelvin and converted back.
            // Taking the helpers as a 273.15 offset, an outside -40 at Mach 0.80 gives 233.15 *
            // 1.128 ≈ 263.0 K, about -10.
            float totalAirTemperatureK = FlightSimUtils.KelvinToCelcius(kelvin * 0.2f * (machSpeed * machSpeed) + kelvin);

            stringBuilder.Clear();

            // A plus sign precedes values of 0 or more, and the long cast truncates toward zero:
            // -0.6 prints as 0c with no sign, while 0.4 prints as +0c.
            if (totalAirTemperatureK >= 0)
            {
                stringBuilder.Append("+");
            }

            stringBuilder.AppendDecimal((long)(totalAirTemperatureK));

            stringBuilder.Append("c");

            rc.DrawString(stringBuilder, 80, 15, 112, 50, fontDejaVuSansCondensedBold18, Color.White, TextFormatFlags.Top | TextFormatFlags.LeftAlign);

            stringBuilder.Clear();

            // The raw outside temperature shown at x 270 follows the same sign and truncation
            // rules.
            if (temp >= 0)
            {
                stringBuilder.Append("+");
            }

            stringBuilder.AppendDecimal((long)(temp));

            stringBuilder.Append("c");
            rc.DrawString(stringBuilder, 270, 15, 112, 50, fontDejaVuSansCondensedBold18, Color.White, TextFormatFlags.Top | TextFormatFlags.LeftAlign);
        }

        /// <summary>
        /// Shared N1 scale settings. DrawUpperScreen overwrites the colours, arc values, ticks,
        /// labels, range, angles and precision on every call before any gauge is drawn, so these
        /// initial values hold only until then. Value and BlueDot are set per engine.
        /// </summary>
        static CircularGaugeInfo n1Info = new CircularGaugeInfo
        {
            Colors = new Color[] { Color.White, Color.Yellow, Color.Red },
            StartValues = new float[] { 0, 100, 110 },
            EndValues = new float[] { 100, 110, 120 },
            Ticks = new float[] { 50, 60, 70, 80, 90, 100, 110, 120 },
            Labels = new float[] { 50, 100 },
            MinValue = 0,
            MaxValue = 120,
            StartAngle = 130,
            EndAngle = 360 - 10,
            Precision = 1
        };

        /// <summary>
        /// Shared EGT settings. DrawUpperScreen replaces the colours, ticks, labels, range and
        /// angles on each call but keeps these StartValues and EndValues, so the arc is drawn as
        /// the two segments 0-900 and 900-1000.
        /// </summary>
        static CircularGaugeInfo egtInfo = new CircularGaugeInfo
        {
            Colors = new Color[] { Color.White, Color.Red },
            StartValues = new float[] { 000, 900 },
            EndValues = new float[] { 900, 1000 },
            Ticks = new float[] { 0, 600, 1000 },
            Labels = new float[] { },
            MinValue = 0,
            MaxValue = 1000,
            StartAngle = 180,
            EndAngle = 360,
            Precision = 1
        };

        /// <summary>
        /// Draws a Boeing style gauge
        /// </summary>
        static void DrawGauge(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            // Calc angle span
            float angleSpan = info.EndAngle - info.StartAngle;

            // Render scale
            RenderCircularScale(rc, gameTime, instrumentBounds, info);

            // Pointer angle for the clamped value, in degrees measured from the positive x axis
            // and growing toward positive y. With the N1 settings (0-100 over 200°) a value of 85
            // gives 170°.
            float pointerAngle = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, info.Value);


            // The dial fill is a fan of 1° steps from the centre, drawn as two pieces of at most
            // 180° each: the first covers 0 to min(180, pointer angle), and the second 180 to the
            // pointer angle when that is larger. Example: 190° yields a 0-180 fan and a 180-190
            // fan. The fan always starts at 0°; both settings drawn on the engine page use a
            // StartAngle of 0.
            rc.BeginPath();
            rc.MoveTo(instrumentBounds.Center.X, instrumentBounds.Center.Y);

            // The radius is half the bounds width. A pointer angle of 0 still emits the single
            // point at 0°, giving a fan with no area.
            for (float angle = 0; angle <= Math.Min(180, pointerAngle); angle++)
            {
                float ang = MathHelper.ToRadians(angle);

                double cos = Math.Cos(ang);
                double sin = Math.Sin(ang);

                float startX = (float)(instrumentBounds.Center.X + cos * (instrumentBounds.Width / 2));
                float startY = (float)(instrumentBounds.Center.Y + sin * (instrumentBounds.Width / 2));

                rc.LineTo(startX, startY);
            }

            rc.ClosePath(true);
            rc.Fill(new Color(69, 69, 85));

            rc.BeginPath();
            rc.MoveTo(instrumentBounds.Center.X, instrumentBounds.Center.Y);
            // When the pointer is at or below 180°, this second path holds only the centre point.
            if (pointerAngle > 180)
            {
                for (float currentAngle = 180; currentAngle <= pointerAngle; currentAngle++)
                {
                    float ang = MathHelper.ToRadians(currentAngle);

                    double cos = Math.Cos(ang);
                    double sin = Math.Sin(ang);

                    float startX = (float)(instrumentBounds.Center.X + cos * (instrumentBounds.Width / 2));
                    float startY = (float)(instrumentBounds.Center.Y + sin * (instrumentBounds.Width / 2));

                    rc.LineTo(startX, startY);
                }
            }

            rc.ClosePath(true);
            rc.Fill(new Color(69, 69, 85));


            // The pointer line runs from the centre to 8 px past the dial edge, one degree short
            // of the fan's end angle.
            float angleRadians = MathHelper.ToRadians(ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, info.Value) - 1);
            double cos2 = Math.Cos(angleRadians);
            double sin2 = Math.Sin(angleRadians);

            float startX2 = (float)(instrumentBounds.Center.X + cos2 * (instrumentBounds.Width / 2 + 8));
            float startY2 = (float)(instrumentBounds.Center.Y + sin2 * (instrumentBounds.Width / 2 + 8));

            rc.BeginPath();
            rc.MoveTo(instrumentBounds.Center.X, instrumentBounds.Center.Y);
            rc.LineTo(startX2, startY2);

            rc.Stroke(Color.White, 4);

            rc.ClosePath();
            // Render blue dot
            if (info.BlueDot >= 0)
            {
                // The target marker is a chevron stroked in GarminGreen in a frame translated to
                // the centre and rotated to the target angle, so it is built along +x: a stub from
                // the radius outward 8 px, then two strokes to (r + 16, ±8). Each Push is matched
                // by one Pop.
                float blueDotPosition = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, info.BlueDot);

                rc.PushTranslation(instrumentBounds.Center.X, instrumentBounds.Center.Y);
                rc.PushRotation(MathHelper.ToRadians(blueDotPosition));

                rc.BeginPath();
                rc.MoveTo(instrumentBounds.Width / 2, 0);
                rc.LineTo(instrumentBounds.Width / 2 + 8, 0);
                rc.LineTo(instrumentBounds.Width / 2 + 16, -8);
                rc.MoveTo(instrumentBounds.Width / 2 + 8, 0);
                rc.LineTo(instrumentBounds.Width / 2 + 16, 8);
                rc.Stroke(InstrumentUtils.GarminGreen, 4);

                rc.ClosePath();

                rc.Pop();
                rc.Pop();
            }

            // The value box starts 10 px left of the centre and 42 px above it (35 + 5 + 2),
            // measures 100 x 35 and holds right-aligned text. For a 144 px dial at y 32, whose
            // centre is at 104, its top is at 62.
            var valueRect = new Rectangle(instrumentBounds.X, instrumentBounds.Center.Y - 35 - 5, instrumentBounds.Width - 3, 22);
            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint((double)info.Value, info.Precision);

            var valueToRender = new Rectangle(instrumentBounds.Center.X - 10, valueRect.Top - 2, 100, 35);

            var rightAlignFlag = TextFormatFlags.RightAlign;

            rc.DrawRectangle(valueToRender, Color.Transparent, Color.LightGray, 2);

            rc.DrawString(stringBuilder, valueToRender.X, valueToRender.Y, valueToRender.Width, valueToRender.Height, fontDejaVuSansCondensedBold18, Color.White, rightAlignFlag | TextFormatFlags.VerticalCenter);
        }


        /// <summary>
        /// Draws the dial scale: one arc at the dial radius for each StartValues/EndValues pair,
        /// then one tick for each Ticks entry, coloured from Colors at the same index. EndValues
        /// must be at least as long as StartValues, and Colors at least as long as Ticks, or the
        /// loops throw IndexOutOfRangeException.
        /// </summary>
        static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            // Calc angle span
            float angleSpan = info.EndAngle - info.StartAngle;

            for (int i = 0; i < info.StartValues.Length; i++)
            {
                // Get and convert the value for use with the control.
                float start = info.StartValues[i];
                float end = info.EndValues[i];

                // Get the brush color for this item.
                Color color = Color.White;

                // allow 0 length arcs
                float startAngle = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, start);
                float endAngle = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, end);

                // Every arc segment is drawn in white, so segments differ only in their angle
                // range. With the EGT settings the two segments cover 0-180° and 180-200° and join
                // into one arc.
                rc.DrawCircle(instrumentBounds.Center.X, instrumentBounds.Center.Y, instrumentBounds.Width / 2, color, 3, startAngle, endAngle);
            }

            for (int i = 0; i < info.Ticks.Length; i++)
            {
                float tickValue = info.Ticks[i];

                float angle2 = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, tickValue);

                Color color = info.Colors[i];

                // Each tick is drawn along +x in a frame translated to the centre and rotated to
                // the tick angle, from 2 px inside the radius to 13 px outside it; the two Pops
                // undo the rotation and translation.
                rc.PushTranslation(instrumentBounds.Center.X, instrumentBounds.Center.Y);
                rc.PushRotation(MathHelper.ToRadians(angle2));

                rc.BeginPath();
                rc.MoveTo(instrumentBounds.Width / 2 - 2, 0);
                rc.LineTo(instrumentBounds.Width / 2 + 13, 0);
                rc.Stroke(color, 4);
                rc.ClosePath();


                rc.Pop();
                rc.Pop();
            }
        }

        /// <summary>
        /// Maps a value onto a dial angle in degrees. The value is first clamped into [min, max],
        /// then the method returns startAngle + (min + value / (max - min)) * angleSpan. With min 0
        /// this is the value's fraction of max times the span: min 0, max 1000, span 200, start 0
        /// and value 900 give 180, and a value of 1200 is clamped to 1000 and gives 200. Both
        /// gauges on the engine page use min 0.
        /// </summary>
        static float ToControlAngle(float min, float max, float angleSpan, float startAngle, float value)
        {
            value = Math.Max(min, Math.Min(max, value));

            return startAngle + (min + (value / (max - min))) * angleSpan;
        }
    }
}
