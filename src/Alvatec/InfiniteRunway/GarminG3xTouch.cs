/*
 * Draws a glass-cockpit display on a 1280x768 surface from values held in StateManager. Create
 * fills a slot of the static states array and registers the unit's on and booted flags. Update
 * resolves the aircraft-wide handles in one batch, loads the fonts, derives power from the input
 * voltages and advances the boot timer. Render then draws either the boot screen or
 * DrawMainScreen, which calls the attitude, tape, HSI, nav-bar and engine routines. Those routines
 * share one StringBuilder, the font ids and the static handles, so Update must run before the
 * first Render, and a handle left Invalid yields a fallback reading.
 */
using System;
using System.Linq;
using System.Text;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Controls and operates the <see cref="Instrument"/>.
    /// </summary>
    public static class GarminG3xTouch
    {
        #region Input

        /// <summary>
        /// Per-instrument state kept in the states array and accessed by ref, so changes made
        /// during Update and Render persist between frames.
        /// </summary>
        private struct State
        {
            /// <summary>
            /// Set by Create and used as the prefix of the per-instrument keys, so Destroy can
            /// unregister "/on", "/isbooted" and "/nav_source" by name.
            /// </summary>
            public string Name;
            /// <summary>
            /// Written by CheckPowerStatus on every Update and published to the "/on" key; Render
            /// draws nothing while it is false.
            /// </summary>
            public bool IsOn;
            /// <summary>
            /// Seconds of powered time since the last off-to-on change. Render shows the boot
            /// screen while this is below 7, and a unit already booted has it set to
            /// float.MaxValue.
            /// </summary>
            public double BootTime;
            /// <summary>
            /// Read from the "/isbooted" key and written back to it on each Update; cleared
            /// whenever power is lost.
            /// </summary>
            public bool IsBooted;
            /// <summary>
            /// Knots after Create. When this is MilesPerHour, RenderAirspeed switches every speed
            /// it draws, including the configuration limits, to mph.
            /// </summary>
            public SpeedUnits SpeedUnits;
            /// <summary>
            /// Handles of the keys Create registers under the instrument name; Update reads the
            /// flags through them before the power check and writes them back after it.
            /// </summary>
            internal StateHandle IsOnState;
            internal StateHandle IsBootedState;

            /// <summary>
            /// One entry per input name passed to Create, in the same order; CheckPowerStatus reads
            /// these voltages and takes their maximum.
            /// </summary>
            public StateHandle[] InputVoltageHandle;
            public StateHandle[] InputAmpDrawHandle;
            /// <summary>
            /// Two sources, for the first and second bearing pointers on the compass card; they are
            /// NAV1 and NAV2 until the shared bearing sources resolve.
            /// </summary>
            public NavSource[] BearingPointers;

            /// <summary>
            /// Refreshed from the magnetic variation key at the start of every main-screen frame.
            /// </summary>
            public float MagneticDeviation;
            /// <summary>
            /// Set to 2 on every powered Update.
            /// </summary>
            public float AmpDraw;
            /// <summary>
            /// Highest input voltage from the last power check; anything above 23 counts as
            /// powered.
            /// </summary>
            public float Voltage;
            /// <summary>
            /// Cast from the shared selected-source value on each Render. Its integer value indexes
            /// the six-slot nav arrays, and for NAV1 and NAV2 the label number is that value plus
            /// 1.
            /// </summary>
            public NavSource NavSource;
            /// <summary>
            /// Index into the nav arrays, or -1 while GPS is selected; recomputed from NavSource on
            /// each Render.
            /// </summary>
            public int NavIndex;
        }

        // Aircraft flight specifics
        private static StateHandle localTimeState = StateHandle.Invalid;
        /// <summary>
        /// These handles are static and shared by every instrument. They start Invalid, Update
        /// resolves them in one batch and Destroy resets them. Each draw routine checks the handle
        /// it needs before reading it and otherwise keeps a default such as 0.
        /// </summary>
        private static StateHandle bankState = StateHandle.Invalid;
        private static StateHandle pitchState = StateHandle.Invalid;
        private static StateHandle airspeedState = StateHandle.Invalid;
        private static StateHandle courseState = StateHandle.Invalid;
        private static StateHandle groundspeedState = StateHandle.Invalid;
        private static StateHandle altitudeState = StateHandle.Invalid;
        private static StateHandle verticalSpeedState = StateHandle.Invalid;
        private static StateHandle turnRateState = StateHandle.Invalid;
        private static StateHandle headingState = StateHandle.Invalid;
        private static StateHandle trueAirspeedState = StateHandle.Invalid;
        private static StateHandle oatState = StateHandle.Invalid;
        private static StateHandle latitudeState = StateHandle.Invalid;
        private static StateHandle longitudeState = StateHandle.Invalid;
        /// <summary>
        /// Resolved with the batch in Update and read into State.MagneticDeviation on every
        /// main-screen frame.
        /// </summary>
        private static StateHandle magneticDeviationState = StateHandle.Invalid;
        /// <summary>
        /// Configuration speed limits. Once mmoState resolves, RenderAirspeed reads all nine,
        /// treats them as knots and draws the coloured bands from them.
        /// </summary>
        private static StateHandle mmoState = StateHandle.Invalid;
        private static StateHandle vmoState = StateHandle.Invalid;
        private static StateHandle vsState = StateHandle.Invalid;
        private static StateHandle vs0State = StateHandle.Invalid;
        private static StateHandle vnoState = StateHandle.Invalid;
        private static StateHandle vneState = StateHandle.Invalid;
        private static StateHandle bestglideState = StateHandle.Invalid;
        private static StateHandle vfeState = StateHandle.Invalid;
        private static StateHandle vxState = StateHandle.Invalid;
        private static StateHandle vyState = StateHandle.Invalid;

        /// <summary>
        /// Tank 0 is shown as left and tank 1 as right. Only the level values reach the screen, on
        /// the fuel gauge.
        /// </summary>
        private static StateHandle fuelLeftState = StateHandle.Invalid;
        private static StateHandle fuelRightState = StateHandle.Invalid;
        private static StateHandle fuelCapacityLeftState = StateHandle.Invalid;
        private static StateHandle fuelCapacityRightState = StateHandle.Invalid;
        private static StateHandle fuelLevelLeftState = StateHandle.Invalid;
        private static StateHandle fuelLevelRightState = StateHandle.Invalid;

        /// <summary>
        /// The altitude target is read in metres and converted to feet for display; the heading
        /// target is read in radians.
        /// </summary>
        private static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
        private static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
        private static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
        private static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
        private static StateHandle autopilotOnState = StateHandle.Invalid;

        /// <summary>
        /// Values for the next GPS waypoint. An empty waypoint name is read as no active route: the
        /// nav bar shows placeholders, and the GPS needle and pointers are hidden.
        /// </summary>
        private static StateHandle gpsDistanceToNextState = StateHandle.Invalid;
        private static StateHandle gpsDesiredTrackState = StateHandle.Invalid;
        private static StateHandle gpsCrossTrackDistanceState = StateHandle.Invalid;
        private static StateHandle gpsNameState = StateHandle.Invalid;
        private static StateHandle gpsBearingState = StateHandle.Invalid;
        private static StateHandle gpsLatitudeState = StateHandle.Invalid;
        private static StateHandle gpsLongitudeState = StateHandle.Invalid;
        private static StateHandle gpsAltitudeState = StateHandle.Invalid;
        private static StateHandle gpsETEToNextState = StateHandle.Invalid;

        /// <summary>
        /// Each nav array has six slots, four nav radios followed by two ADFs. The loop in Update
        /// fills them, and they are indexed by a NavSource value or by NavIndex.
        /// </summary>
        private static StateHandle[] navNameState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navBearingState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navGlideslopeAngleState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navLocalizerAngleState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navCourseState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navLatitudeState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navLongitudeState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navAltitudeState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navDistanceState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        /// <summary>
        /// A radio's tuned flag decides whether its bearing pointer and its course needle are
        /// drawn.
        /// </summary>
        private static StateHandle[] navTunedState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] bearingDifferenceState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        /// <summary>
        /// Resolved from the same "/bearing" key as navBearingState; the compass reads this one for
        /// the bearing pointers and the radio needle.
        /// </summary>
        private static StateHandle[] navBearingToState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navHasLocalizerState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navHasGlideSlopeState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        private static StateHandle[] navFrequencyState = new StateHandle[]
        {
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid,
            StateHandle.Invalid
        };

        /// <summary>
        /// Resolved in the Update batch. Render reads selectedNavSource every frame, and
        /// DrawMainScreen reads the two bearing sources when they have resolved.
        /// </summary>
        private static StateHandle selectedNavSource = StateHandle.Invalid;
        private static StateHandle bearingSource1 = StateHandle.Invalid;
        private static StateHandle bearingSource2 = StateHandle.Invalid;

        /// <summary>
        /// Wind direction is read in radians, true, and velocity in metres per second; DrawHSI
        /// converts both for display.
        /// </summary>
        private static StateHandle windVelocityState = StateHandle.Invalid;
        private static StateHandle windDirectionState = StateHandle.Invalid;

        /// <summary>
        /// COM1 frequency and station name for the left half of the COM box. DrawComPanel
        /// substitutes fixed text when the name is empty or the frequency is zero.
        /// </summary>
        private static StateHandle com1FrequencyState = StateHandle.Invalid;
        private static StateHandle com1NameState = StateHandle.Invalid;

        /// <summary>
        /// Per-instrument state, indexed directly by the integer value of the handle, so handles
        /// must stay below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        #endregion

        #region Update

        /// <summary>
        /// Destroys the instrument state associated with the specified handle.  Once destroyed, the handle is invalid and can't be used again.
        /// </summary>
        /// <param name="handle">The handle to destroy.</param>
        public static void Destroy(InstrumentHandle handle)
        {
            // The flight handles are static and shared by every instrument, so destroying one
            // clears them for all. The next Update resolves them again.
            string name = states[(int)handle].Name;
            // Keys are unregistered by the name stored in the slot, so the slot must still hold
            // the name Create gave it. The slot's other fields are left as they are.
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");
            StateManager.Unregister(name + "/nav_source");

            // Aircraft properties
            localTimeState = StateHandle.Invalid;
            // Resetting these to Invalid makes the next Update, for whichever instrument updates
            // first, run the resolve batch again.
            bankState = StateHandle.Invalid;
            pitchState = StateHandle.Invalid;
            airspeedState = StateHandle.Invalid;
            courseState = StateHandle.Invalid;
            groundspeedState = StateHandle.Invalid;
            altitudeState = StateHandle.Invalid;
            verticalSpeedState = StateHandle.Invalid;
            turnRateState = StateHandle.Invalid;
            headingState = StateHandle.Invalid;
            trueAirspeedState = StateHandle.Invalid;
            oatState = StateHandle.Invalid;
            latitudeState = StateHandle.Invalid;
            longitudeState = StateHandle.Invalid;
            mmoState = StateHandle.Invalid;
            vmoState = StateHandle.Invalid;
            vsState = StateHandle.Invalid;
            vs0State = StateHandle.Invalid;
            vnoState = StateHandle.Invalid;
            vneState = StateHandle.Invalid;
            bestglideState = StateHandle.Invalid;
            vfeState = StateHandle.Invalid;
            vxState = StateHandle.Invalid;
            vyState = StateHandle.Invalid;

            fuelLeftState = StateHandle.Invalid;
            fuelRightState = StateHandle.Invalid;
            fuelCapacityLeftState = StateHandle.Invalid;
            fuelCapacityRightState = StateHandle.Invalid;
            fuelLevelLeftState = StateHandle.Invalid;
            fuelLevelRightState = StateHandle.Invalid;

            autopilotAltitudeTargetState = StateHandle.Invalid;
            autopilotHeadingTargetState = StateHandle.Invalid;
            autopilotHeadingOnState = StateHandle.Invalid;
            autopilotAltitudeOnState = StateHandle.Invalid;
            autopilotOnState = StateHandle.Invalid;

            gpsDistanceToNextState = StateHandle.Invalid;
            gpsDesiredTrackState = StateHandle.Invalid;
            gpsCrossTrackDistanceState = StateHandle.Invalid;
            gpsNameState = StateHandle.Invalid;
            gpsBearingState = StateHandle.Invalid;
            gpsLatitudeState = StateHandle.Invalid;
            gpsLongitudeState = StateHandle.Invalid;
            gpsAltitudeState = StateHandle.Invalid;
            gpsETEToNextState = StateHandle.Invalid;

            // Each nav array is replaced by a new six-slot array of Invalid; Update then fills the
            // new arrays in place.
            navNameState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navBearingState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navGlideslopeAngleState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navLocalizerAngleState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navCourseState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navLatitudeState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navLongitudeState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navAltitudeState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navDistanceState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navTunedState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            bearingDifferenceState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navBearingToState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navHasLocalizerState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navHasGlideSlopeState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };
            navFrequencyState = new StateHandle[]
            {
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid,
                StateHandle.Invalid
            };

            windVelocityState = StateHandle.Invalid;
            windDirectionState = StateHandle.Invalid;

            com1FrequencyState = StateHandle.Invalid;
            com1NameState = StateHandle.Invalid;
        }

        /// <summary>
        /// Creates an instrument state that represents a single instrument.
        /// </summary>
        /// <param name="handle">The handle to give this instrument state.</param>
        /// <param name="name">The name to give this instrument.</param>
        /// <param name="inputs">The list of inputs for the instrument, usually referencing a breaker.</param>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // The handle's integer value indexes states directly, so it must be between 0 and
            // 2047; any other value throws IndexOutOfRangeException.
            states[(int)handle].Name = name;

            // Registers per-instrument keys under the instrument name. Destroy unregisters the
            // same "/on" and "/isbooted" keys.
            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            // Both flags are registered as false, so a new unit stays off and not booted until the
            // power check sees voltage.
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);

            // Default bearing pointers are NAV1 and NAV2. DrawMainScreen overwrites them each
            // frame when the bearing source handles exist.
            states[(int)handle].BearingPointers = new NavSource[] { NavSource.NAV1, NavSource.NAV2 };

            // Sized to the input count; a null inputs array throws here.
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                string inputName = inputs[i];

                // Only looks up the existing voltage and amp-draw keys under each input name; it
                // does not register them.
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(inputName + "/voltage");

                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(inputName + "/amp_draw");
            }

            // GPS is only the starting value; Render overwrites NavSource from the shared
            // selected-source value every frame.
            states[(int)handle].NavSource = NavSource.GPS;

            states[(int)handle].SpeedUnits = SpeedUnits.Knots;
        }

        /// <summary>
        /// Updates the instrument for the specified handle.  Also accumulates time for the boot time of instruments.
        /// </summary>
        /// <param name="handle">The handle of the instrument.</param>
        /// <param name="gameTime">The game time since the last update.</param>
        /// <param name="rc">The rendering context used to load the fonts.</param>
        /// <param name="width">The width of the slot on the panel that the instrument is rendering on.</param>
        /// <param name="height">The height of the slot on the panel that the instrument is rendering on.</param>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Aircraft properties
            if (bankState == StateHandle.Invalid || gpsNameState == StateHandle.Invalid)
            {
                // The batch repeats on every Update until both bankState and gpsNameState resolve,
                // so keys that appear after the instrument was created are still picked up on a
                // later frame.
                bankState = StateManager.GetHandle("aircraft/0/bank");
                pitchState = StateManager.GetHandle("aircraft/0/pitch");
                // Every aircraft value is read from aircraft/0.
                airspeedState = StateManager.GetHandle("aircraft/0/indicated_airspeed");
                courseState = StateManager.GetHandle("aircraft/0/course");
                groundspeedState = StateManager.GetHandle("aircraft/0/groundspeed");
                trueAirspeedState = StateManager.GetHandle("aircraft/0/true_airspeed");
                // The MSL altitude drives both the tape and the rolling readout in
                // RenderAltimeter.
                altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
                verticalSpeedState = StateManager.GetHandle("aircraft/0/vertical_speed");
                turnRateState = StateManager.GetHandle("aircraft/0/turn_rate");
                // Magnetic heading in radians; it turns the compass card and feeds the heading
                // box.
                headingState = StateManager.GetHandle("aircraft/0/heading_magnetic");
                oatState = StateManager.GetHandle("aircraft/0/oat");
                latitudeState = StateManager.GetHandle("aircraft/0/latitude");
                longitudeState = StateManager.GetHandle("aircraft/0/longitude");
                magneticDeviationState = StateManager.GetHandle("aircraft/0/magnetic_variation");
                // The nine configuration speeds are resolved here; RenderAirspeed checks only
                // mmoState before reading them all.
                mmoState = StateManager.GetHandle("aircraft/0/configuration/mmo");
                vmoState = StateManager.GetHandle("aircraft/0/configuration/vmo");
                vsState = StateManager.GetHandle("aircraft/0/configuration/vs");
                vs0State = StateManager.GetHandle("aircraft/0/configuration/vs0");
                vnoState = StateManager.GetHandle("aircraft/0/configuration/vno");
                vneState = StateManager.GetHandle("aircraft/0/configuration/vne");
                bestglideState = StateManager.GetHandle("aircraft/0/configuration/bestglide");
                vfeState = StateManager.GetHandle("aircraft/0/configuration/vfe");
                vxState = StateManager.GetHandle("aircraft/0/configuration/vx");
                vyState = StateManager.GetHandle("aircraft/0/configuration/vy");

                com1FrequencyState = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_1/frequency");
                com1NameState = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_1/name");

                // Simulator local time, read later as a long of file-time ticks.
                localTimeState = StateManager.GetHandle("simulator/time_local");

                fuelLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_remaining");
                fuelRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_remaining");
                fuelCapacityLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_capacity");
                fuelCapacityRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_capacity");
                fuelLevelLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_level");
                fuelLevelRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_level");

                autopilotAltitudeTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/target");
                autopilotHeadingTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/target");
                autopilotAltitudeOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/on");
                // Mode flags from which the AP, HDG and ALT fields on the autopilot strip take
                // their colours.
                autopilotHeadingOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/on");
                autopilotOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/on");

                // All GPS keys are resolved together, and the draw routines check only
                // gpsDesiredTrackState or gpsCrossTrackDistanceState before reading the rest.
                gpsDesiredTrackState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/desired_track");
                gpsCrossTrackDistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/xtrack_distance");
                // The next-waypoint name also serves as the route-active test in the nav bar and
                // on the compass.
                gpsNameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/next_waypoint_name");
                gpsBearingState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/bearing");
                gpsLatitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/latitude");
                gpsLongitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/longitude");
                gpsAltitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/altitude");
                gpsDistanceToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/distance_to_next");
                gpsETEToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/ete_to_next");

                // Integer value that Render casts to NavSource.
                selectedNavSource = StateManager.GetHandle("aircraft/0/systems/selected_nav_source");

                // While these stay Invalid, the bearing pointers keep the NAV1 and NAV2 defaults
                // set in Create.
                bearingSource1 = StateManager.GetHandle("aircraft/0/systems/bearings/0/source");
                bearingSource2 = StateManager.GetHandle("aircraft/0/systems/bearings/1/source");

                // The six slots map to nav/1..nav/4 for i = 0..3 and adf/1..adf/2 for i = 4..5;
                // for example, i = 4 gives adf/1.
                for (int i = 0; i < 6; i++)
                {
                    string navSourceName = string.Empty;
                    if (i < 4)
                    {
                        navSourceName = "aircraft/0/systems/nav_sources/nav/" + (i + 1);
                    }
                    else
                    {
                        navSourceName = "aircraft/0/systems/nav_sources/adf/" + (i - 3);
                    }
                    navNameState[i] = StateManager.GetHandle(navSourceName + "/name");

                    navCourseState[i] = StateManager.GetHandle(navSourceName + "/course");
                    navBearingState[i] = StateManager.GetHandle(navSourceName + "/bearing");

                    // Deflections are read in radians and converted to degrees where they are
                    // drawn.
                    navGlideslopeAngleState[i] = StateManager.GetHandle(navSourceName + "/vertical_deflection");
                    navLocalizerAngleState[i] = StateManager.GetHandle(navSourceName + "/horizontal_deflection");

                    navLatitudeState[i] = StateManager.GetHandle(navSourceName + "/location/latitude");
                    navLongitudeState[i] = StateManager.GetHandle(navSourceName + "/location/longitude");
                    navAltitudeState[i] = StateManager.GetHandle(navSourceName + "/location/altitude");

                    navDistanceState[i] = StateManager.GetHandle(navSourceName + "/distance");

                    bearingDifferenceState[i] = StateManager.GetHandle(navSourceName + "/bearing_course_difference");
                    navBearingToState[i] = StateManager.GetHandle(navSourceName + "/bearing");

                    // The localizer and glideslope flags choose the ILS, LOC or NAV label and
                    // decide whether the glideslope scale appears.
                    navHasLocalizerState[i] = StateManager.GetHandle(navSourceName + "/has_localizer");
                    navHasGlideSlopeState[i] = StateManager.GetHandle(navSourceName + "/has_glideslope");

                    navTunedState[i] = StateManager.GetHandle(navSourceName + "/tuned");
                    navFrequencyState[i] = StateManager.GetHandle(navSourceName + "/frequency");
                }

                // Environment keys, not per aircraft.
                windVelocityState = StateManager.GetHandle("environment/wind_velocity");
                windDirectionState = StateManager.GetHandle("environment/wind_direction_true");
            }

            // A font id of 0 is the not-yet-loaded sentinel. All fonts are fetched together on the
            // first Update that sees it.
            if (fontDejaVuSansCondensedBold6 == 0)
            {
                // The font ids are static, so every instrument uses the ids from the
                // RenderingContext passed in on that first Update.
                fontDejaVuSansCondensedBold6 = rc.GetFont("DejaVuSansCondensed-Bold", 6);
                fontDejaVuSansCondensedBold7 = rc.GetFont("DejaVuSansCondensed-Bold", 7);
                fontDejaVuSansCondensedBold8 = rc.GetFont("DejaVuSansCondensed-Bold", 8);
                fontDejaVuSansCondensedBold10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
                fontDejaVuSansCondensedBold11 = rc.GetFont("DejaVuSansCondensed-Bold", 11);
                fontDejaVuSansCondensedBold12 = rc.GetFont("DejaVuSansCondensed-Bold", 12);
                fontDejaVuSansCondensedBold13 = rc.GetFont("DejaVuSansCondensed-Bold", 13);
                fontDejaVuSansCondensedBold14 = rc.GetFont("DejaVuSansCondensed-Bold", 14);
                fontDejaVuSansCondensedBold16 = rc.GetFont("DejaVuSansCondensed-Bold", 16);
                fontDejaVuSansCondensedBold18 = rc.GetFont("DejaVuSansCondensed-Bold", 18);
                fontDejaVuSansCondensedBold22 = rc.GetFont("DejaVuSansCondensed-Bold", 22);
                fontRenleLix28 = rc.GetFont("RenleLix", 28);
            }

            // A ref local, so the assignments below write straight into the array slot instead of
            // into a copy of the struct.
            ref State state = ref states[(int)handle];

            // Pull the on/booted flags from the shared state first, so that values written
            // elsewhere are taken into account. CheckPowerStatus then overrides them from the bus
            // voltage, and the result is published back.
            StateManager.GetValue<bool>(state.IsOnState, out state.IsOn);
            StateManager.GetValue<bool>(state.IsBootedState, out state.IsBooted);

            // Check whether power on is turned on or not.  While not powered on, the on state will always be false
            CheckPowerStatus(ref state);

            // Publishing after the power check lets other readers of the "/on" and "/isbooted"
            // keys see the corrected flags in the same frame.
            StateManager.SetValue<bool>(state.IsOnState, state.IsOn);
            StateManager.SetValue<bool>(state.IsBootedState, state.IsBooted);

            // If the device is not powered on, we don't need to update anything else
            if (!state.IsOn)
            {
                // An unpowered unit also accumulates no boot time.
                return;
            }

            // Boot time only advances while powered. CheckPowerStatus zeroes it on each off-to-on
            // transition, so the boot screen plays again after a power loss.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Renders the instrument for the specified handle, showing the boot screen until the boot time has elapsed.
        /// </summary>
        /// <param name="handle">The handle of the instrument.</param>
        /// <param name="gameTime">The game time since the last update.</param>
        /// <param name="rc">The rendering context to render with.</param>
        /// <param name="width">The width of the slot on the panel that the instrument is rendering on.</param>
        /// <param name="height">The height of the slot on the panel that the instrument is rendering on.</param>
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Same ref access as Update. Render relies on IsOn and BootTime as Update left them
            // this frame, so it should follow Update.
            ref State state = ref states[(int)handle];

            // If the device is not powered on, we don't need to update anything else
            if (!state.IsOn)
            {
                return;
            }

            int navSourceValue;
            StateManager.GetValue(selectedNavSource, out navSourceValue);
            // The integer is cast without a range check; NavIndex and the compass then use it to
            // index the six-slot nav arrays.
            state.NavSource = (NavSource)navSourceValue;

            // -1 marks GPS as the source. Code that indexes the nav arrays with NavIndex runs only
            // on the non-GPS branches.
            state.NavIndex = -1;
            if (state.NavSource != NavSource.GPS)
            {
                state.NavIndex = (int)state.NavSource;
            }

            // Copied once so that the boot test and the fade use the same value.
            double bootTime = state.BootTime;
            // Boot screen for the first 7 s of power.
            if (bootTime < 7)
            {
                // Loaded on the first boot frame of any instrument and then kept in the static
                // field for all of them.
                if (logo == null)
                {
                    logo = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Logo_Full");
                }

                // The boot background always covers the full 1280x768 surface; the width and
                // height arguments play no part in the layout.
                rc.FillRectangle(0, 0, 1280, 768, new Color(16, 16, 16));

                // The logo fades in from 2 s to 5 s: opacity (t - 2) / 3 is 0 at 2 s, 0.5 at 3.5 s
                // and capped at 1 from 5 s. Before 2 s the value is negative.
                rc.PushOpacity((float)Math.Min((bootTime - 2.0) / 3.0, 1));
                // The logo is drawn at a quarter of its texture size, centred on the 1280x768
                // screen.
                int logoWidth = logo.Width / 4;
                // Integer division: a 1024x512 texture is drawn at 256x128, placed at (512, 320).
                int logoHeight = logo.Height / 4;
                rc.DrawImage(logo, new Rectangle((1280 - logoWidth) / 2, (768 - logoHeight) / 2, logoWidth, logoHeight));
                rc.DrawString("G3x Touch 1.00\nCopyright 2016-2017", 0, 0, 1280, 768, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.Bottom | TextFormatFlags.Center);
                // Pops the opacity pushed for the logo. The version text is drawn inside it too,
                // so it fades in with the logo.
                rc.Pop();

                // Returns before the main screen, so no flight values are read during the boot
                // sequence.
                return;
            }

            // After boot, every powered frame draws the full main screen.
            DrawMainScreen(ref state, rc, gameTime);
        }

        #endregion

        #region Power

        private static void CheckPowerStatus(ref State state)
        {
            bool powerOn = false;

            float voltage = 0;
            // Takes the highest voltage among the inputs, so a single live breaker is enough. With
            // no inputs the voltage stays 0 and the unit stays off.
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                float value;
                StateManager.GetValue(state.InputVoltageHandle[i], out value);
                // Example: inputs reading 12 V and 28 V give 28 V, which is above the threshold,
                // so the unit powers on.
                voltage = Math.Max(value, voltage);
            }
            // Stored so the state keeps the voltage behind this frame's decision.
            state.Voltage = voltage;
            // The device powers on only strictly above 23 V; exactly 23 V is off.
            if (state.Voltage > 23)
            {
                powerOn = true;
            }

            // Power is off, so we can't do anything useful
            if (!powerOn)
            {
                // Losing power clears IsBooted too, so the next power-up plays the whole boot
                // screen again.
                state.IsOn = false;
                state.IsBooted = false;
            }

            // Power is on and the device was previously off, so reset the boot time so the
            // restart process does a full boot
            else
            {
                // Resets the boot timer only on the transition from off to on, so a steady supply
                // does not restart the boot screen every frame.
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                }
                state.IsOn = true;
                // Amp draw is a fixed 2 while powered.
                state.AmpDraw = 2f;
            }

            // A unit already marked booted skips the boot screen: BootTime becomes huge, so Render
            // goes straight to the main screen.
            if (state.IsBooted)
            {
                // float.MaxValue stays far above 7 no matter what Update adds to it.
                state.BootTime = float.MaxValue;
            }
        }

        #endregion

        #region Main Screen

        /// <summary>
        /// Loaded once on the first frame of the boot screen and kept for all instruments.
        /// </summary>
        private static Texture2D logo = null;

        /// <summary>
        /// One builder is shared by every draw routine to avoid allocating strings each frame. Each
        /// use clears it first, and a caller's text is lost if a routine it calls also uses the
        /// builder.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Font ids for each point size. Routines choose sizes by role, for example 18 for tape
        /// numbers, 13 for bar titles and 8 for unit labels.
        /// </summary>
        private static int fontDejaVuSansCondensedBold6;
        private static int fontDejaVuSansCondensedBold7;
        private static int fontDejaVuSansCondensedBold8;
        private static int fontDejaVuSansCondensedBold10;
        private static int fontDejaVuSansCondensedBold11;
        private static int fontDejaVuSansCondensedBold12;
        private static int fontDejaVuSansCondensedBold13;
        private static int fontDejaVuSansCondensedBold14;
        private static int fontDejaVuSansCondensedBold16;
        private static int fontDejaVuSansCondensedBold18;
        private static int fontDejaVuSansCondensedBold22;
        private static int fontRenleLix28;

        /// <summary>
        /// Lays out and draws the main screen. Every region has fixed pixel bounds on the 1280x768
        /// surface. The attitude, tape, HSI and glide-path routines position themselves from the
        /// main panel's centre, so they move together if fullMainPanelBounds changes. Each
        /// sub-routine reads its own values from StateManager; this method mostly passes bounds and
        /// state.
        /// </summary>
        private static void DrawMainScreen(ref State state, RenderingContext rc, GameTime gameTime)
        {
            rc.DrawString("Garmin G3x Touch", 0, 0, fontDejaVuSansCondensedBold8, Color.LightGray);

            // The main panel begins at x 162, right of the 161 px engine column, and at y 63,
            // below the 62 px bar that holds the COM, transponder and nav fields.
            Rectangle fullMainPanelBounds = new Rectangle(162, 63, 1116, 684);

            StateManager.GetValue<float>(magneticDeviationState, out state.MagneticDeviation);
            // The bearing sources are read again each frame, so a changed selection shows on the
            // next frame.
            if (bearingSource1 != StateHandle.Invalid)
            {
                StateManager.GetValue(bearingSource1, out int navSourceValue);
                state.BearingPointers[0] = (NavSource)navSourceValue;
            }

            if (bearingSource2 != StateHandle.Invalid)
            {
                StateManager.GetValue(bearingSource2, out int navSourceValue);
                state.BearingPointers[1] = (NavSource)navSourceValue;
            }

            // bounds is a copy of the panel passed by ref; the attitude and autopilot routines
            // read it but do not change it.
            Rectangle bounds = fullMainPanelBounds;
            // The draw order layers the picture: sky, ground and ladder first, then the fixed
            // aircraft symbol, then the autopilot strip on top.
            DrawAttitudeIndicator(ref state, rc, gameTime, ref bounds);
            DrawAttituReference(ref state, rc, gameTime, ref bounds);
            DrawAutopilot(ref state, rc, gameTime, ref bounds);

            // The attitude centre, 200 px below the panel top, anchors the airspeed and altitude
            // tapes placed below.
            Vector2 attitudeIndicatorCenter = new Vector2(bounds.Center.X, bounds.Y + 200);

            // Loaded on the first main-screen frame. DrawGradientRect, used right after, needs it
            // to be set.
            if (buttonBackground == null)
            {
                buttonBackground = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Gradient_Vertical_25");
            }

            Rectangle messageBarBounds = new Rectangle(0, 0, 1280, 62);
            // A black box with a light outline spanning the whole top bar.
            rc.DrawRectangle(messageBarBounds, Color.Black, Color.LightGray, 1, 0);

            // The COM box is 240 px wide; the transponder box starts at x 251, leaving an 11 px
            // gap.
            Rectangle radioBarBounds = new Rectangle(0, 0, 480 / 2, 59);
            DrawComPanel(ref state, rc, gameTime, ref radioBarBounds);

            Rectangle transponderBarBounds = new Rectangle(251, 0, 108 * 2, 59);
            DrawTransponderPanel(ref state, rc, gameTime, ref transponderBarBounds);

            // The nav fields start at the transponder's right edge, x 467, and the strip ends at x
            // 1200, so it is 733 px wide.
            Rectangle navBarBounds = new Rectangle(transponderBarBounds.Right, 0, 1200 - transponderBarBounds.Right, 59);
            DrawNavigationFields(ref state, rc, gameTime, ref navBarBounds);

            // Six soft-key boxes, 21 px tall at y 747, whose widths add up to 1279 px across the
            // bottom.
            rc.BeginPath();
            rc.AddRectangle(0, 747, 380, 21);
            rc.AddRectangle(380, 747, 110, 21);
            rc.AddRectangle(490, 747, 92, 21);
            rc.AddRectangle(582, 747, 139, 21);
            rc.AddRectangle(721, 747, 93, 21);
            rc.AddRectangle(814, 747, 465, 21);
            // This fill gives the boxes a dark base before the gradient is drawn over them.
            rc.Fill(new Color(32, 32, 32));
            rc.Stroke(Color.LightGray, 1);
            rc.ClosePath(false);

            // The gradient rect starts at y 747 and is 84 px tall, so only its top 21 px lie on
            // the 768 px surface.
            Rectangle softKeyPanelBounds = new Rectangle(0, 768 - 21, 1280, 21 * 4);
            DrawGradientRect(rc, softKeyPanelBounds);

            // The soft-key outlines are stroked again after the gradient fill, which would
            // otherwise cover them.
            rc.BeginPath();
            rc.AddRectangle(0, 747, 380, 21);
            rc.AddRectangle(380, 747, 110, 21);
            rc.AddRectangle(490, 747, 92, 21);
            rc.AddRectangle(582, 747, 139, 21);
            rc.AddRectangle(721, 747, 93, 21);
            rc.AddRectangle(814, 747, 465, 21);
            rc.Stroke(Color.LightGray, 1);
            rc.ClosePath(false);

            // The local is named font8 but holds the 10 pt font id; every soft-key label uses it.
            int font8 = fontDejaVuSansCondensedBold10;

            // NaN stands for an unresolved temperature and selects the underscore placeholder
            // below.
            float oat = float.NaN;
            if (oatState != StateHandle.Invalid)
            {
                StateManager.GetValue(oatState, out oat);
            }

            // Labels are inset 3 px from a box's left edge and values 3 px from its right; the
            // timer value is fixed text.
            rc.DrawString("TMR", 383, 747, 110, 21, font8, Color.White, TextFormatFlags.Middle | TextFormatFlags.Left);
            rc.DrawString("00:00", 380, 747, 107, 21, font8, Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);

            rc.DrawString("OAT", 493, 747, 92, 21, font8, Color.White, TextFormatFlags.Middle | TextFormatFlags.Left);
            if (float.IsNaN(oat))
            {
                rc.DrawString("___°C", 490, 747, 89, 21, font8, Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);
            }
            else
            {
                stringBuilder.Clear();
                // The cast truncates toward zero, so -3.7 shows as -3 and 15.9 as 15.
                stringBuilder.AppendDecimal((long)oat);
                stringBuilder.Append("°c");
                rc.DrawString(stringBuilder, 490, 747, 89, 21, font8, Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);
            }

            long localTimeLong = 0;
            if (localTimeState != StateHandle.Invalid)
            {
                StateManager.GetValue(localTimeState, out localTimeLong);
            }
            // The value is read as file-time ticks; when the handle is missing it stays 0, the
            // file-time epoch.
            DateTime localTime = DateTime.FromFileTimeUtc(localTimeLong);

            rc.DrawString("LCL", 585, 747, 139, 21, font8, Color.White, TextFormatFlags.Middle | TextFormatFlags.Left);
            stringBuilder.Clear();
            // ToShortTimeString follows the current culture, so the time format depends on the
            // locale.
            stringBuilder.Append(localTime.ToShortTimeString());
            rc.DrawString(stringBuilder, 582, 747, 136, 21, font8, Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);

            // Drawn in dark grey, unlike the other white soft-key labels.
            rc.DrawString("Messages", 724, 747, 87, 21, font8, new Color(92, 92, 92), TextFormatFlags.Middle | TextFormatFlags.Center);

            // The airspeed tape goes 297 px left of the attitude centre but never closer than 7 px
            // to the panel's left edge. Its 334 px height holds the TAS and GS boxes at its two
            // ends.
            Rectangle asBounds = new Rectangle(
                (int)Math.Max(bounds.X + 7, attitudeIndicatorCenter.X - 297),
                (int)attitudeIndicatorCenter.Y - 166,
                98,
                334);
            RenderAirspeed(ref state, rc, gameTime, ref asBounds);

            // The altimeter goes 191 px right of the centre, or at most 130 px left of the panel's
            // right edge if that is further left, leaving room for the 24 px vertical speed scale
            // to its right.
            Rectangle altimeterBounds = new Rectangle(
                (int)Math.Min(bounds.Right - 98 - 32, attitudeIndicatorCenter.X + 191),
                (int)attitudeIndicatorCenter.Y - 166,
                98,
                334);

            // Trimmed by 30 px at the top and bottom, where the target box and the pressure box
            // are drawn.
            Rectangle tempBounds = new Rectangle(
                altimeterBounds.X,
                altimeterBounds.Y + 30,
                altimeterBounds.Width,
                altimeterBounds.Height - 60);

            // Translucent backing behind the tape area, drawn before the altimeter draws its own
            // clipped content.
            rc.PushOpacity(0.3f);
            rc.FillRectangle(tempBounds.X, tempBounds.Y, tempBounds.Width, tempBounds.Height, Color.Black);
            rc.Pop();

            // Receives the trimmed rectangle, so its clip stops short of the two boxes.
            RenderAltimeter(rc, ref tempBounds);

            float targetAltitude = 0;
            if (autopilotAltitudeTargetState != StateHandle.Invalid)
            {
                // Read in metres; shown below after conversion to feet.
                StateManager.GetValue(autopilotAltitudeTargetState, out targetAltitude);
            }

            Rectangle altBugBounds = new Rectangle(
                altimeterBounds.X,
                altimeterBounds.Y,
                altimeterBounds.Width,
                30);

            rc.PushOpacity(0.6f);
            rc.DrawRectangle(altBugBounds.X, altBugBounds.Y, altBugBounds.Width, altBugBounds.Height, Color.Black, Color.White, 1, 10, 10, 0, 0);
            rc.Pop();

            stringBuilder.Clear();
            // The target is stored in metres and shown rounded to whole feet.
            stringBuilder.AppendDecimal((long)System.Math.Round(FlightSimUtils.ConvertMetersToFeet(targetAltitude)));
            // Leaves 31 px on the right for the FT label.
            rc.DrawString(stringBuilder, altBugBounds.X, altBugBounds.Y, altBugBounds.Width - 31, altBugBounds.Height, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminBlue, TextFormatFlags.Middle | TextFormatFlags.Right);
            rc.DrawString("FT", altBugBounds.Right - 31, altBugBounds.Y, 30, altBugBounds.Height - 8, fontDejaVuSansCondensedBold6, InstrumentUtils.GarminBlue, TextFormatFlags.Bottom | TextFormatFlags.Left);

            // Draw the altitude bug
            int panelRight = altBugBounds.X + 5;
            int panelCenterY = altBugBounds.Center.Y;
            float angle = MathHelper.ToRadians(90);
            float scale = 0.75f;
            // The bug is placed 5 px inside the box's left edge and turned 90°.
            InstrumentUtils.RenderBug(rc, panelRight, panelCenterY, angle, scale, false);

            float verticalSpeed = 0;
            if (verticalSpeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(verticalSpeedState, out verticalSpeed);
                // Converted from metres per second to feet per minute only when the handle
                // resolved; otherwise the pointer rests at 0.
                verticalSpeed = FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(verticalSpeed);
            }

            // 24 px wide beside the altimeter, 42 px down from its top and 254 px tall.
            Rectangle vsBounds = new Rectangle(altimeterBounds.Right, altimeterBounds.Top + 42, 24, 254);
            rc.PushOpacity(0.3f);
            rc.DrawRectangle(vsBounds.X, vsBounds.Y, vsBounds.Width, vsBounds.Height, Color.Black, Color.Transparent, 1, 0, 10, 10, 0);
            rc.Pop();

            float vsEndValue = 4200;
            // The vertical speed scale spans -2100..+2100 fpm. The 100 fpm margin lets the pointer
            // clamp just past the outer ±2000 ticks.
            float vsDisplayStart = -vsEndValue / 2.0f;
            float vsDisplayEnd = vsEndValue / 2.0f;

            Vector2 vsMarkerStart = Vector2.Zero;
            Vector2 vsMarkerEnd = Vector2.Zero;

            rc.BeginPath();
            // The base line is drawn from -2000 to +2000 only; the last 100 fpm at each end have
            // no line.
            rc.MoveTo(vsBounds.X, InstrumentUtils.ToControl(vsDisplayStart, vsDisplayEnd, ref vsBounds, -2000));
            rc.LineTo(vsBounds.X, InstrumentUtils.ToControl(vsDisplayStart, vsDisplayEnd, ref vsBounds, 2000));
            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);

            rc.BeginPath();
            // Ticks run every 100 fpm from -2000 to 2000. Multiples of 500 get a long tick and a
            // label, except ±1500, which stay short and unlabelled.
            for (double i = vsDisplayStart + 100; i <= vsDisplayEnd - 100; i += 100)
            {
                float sizeFactor = 3;
                bool drawLabel = false;
                // Examples: 1000 gets a long tick and a label, while 1500 and 300 get short ticks.
                if (i % 500 == 0 && Math.Abs(i) != 1500)
                {
                    sizeFactor = 7;
                    drawLabel = true;
                }

                // Zero is skipped; the vertical line drawn above already marks it.
                if (i >= vsDisplayStart && i <= vsDisplayEnd && i != 0)
                {
                    // Ticks extend right from the scale's left edge by 3 or 7 px.
                    float markerYPosition = InstrumentUtils.ToControl(vsDisplayStart, vsDisplayEnd, ref vsBounds, i);
                    vsMarkerStart.X = vsBounds.Left + sizeFactor;
                    vsMarkerStart.Y = markerYPosition;
                    vsMarkerEnd.X = vsBounds.Left;
                    vsMarkerEnd.Y = markerYPosition;

                    rc.MoveTo(vsMarkerStart.X, vsMarkerStart.Y);
                    rc.LineTo(vsMarkerEnd.X, vsMarkerEnd.Y);

                    if (drawLabel)
                    {
                        // The label box starts right of the tick and leaves 5 px at the right
                        // edge.
                        var markerBounds = new Rectangle((int)(vsBounds.X + sizeFactor), (int)vsMarkerStart.Y - 2, (int)(vsBounds.Width - sizeFactor - 5), 7);
                        // Labels are in thousands with the leading zero removed: 500 becomes "0.5"
                        // and then ".5", and 2000 becomes "2".
                        double label = Math.Abs(i / 1000);
                        // ToString uses the current culture, so the "0." replacement applies only
                        // where the decimal separator is a dot. Math.Abs makes -1000 and 1000 both
                        // read "1".
                        string s = label.ToString();
                        s = s.Replace("0.", ".");
                        rc.DrawString(s, ref markerBounds, fontDejaVuSansCondensedBold10, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Right);
                    }
                }
            }
            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);

            // The pointer is clamped to the scale, so a 3000 fpm climb sits at the +2100 end.
            float vsPointer = InstrumentUtils.ToControl(vsDisplayStart, vsDisplayEnd, ref vsBounds, Math.Max(vsDisplayStart, Math.Min(vsDisplayEnd, verticalSpeed)));
            // The triangle's tip lies 2 px right of the scale line and points left at it; the body
            // is 17 px long and 18 px tall.
            rc.AddTriangle(vsBounds.Left + 2, vsPointer, vsBounds.Left + 19, vsPointer - 9, vsBounds.Left + 19, vsPointer + 9);
            rc.Fill(Color.White);
            rc.Stroke(Color.Black, 1);

            // Draw the bottom of the altimeter readout
            Rectangle subBounds = new Rectangle(
                altimeterBounds.X,
                altimeterBounds.Bottom - 30,
                altimeterBounds.Width,
                30);

            rc.PushOpacity(0.6f);
            rc.DrawRectangle(subBounds.X, subBounds.Y, subBounds.Width, subBounds.Height, Color.Black, Color.White, 1, 0, 0, 10, 10);
            rc.Pop();

            // The pressure setting is fixed text, not read from any state.
            rc.DrawString("29.92", subBounds.X, subBounds.Y, subBounds.Width - 31, subBounds.Height, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminBlue, TextFormatFlags.Middle | TextFormatFlags.Right);
            rc.DrawString("IN", subBounds.Right - 31, subBounds.Y, 30, subBounds.Height - 8, fontDejaVuSansCondensedBold6, InstrumentUtils.GarminBlue, TextFormatFlags.Bottom | TextFormatFlags.Left);

            // Draw the HSI
            DrawHSI(ref state, rc, gameTime, ref bounds);

            // A slip box 32 px wide, centred, 293 px below the panel top. The ball between its
            // bars never moves, since no state is read for it.
            Rectangle slipRate = new Rectangle(bounds.Center.X - 15, bounds.Y + 293, 32, 30);
            rc.PushOpacity(0.3f);
            rc.DrawRectangle(new Rectangle(bounds.Center.X - 80, bounds.Y + 293, 160, 30), Color.Black, Color.Transparent, 0, 5);
            rc.Pop();

            rc.DrawCircle(slipRate.Center.X, slipRate.Center.Y, 9, Color.Black, 1.5f);
            rc.BeginPath();
            rc.AddCircle(slipRate.Center.X, slipRate.Center.Y, 9);
            rc.Fill(Color.White);

            // Two 5 px bars at the box's left and right edges bracket the ball.
            rc.DrawRectangle(new Rectangle(slipRate.X, slipRate.Y, 5, slipRate.Height), Color.White, Color.Black, 1, 0);
            rc.DrawRectangle(new Rectangle(slipRate.Right - 5, slipRate.Y, 5, slipRate.Height), Color.White, Color.Black, 1, 0);

            // The engine column fills the 161 px left of the main panel, which starts at x = 162.
            Rectangle enginePanelBounds = new Rectangle(0, 63, 161, 684);
            // The engine column's outline is drawn before its gauges so they sit on top of it.
            rc.DrawRectangle(enginePanelBounds, Color.Black, Color.LightGray, 1, 0);
            DrawEnginePanel(ref state, rc, gameTime, ref enginePanelBounds);

            // Draw the glide path
            RenderGlidePath(ref state, rc, ref bounds);
        }

        /// <summary>
        /// Draws the autopilot strip at the top of the attitude area: AP when engaged, HDG in green
        /// or GPS in white, and ALT with its target when altitude hold is on.
        /// </summary>
        private static void DrawAutopilot(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle attitudeIndicatorBounds)
        {
            // The autopilot strip is divided into AP (45 px), lateral mode (107 px), ALT (72 px)
            // and target altitude (68 px).
            Rectangle autopilotBounds = new Rectangle(
                attitudeIndicatorBounds.Center.X - 190,
                attitudeIndicatorBounds.Y,
                370,
                32);
            rc.PushOpacity(0.3f);
            rc.DrawRectangle(autopilotBounds.X, autopilotBounds.Y, autopilotBounds.Width, autopilotBounds.Height, Color.Black, Color.LightGray, 1, 0, 0, 10, 10);
            rc.Pop();

            rc.DrawLine(new Vector2(autopilotBounds.X + 45, autopilotBounds.Top + 4), new Vector2(autopilotBounds.X + 45, autopilotBounds.Bottom - 4), Color.White, 1f);
            rc.DrawLine(new Vector2(autopilotBounds.X + 152, autopilotBounds.Top + 4), new Vector2(autopilotBounds.X + 152, autopilotBounds.Bottom - 4), Color.White, 1f);

            bool headingEnabled = false;
            if (autopilotHeadingOnState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotHeadingOnState, out headingEnabled);
            }

            bool altitudeEnabled = false;
            if (autopilotAltitudeOnState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotAltitudeOnState, out altitudeEnabled);
            }

            bool enabled = false;
            if (autopilotOnState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotOnState, out enabled);
            }


            // Target altitude in metres; converted to feet only when drawn.
            float targetAltitude = 0;
            if (autopilotAltitudeTargetState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotAltitudeTargetState, out targetAltitude);
            }

            // Only engaged modes are drawn in green. With heading mode off, the lateral slot shows
            // GPS in white.
            if (enabled == true)
            {
                rc.DrawString("AP", autopilotBounds.X, autopilotBounds.Y, 45, autopilotBounds.Height, fontDejaVuSansCondensedBold14, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.Center);
            }

            if (headingEnabled == true)
            {
                rc.DrawString("HDG", autopilotBounds.X + 45, autopilotBounds.Y, 103, autopilotBounds.Height, fontDejaVuSansCondensedBold14, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.Center);
            }
            else
            {
                // GPS is shown whenever heading mode is off, without checking any GPS value.
                rc.DrawString("GPS", autopilotBounds.X + 45, autopilotBounds.Y, 103, autopilotBounds.Height, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
            }

            if (altitudeEnabled == true)
            {
                rc.DrawString("ALT", autopilotBounds.X + 152, autopilotBounds.Y, 72, autopilotBounds.Height, fontDejaVuSansCondensedBold14, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.Center);

                // The target field starts right after the 72 px ALT field.
                var autopilotAltTargetBounds = new Rectangle(autopilotBounds.X + 152 + 72, autopilotBounds.Y, 68, autopilotBounds.Height);
                // Math.Round rounds halves to even by default, so 1000.5 ft shows as 1000.
                rc.DrawString(Math.Round(FlightSimUtils.ConvertMetersToFeet(targetAltitude)).ToString(), autopilotAltTargetBounds.X,
                    autopilotAltTargetBounds.Y, autopilotAltTargetBounds.Width - 16, autopilotAltTargetBounds.Height, fontDejaVuSansCondensedBold12, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.Right);
                rc.DrawString("FT", autopilotAltTargetBounds.Right - 15, autopilotAltTargetBounds.Y, 15, autopilotBounds.Height, fontDejaVuSansCondensedBold8, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.Center);
            }

            // These two ticks use absolute surface coordinates, not the strip's bounds.
            rc.BeginPath();
            rc.MoveTo(102, 2);
            rc.LineTo(102, 11);
            rc.MoveTo(159, 2);
            rc.LineTo(159, 11);
            rc.Stroke(Color.LightGray, 1);

        }

        /// <summary>
        /// Draws the altitude tape inside bounds and the rolling readout at its centre. The tape
        /// uses the raw altitude value, and the target bug converts its value to feet so it sits on
        /// the same scale. Nothing is translated: ticks are placed relative to a 400-unit window
        /// around the current altitude. The readout is built from four reels; the last two digits
        /// roll continuously in 20-unit rows, and each higher digit rolls only in the final 20
        /// units before it changes.
        /// </summary>
        private static void RenderAltimeter(RenderingContext rc, ref Rectangle bounds)
        {
            float altitude = 0;
            if (altitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(altitudeState, out altitude);
            }

            // Outer clip for the whole tape; each reel below pushes its own clip inside it.
            rc.PushClip(bounds);

            rc.PushOpacity(0.3f);
            rc.FillRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, Color.Black);
            rc.Pop();

            // 400 units of altitude fill the tape's height.
            int verticalRange = 400;
            float room = (float)altitude;
            // A 400 ft window is centred on the current altitude, so 1234 shows 1034..1434.
            float displayStart = room - verticalRange * 0.5f;
            float displayEnd = room + verticalRange * 0.5f;

            int verticalUnitSize = 20;
            // Snaps the first tick down to a multiple of 20; 1034 starts at 1020.
            var startUnit = Math.Floor((double)displayStart / verticalUnitSize) * verticalUnitSize;

            Vector2 markerStart = Vector2.Zero;
            Vector2 markerEnd = Vector2.Zero;
            rc.BeginPath();
            // Runs one unit past the top so a tick sliding in at the edge is drawn before it
            // scrolls into view. Every 100 ft gets a longer tick and a label.
            for (double i = startUnit; i <= displayEnd + verticalUnitSize; i += verticalUnitSize)
            {
                // 8 px ticks every 20 units and 12 px ticks every 100.
                float markerLength = 8;
                bool drawLabel = false;
                // % on a double also matches negatives: -200 % 100 is 0, so hundreds below zero
                // get labels as well.
                if (i % 100 == 0)
                {
                    markerLength = 12;
                    drawLabel = true;
                }

                if (i >= displayStart - verticalUnitSize && i <= displayEnd + verticalUnitSize * 2)
                {
                    float markerYPosition = InstrumentUtils.ToControl(displayStart, displayEnd, ref bounds, i);
                    markerStart.X = bounds.Left + markerLength;
                    markerStart.Y = markerYPosition;
                    markerEnd.X = bounds.Left;
                    markerEnd.Y = markerYPosition;

                    rc.MoveTo(markerStart.X, markerStart.Y);
                    rc.LineTo(markerEnd.X, markerEnd.Y);

                    if (drawLabel)
                    {
                        var markerBounds = new Rectangle((int)(bounds.X + markerLength + 8), (int)markerStart.Y - 10, bounds.Width, 20);
                        stringBuilder.Clear();
                        // Labels show the tick value itself, 8 px right of the tick.
                        stringBuilder.AppendDecimal((long)i);
                        rc.DrawString(stringBuilder, ref markerBounds, fontDejaVuSansCondensedBold16, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Left);
                    }
                }
            }

            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);

            float targetAltitude = 0;
            if (autopilotAltitudeTargetState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotAltitudeTargetState, out targetAltitude);
            }
            // The target is converted to feet before placing the bug.
            targetAltitude = FlightSimUtils.ConvertMetersToFeet(targetAltitude);

            // The bug is placed on the same scale as the ticks, so it follows the tape and leaves
            // the clip when the target is outside the 400 ft window.
            float bugMarkerYPosition = InstrumentUtils.ToControl(displayStart, displayEnd, ref bounds, targetAltitude);
            int panelRight = bounds.X;
            float panelCenterY = bugMarkerYPosition;
            float angle = MathHelper.ToRadians(90);
            float scale = 1.25f;
            InstrumentUtils.RenderBug(rc, panelRight, panelCenterY, angle, scale, true);


            // Altimeter background
            rc.FillRectangle(bounds.X + 10, bounds.Center.Y - 18, 55, 37, Color.Black, 3);
            // A 55x37 box holds the upper digits and a taller 30x60 box the last two, so
            // neighbouring rows show; a triangle below points left at the tape's ticks.
            rc.FillRectangle(bounds.X + 63, bounds.Center.Y - 30, 30, 60, Color.Black, 3);
            rc.BeginPath();
            rc.AddTriangle(bounds.X + 12, bounds.Center.Y - 8, bounds.X + 12, bounds.Center.Y + 8, bounds.X + 4, bounds.Center.Y);
            rc.Fill(Color.Black);

            var altBounds = new Rectangle(bounds.X + 10, bounds.Center.Y - 18, 55, 37);
            var alt2Bounds = new Rectangle(bounds.X + 63, bounds.Center.Y - 30, 30, 60);

            int altFont = fontDejaVuSansCondensedBold18;
            // The size of "0" in the 18 pt font is the row height for every reel and the step
            // between digit columns.
            Vector2 altFontNumberSize = rc.MeasureString(altFont, "0");
            bool altLast = false;
            rc.PushClip(alt2Bounds);
            {
                // Last two digits roll in 20 ft steps. For 1234 ft: currentValue is 61, floating
                // is 0.7, and the reel is centred on 1220 and shifted 0.7 of a row toward 1240.
                float currentValue = (float)Math.Floor(altitude / 20.0f);
                // floating is the fraction of the way to the next 20-unit row.
                var floating = (altitude / 20.0f) - currentValue;

                // The two-digit reel fills the tall box, with no column offset.
                var altBounds2 = new Rectangle(alt2Bounds.X - (int)(0 * altFontNumberSize.X), (int)(altBounds.Center.Y - altFontNumberSize.Y * 0.5f), alt2Bounds.Width, (int)altFontNumberSize.Y);
                RenderReelAltitudeNumber(rc, currentValue * 20, floating, altFontNumberSize, altBounds2, altLast);
            }
            rc.Pop();

            rc.PushClip(altBounds);
            {
                // The hundreds digit sits still for the first 80 ft of each 100 and rolls only
                // over the last 20 ft. At 1290 ft floating is 0.9, which becomes 1 - 0.1/0.2 =
                // 0.5, so the digit is half way to the next one.
                float currentValue = (float)Math.Floor(altitude / 100.0f);
                var floating = (altitude / 100.0f) - currentValue;
                if (floating >= 0.8f)
                {
                    floating = 1 - (1f - floating) / 0.2f;
                }
                else
                {
                    floating = 0;
                }

                // Below 100 ft the hundreds reel starts at the next digit, which hides its leading
                // zero. altLast is never reset, so once it is set, every higher reel is drawn the
                // same way.
                if (altitude < 100f)
                {
                    altLast = true;
                }

                // The hundreds digit sits one digit width left of the tall box; thousands and
                // ten-thousands follow at two and three widths.
                var altBounds2 = new Rectangle(alt2Bounds.X - (int)(1 * altFontNumberSize.X), (int)(altBounds.Center.Y - altFontNumberSize.Y * 0.5f), 16, (int)altFontNumberSize.Y);
                RenderReelNumber(rc, currentValue, floating, altFontNumberSize, altBounds2, altLast, fontDejaVuSansCondensedBold18);
            }
            rc.Pop();

            rc.PushClip(altBounds);
            {
                // The thousands digit rolls only in the last 2% of each 1000, which is the same
                // final 20 ft the hundreds digit uses. The digits therefore turn over together,
                // like a mechanical counter.
                float currentValue = (float)Math.Floor(altitude / 1000.0f);
                var floating = (altitude / 1000.0f) - currentValue;
                if (floating >= 0.98f)
                {
                    floating = 1 - (1f - floating) / 0.02f;
                }
                else
                {
                    floating = 0;
                }

                // Below 1000 the thousands digit is blank, and below 10,000 the ten-thousands
                // digit, so 850 shows only 8 and 50.
                if (altitude < 1000f)
                {
                    altLast = true;
                }

                var altBounds2 = new Rectangle(alt2Bounds.X - (int)(2 * altFontNumberSize.X), (int)(altBounds.Center.Y - altFontNumberSize.Y * 0.5f), 16, (int)altFontNumberSize.Y);
                RenderReelNumber(rc, currentValue, floating, altFontNumberSize, altBounds2, altLast, fontDejaVuSansCondensedBold18);
            }
            rc.Pop();

            rc.PushClip(altBounds);
            {
                // The ten-thousands digit uses a 0.2% window, which is again the last 20 ft, so
                // all upper digits stay in step.
                float currentValue = (float)Math.Floor(altitude / 10000.0f);
                var floating = (altitude / 10000.0f) - currentValue;
                if (floating >= 0.998f)
                {
                    floating = 1 - (1f - floating) / 0.002f;
                }
                else
                {
                    floating = 0;
                }

                if (altitude < 10000f)
                {
                    altLast = true;
                }

                var altBounds2 = new Rectangle(alt2Bounds.X - (int)(3 * altFontNumberSize.X), (int)(altBounds.Center.Y - altFontNumberSize.Y * 0.5f), 16, (int)altFontNumberSize.Y);
                RenderReelNumber(rc, currentValue, floating, altFontNumberSize, altBounds2, altLast, fontDejaVuSansCondensedBold18);
            }
            // Closes the clip pushed at 1100 around the whole tape; the three reel clips above are
            // each pushed and popped in pairs, so this is the outermost one.
            rc.Pop();

            rc.Pop();
        }

        /// <summary>
        /// Fills the top nav bar with seven fields from the GPS and aircraft values. Each value is
        /// formatted into the shared builder, turned into a string and passed to DrawNavItem, which
        /// clears the builder for its own labels. Every field falls back to underscores when the
        /// waypoint name is empty, so without a route the bar shows no numbers at all.
        /// </summary>
        private static void DrawNavigationFields(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            float desiredTrack = 0;
            float crossTrack = 0;
            double waypointLongitude = 0;
            double waypointLatitude = 0;
            double altitude = 0;
            string name = string.Empty;
            float bearing = 0;
            float track = 0;
            double distance = 0;
            // NaN unless the ETE key is read; a NaN ETE shows the placeholder.
            float eta = float.NaN;
            double longitude = 0;
            double latitude = 0;
            if (latitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(latitudeState, out latitude);
            }

            if (longitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(longitudeState, out longitude);
            }

            if (gpsDesiredTrackState != StateHandle.Invalid)
            {
                // The aircraft course is converted from true to magnetic degrees and stored in
                // radians.
                StateManager.GetValue(courseState, out track);
                track = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(track)));
            }

            float groundspeed = 0f;
            if (groundspeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(groundspeedState, out groundspeed);
            }

            if (gpsDesiredTrackState != StateHandle.Invalid)
            {
                // Only gpsDesiredTrackState is checked before the whole group is read, since
                // Update resolves them together.
                StateManager.GetValue(gpsDistanceToNextState, out distance);
                StateManager.GetValue(gpsDesiredTrackState, out desiredTrack);
                StateManager.GetValue(gpsCrossTrackDistanceState, out crossTrack);
                StateManager.GetValue(gpsNameState, out name);
                StateManager.GetValue(gpsAltitudeState, out altitude);
                StateManager.GetValue(gpsLongitudeState, out waypointLongitude);
                StateManager.GetValue(gpsLatitudeState, out waypointLatitude);
                // ETE is read in seconds.
                StateManager.GetValue(gpsETEToNextState, out eta);
                // Bearing from the aircraft position to the waypoint, converted from true to
                // magnetic. The aircraft and waypoint coordinates are both passed as read.
                bearing = MathHelper.ToRadians(
                    (float)FlightSimUtils.ConvertTrueToMagneticHeading(
                        (float)Geodesy.Bearing(latitude, longitude, waypointLatitude, waypointLongitude)));
            }

            // An empty waypoint name means no active route. Every field then shows underscores
            // instead of numbers.
            bool hasData = false;
            if (!string.IsNullOrEmpty(name))
            {
                hasData = true;
            }

            // Field widths are 119, 100, 100, 110, 100, 100 and 119 px, laid left to right from
            // the right edge of the transponder box.
            Rectangle itemBounds = new Rectangle(bounds.X, bounds.Y, 119, bounds.Height);

            if (!hasData)
            {
                name = "____";
            }
            DrawNavItem(ref state, rc, gameTime, itemBounds, NavigationFieldType.Name, name);
            // Each field starts at the previous field's right edge.
            itemBounds = new Rectangle(itemBounds.Right, bounds.Y, 100, bounds.Height);

            stringBuilder.Clear();
            if (hasData)
            {
                // The cast truncates and the three-digit pad fills zeros, so 5.9° shows as 005.
                stringBuilder.AppendDecimal((long)MathHelperD.ToDegrees(bearing), 3);
            }
            else
            {
                stringBuilder.Append("_");
            }

            // ToString is taken before the call because DrawNavItem clears the shared builder.
            DrawNavItem(ref state, rc, gameTime, itemBounds, NavigationFieldType.Bearing, stringBuilder.ToString());
            itemBounds = new Rectangle(itemBounds.Right, bounds.Y, 100, bounds.Height);

            stringBuilder.Clear();
            if (hasData)
            {
                // Distance is read in metres and shown in nautical miles with one decimal.
                stringBuilder.AppendFixedPoint((double)FlightSimUtils.ConvertMetersToNauticalMiles((float)distance), 1);
            }
            else
            {
                stringBuilder.Append("__._");
            }

            DrawNavItem(ref state, rc, gameTime, itemBounds, NavigationFieldType.Distance, stringBuilder.ToString());
            itemBounds = new Rectangle(itemBounds.Right, bounds.Y, 110, bounds.Height);

            stringBuilder.Clear();
            if (hasData && !float.IsNaN(eta))
            {
                // Under an hour the field shows mm:ss, otherwise hh:mm. 754 s gives 12:34 and 4500
                // s gives 01:15.
                TimeSpan ts = TimeSpan.FromSeconds(eta);
                // Hours is only the hours component, so a day or more wraps: 90000 s shows as
                // 01:00.
                if (ts.Hours >= 1)
                {
                    stringBuilder.AppendDecimal((long)ts.Hours, 2);
                    stringBuilder.Append(":");
                    stringBuilder.AppendDecimal((long)ts.Minutes, 2);
                }
                else
                {
                    stringBuilder.AppendDecimal((long)ts.Minutes, 2);
                    stringBuilder.Append(":");
                    stringBuilder.AppendDecimal((long)ts.Seconds, 2);
                }
            }
            else
            {
                stringBuilder.Append("__:__");
            }

            DrawNavItem(ref state, rc, gameTime, itemBounds, NavigationFieldType.ETE, stringBuilder.ToString());
            itemBounds = new Rectangle(itemBounds.Right, bounds.Y, 100, bounds.Height);

            stringBuilder.Clear();
            if (hasData)
            {
                // Ground speed is converted from metres per second to knots and truncated.
                stringBuilder.AppendDecimal((long)FlightSimUtils.ConvertMetersPerSecToKnots(groundspeed));
            }
            else
            {
                stringBuilder.Append("___");
            }

            DrawNavItem(ref state, rc, gameTime, itemBounds, NavigationFieldType.GS, stringBuilder.ToString());
            itemBounds = new Rectangle(itemBounds.Right, bounds.Y, 100, bounds.Height);

            stringBuilder.Clear();
            if (hasData)
            {
                // Desired track in radians, shown as three padded degrees.
                stringBuilder.AppendDecimal((long)MathHelper.ToDegrees(desiredTrack), 3);
            }
            else
            {
                stringBuilder.Append("___");
            }

            DrawNavItem(ref state, rc, gameTime, itemBounds, NavigationFieldType.TRK, stringBuilder.ToString());
            itemBounds = new Rectangle(itemBounds.Right, bounds.Y, 119, bounds.Height);

            stringBuilder.Clear();
            if (hasData)
            {
                // A positive cross-track distance shows "<", and zero or negative shows ">".
                if (crossTrack > 0)
                {
                    stringBuilder.Append("< ");
                }
                else
                {
                    stringBuilder.Append("> ");
                }
                // Cross-track keeps two decimals, one more than the distance field.
                stringBuilder.AppendFixedPoint((double)FlightSimUtils.ConvertMetersToNauticalMiles(Math.Abs(crossTrack)), 2);
            }
            else
            {
                stringBuilder.Append("__._");
            }
            DrawNavItem(ref state, rc, gameTime, itemBounds, NavigationFieldType.XTRK, stringBuilder.ToString());
        }

        /// <summary>
        /// Selects the title and unit in DrawNavItem; each value appears once, left to right, in
        /// the nav bar.
        /// </summary>
        private enum NavigationFieldType
        {
            Name = 0,
            Bearing = 1,
            Distance = 2,
            ETE = 3,
            GS = 4,
            TRK = 5,
            XTRK = 6
        }

        /// <summary>
        /// Draws one nav field: its title in white at the top, and underneath its value with a
        /// stacked two-line unit in magenta.
        /// </summary>
        private static void DrawNavItem(ref State state, RenderingContext rc, GameTime gameTime, Rectangle bounds, NavigationFieldType type, string value)
        {
            stringBuilder.Clear();
            // Titles are centred in the top 32 px of the field.
            switch (type)
            {
                case NavigationFieldType.Name:
                    stringBuilder.Append("WPT");
                    break;
                case NavigationFieldType.Bearing:
                    stringBuilder.Append("BRG");
                    break;
                case NavigationFieldType.Distance:
                    stringBuilder.Append("DST");
                    break;
                case NavigationFieldType.ETE:
                    stringBuilder.Append("ETE");
                    break;
                case NavigationFieldType.GS:
                    stringBuilder.Append("GS");
                    break;
                case NavigationFieldType.TRK:
                    stringBuilder.Append("TRK");
                    break;
                case NavigationFieldType.XTRK:
                    stringBuilder.Append("XTRK");
                    break;
            }
            rc.DrawString(stringBuilder, bounds.X, bounds.Y + 1, bounds.Width, 32, fontDejaVuSansCondensedBold13, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);

            stringBuilder.Clear();
            // Name and ETE have no unit, so the builder stays empty and the value is centred on
            // its own.
            switch (type)
            {
                case NavigationFieldType.Bearing:
                case NavigationFieldType.TRK:
                    // Each unit is two characters on two lines, for example a degree sign over M.
                    stringBuilder.Append("°\nM");
                    break;
                case NavigationFieldType.Distance:
                    stringBuilder.Append("n\nm");
                    break;
                case NavigationFieldType.GS:
                    stringBuilder.Append("k\nt");
                    break;
                case NavigationFieldType.XTRK:
                    stringBuilder.Append("n\nm");
                    break;
            }
            // The unit is measured in the 8 pt font that draws it.
            var unitMeasurement = rc.MeasureString(fontDejaVuSansCondensedBold8, stringBuilder.ToString());

            int font = fontDejaVuSansCondensedBold18;
            // Values longer than four characters switch to the 10 pt font so they fit the fixed
            // field width.
            if (value.Length > 4)
            {
                // Example: "12:34" has five characters and so uses the 10 pt font, while "123"
                // keeps 18 pt.
                font = fontDejaVuSansCondensedBold10;
            }
            Vector2 valueMeasurement = rc.MeasureString(font, value);
            // Value and unit are centred as one block; the extra 6 px leaves a gap between them.
            var midBounds = new Rectangle((int)(bounds.X + (bounds.Width - (unitMeasurement.X + valueMeasurement.X + 6)) / 2.0f), bounds.Y + 23, (int)(unitMeasurement.X + valueMeasurement.X), 37);
            // Example: a 40 px value and a 10 px unit in a 100 px field give a block start of (100
            // - 56) / 2 = 22 px from the left edge.
            rc.DrawString(value, midBounds.X, bounds.Y + 23, valueMeasurement.X, 37, font, Color.Magenta, TextFormatFlags.Middle | TextFormatFlags.Left);
            // The unit goes at the block's right edge minus its width plus 3; with the numbers
            // above, 22 + 50 - 10 + 3 = 65 px.
            rc.DrawString(stringBuilder, midBounds.Right - unitMeasurement.X + 3, bounds.Y + 23, unitMeasurement.X, 37, fontDejaVuSansCondensedBold8, Color.Magenta, TextFormatFlags.Middle | TextFormatFlags.Center);
        }

        /// <summary>
        /// Game time, in seconds, at which the reply flag next toggles; it is static, so all
        /// instruments share one blink.
        /// </summary>
        private static double nextTransponderSwitch = 0;
        private static bool showTransponderEcho = false;
        /// <summary>
        /// Seeded from the tick count, so the blink pattern differs between runs.
        /// </summary>
        private static Random random = new Random(Environment.TickCount);

        /// <summary>
        /// Draws the transponder box: a gradient background, a fixed code and mode, a randomly
        /// blinking reply flag and an IDENT key.
        /// </summary>
        private static void DrawTransponderPanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            DrawGradientRect(rc, bounds);

            rc.BeginPath();
            rc.MoveTo(bounds.X + 138, bounds.Y + 4);
            rc.LineTo(bounds.X + 138, bounds.Bottom - 4);
            rc.Stroke(Color.LightGray, 1);
            rc.ClosePath(false);

            // The XPDR title fills the top half of the left 138 px; the IDENT section lies right
            // of the divider at x 138.
            rc.DrawString("XPDR", bounds.X, bounds.Y + 1, 138, bounds.Height / 2, fontDejaVuSansCondensedBold13, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);

            // The reply indicator toggles at random intervals of 0 to 2.5 s, so it blinks
            // irregularly.
            if (gameTime.TotalGameTime.TotalSeconds > nextTransponderSwitch)
            {
                // Example: at 10 s with NextDouble 0.4, the next toggle is due at 11 s.
                nextTransponderSwitch = gameTime.TotalGameTime.TotalSeconds + (random.NextDouble() * 2.5);
                showTransponderEcho = !showTransponderEcho;
            }

            if (showTransponderEcho)
            {
                // The R flag is right-aligned in the same top half as the title.
                rc.DrawString("R", bounds.X, bounds.Y + 1, 128, bounds.Height / 2, fontDejaVuSansCondensedBold10, InstrumentUtils.GarminGreen, TextFormatFlags.Middle | TextFormatFlags.Right);
            }
            // Code 1200 and ALT are fixed text.
            rc.DrawString("1200", bounds.X + 10, bounds.Y + (bounds.Height / 2), 128, 22, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminGreen, TextFormatFlags.Middle | TextFormatFlags.Left);
            rc.DrawString("ALT", bounds.X, bounds.Y + (bounds.Height / 2), 128, 22, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminGreen, TextFormatFlags.Middle | TextFormatFlags.Right);

            rc.DrawString("IDENT", bounds.X + 138, bounds.Y + 1, 80, 46, fontDejaVuSansCondensedBold13, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);

            // Draw the button next to the IDENT
            Rectangle buttonBounds = new Rectangle(bounds.X + 138 + 13, bounds.Y + 45, 55, 7);
            // A small key outline 13 px inside the IDENT section and 45 px down.
            rc.DrawRectangle(buttonBounds, new Color(64, 64, 64), new Color(128, 128, 128), 1, 1);
        }

        /// <summary>
        /// Draws the active and standby COM halves. The active half comes from COM1 values; the
        /// standby half is fixed text.
        /// </summary>
        private static void DrawComPanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            DrawGradientRect(rc, bounds);

            // A divider at the box's centre separates the active and standby halves.
            rc.BeginPath();
            rc.MoveTo(bounds.Center.X, bounds.Y + 4);
            rc.LineTo(bounds.Center.X, bounds.Bottom - 4);
            rc.Stroke(Color.LightGray, 1);
            rc.ClosePath(false);

            string name = string.Empty;
            // 120 remains when the frequency handle is unresolved and a name is present.
            float frequency = 120f;
            if (com1FrequencyState != StateHandle.Invalid)
            {
                StateManager.GetValue(com1FrequencyState, out frequency);
            }

            if (com1NameState != StateHandle.Invalid)
            {
                StateManager.GetValue(com1NameState, out name);
            }

            // An empty station name replaces both the frequency and the name with fixed text. A
            // zero frequency is tested afterwards, so it takes precedence over that.
            if (string.IsNullOrEmpty(name))
            {
                frequency = 118.600f;
                name = "KPAO Tower";
            }

            if (frequency == 0)
            {
                frequency = 121.500f;
                name = "Monitor";
            }

            stringBuilder.Clear();
            // Three decimals, for example 121.500.
            stringBuilder.AppendFixedPoint((double)frequency, 3);
            Rectangle itemBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width / 2, bounds.Height);
            DrawRadioInfo(rc, itemBounds, "COM 1", stringBuilder.ToString(), name);

            itemBounds = new Rectangle(bounds.X + bounds.Width / 2, bounds.Y, bounds.Width / 2, bounds.Height);
            DrawRadioInfo(rc, itemBounds, "STBY", "135.275", "KPAO ATIS");
        }

        /// <summary>
        /// Draws a bar background: a light base, the shared gradient texture, a light outer outline
        /// and a black inner outline 2 px in. buttonBackground must already be loaded;
        /// DrawMainScreen loads it before the first call.
        /// </summary>
        private static void DrawGradientRect(RenderingContext rc, Rectangle bounds)
        {
            rc.DrawRectangle(bounds, new Color(192, 192, 192), Color.Transparent, 1, 5);
            rc.DrawImage(buttonBackground, bounds);
            rc.DrawRectangle(bounds, Color.Transparent, Color.LightGray, 1, 5);

            Rectangle insetBounds = bounds;
            // Negative values shrink the rectangle by 2 px on each side.
            insetBounds.Inflate(-2, -2);
            rc.DrawRectangle(insetBounds, Color.Transparent, Color.Black, 1, 5);
        }

        /// <summary>
        /// Stacks three centred lines in the box: the title, the value in green and the station
        /// name.
        /// </summary>
        private static void DrawRadioInfo(RenderingContext rc, Rectangle itemBounds, string v1, string v2, string v3)
        {
            rc.DrawString(v1, itemBounds.X, itemBounds.Y + 1, itemBounds.Width, 18, fontDejaVuSansCondensedBold13, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
            rc.DrawString(v2, itemBounds.X, itemBounds.Y + 20, itemBounds.Width, 22, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminGreen, TextFormatFlags.Middle | TextFormatFlags.Center);
            rc.DrawString(v3, itemBounds.X, itemBounds.Y + 41, itemBounds.Width, 18, fontDejaVuSansCondensedBold11, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
        }

        /// <summary>
        /// Draws the vertical glideslope scale when a radio source reports one, and always draws
        /// the horizontal lateral deviation bar below the attitude area.
        /// </summary>
        private static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle mainBounds)
        {
            // Without a GPS cross-track handle nothing is drawn, for any source.
            if (gpsCrossTrackDistanceState == StateHandle.Invalid)
            {
                return;
            }

            // The ±2.5 range is used by the dots and by radio sources; GPS replaces it with ±560
            // below.
            float deflectionMin = -2.5f;
            float deflectionMax = 2.5f;
            float glideSlope = 0f;
            float localizer = 0f;
            bool hasGlideslope = false;
            // GPS deflection uses a ±560 range with the cross-track sign flipped. Nav sources use
            // ±2.5° from the radio deflection angles.
            if (state.NavSource == NavSource.GPS)
            {
                deflectionMin = -560f;
                deflectionMax = 560f;
                StateManager.GetValue(gpsCrossTrackDistanceState, out localizer);
                localizer *= -1;
            }
            else
            {
                StateManager.GetValue(navLocalizerAngleState[(int)state.NavSource], out localizer);
                // Radio deflections use the selected source's integer value as the slot.
                StateManager.GetValue(navGlideslopeAngleState[(int)state.NavSource], out glideSlope);
                StateManager.GetValue(navHasGlideSlopeState[(int)state.NavSource], out hasGlideslope);
                localizer = MathHelper.ToDegrees(localizer);
                glideSlope = MathHelper.ToDegrees(glideSlope);
            }

            // Only radio sources with a glideslope show the vertical scale; GPS never does.
            if (state.NavSource != NavSource.GPS && hasGlideslope)
            {
                // Placed 172 px right of the panel centre and 77 px down, 200 px tall, with a
                // centre line.
                Rectangle glideBounds = new Rectangle(mainBounds.Center.X + 172, mainBounds.Y + 77, 19, 200);
                rc.PushOpacity(0.3f);
                rc.DrawRectangle(glideBounds, Color.Black, Color.Transparent, 1, 8);
                rc.Pop();

                rc.BeginPath();
                rc.MoveTo(glideBounds.X, glideBounds.Center.Y);
                rc.LineTo(glideBounds.Right, glideBounds.Center.Y);
                rc.Stroke(Color.LightGray, 1);
                rc.ClosePath(false);

                // Four dots at ±1 and ±2 of the ±2.5 range.
                float deviationYPosition = InstrumentUtils.ToControl(-2.5f, 2.5f, ref glideBounds, 1);
                rc.DrawCircle(glideBounds.Center.X, deviationYPosition, 4, Color.LightGray, 1.5f);

                deviationYPosition = InstrumentUtils.ToControl(-2.5f, 2.5f, ref glideBounds, 2);
                rc.DrawCircle(glideBounds.Center.X, deviationYPosition, 4, Color.LightGray, 1.5f);

                deviationYPosition = InstrumentUtils.ToControl(-2.5f, 2.5f, ref glideBounds, -1);
                rc.DrawCircle(glideBounds.Center.X, deviationYPosition, 4, Color.LightGray, 1.5f);

                deviationYPosition = InstrumentUtils.ToControl(-2.5f, 2.5f, ref glideBounds, -2);
                rc.DrawCircle(glideBounds.Center.X, deviationYPosition, 4, Color.LightGray, 1.5f);

                // The glideslope diamond is drawn with the deflection sign inverted and clamped to
                // the scale.
                float localizerYPosition = InstrumentUtils.ToControl(deflectionMin, deflectionMax, ref glideBounds, Math.Min(deflectionMax, Math.Max(deflectionMin, -glideSlope)));

                // A 10 px square turned 45° gives the diamond.
                rc.PushTranslation(glideBounds.Center.X, localizerYPosition);
                rc.PushRotation(MathHelper.ToRadians(45));
                rc.DrawRectangle(new Rectangle(-5, -5, 10, 10), InstrumentUtils.GarminGreen, Color.Transparent, 1, 0);
                rc.Pop();
                rc.Pop();
            }

            // Lateral bar 200 px wide, centred, 329 px below the panel top.
            Rectangle baseBounds = new Rectangle(mainBounds.Center.X - 100, mainBounds.Y + 329, 200, 22);
            rc.PushOpacity(0.3f);
            rc.DrawRectangle(baseBounds, Color.Black, Color.Transparent, 1, 8);
            rc.Pop();

            rc.BeginPath();
            rc.MoveTo(baseBounds.Center.X, baseBounds.Y);
            rc.LineTo(baseBounds.Center.X, baseBounds.Bottom);
            rc.Stroke(Color.LightGray, 1);
            rc.ClosePath(false);

            // Dots at ±1 and ±2 along the bar, as on the vertical scale.
            float xAxisPosition = InstrumentUtils.ToControlX(-2.5f, 2.5f, ref baseBounds, 1);
            rc.DrawCircle(xAxisPosition, baseBounds.Center.Y, 4, Color.LightGray, 1.5f);

            xAxisPosition = InstrumentUtils.ToControlX(-2.5f, 2.5f, ref baseBounds, 2);
            rc.DrawCircle(xAxisPosition, baseBounds.Center.Y, 4, Color.LightGray, 1.5f);

            xAxisPosition = InstrumentUtils.ToControlX(-2.5f, 2.5f, ref baseBounds, -1);
            rc.DrawCircle(xAxisPosition, baseBounds.Center.Y, 4, Color.LightGray, 1.5f);

            xAxisPosition = InstrumentUtils.ToControlX(-2.5f, 2.5f, ref baseBounds, -2);
            rc.DrawCircle(xAxisPosition, baseBounds.Center.Y, 4, Color.LightGray, 1.5f);

            // The localizer pointer is clamped, so a full-scale deviation pins it at the edge of
            // the 200 px bar.
            float localizerPosition = InstrumentUtils.ToControlX(deflectionMin, deflectionMax, ref baseBounds, Math.Min(deflectionMax, Math.Max(deflectionMin, localizer)));
            // The triangle sits 5 px below the bar's centre line and points up.
            rc.PushTranslation(localizerPosition, baseBounds.Center.Y + 5);

            rc.BeginPath();
            rc.AddTriangle(-6, 0, 0, -12, 6, 0);
            rc.Fill(Color.Magenta);
            rc.ClosePath(false);

            rc.Pop();
        }

        /// <summary>
        /// Draws the compass through RenderCompass, then the heading-target box above the compass's
        /// top left and the wind box to its left.
        /// </summary>
        private static void DrawHSI(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle mainBounds)
        {
            float heading = 0;
            if (headingState != StateHandle.Invalid)
            {
                // Magnetic heading in radians.
                StateManager.GetValue(headingState, out heading);
            }

            int headingCircleSize = 272;
            // A 272 px circle, centred across the panel and 400 px below its top.
            Rectangle headingCircleBounds = new Rectangle(mainBounds.X + (mainBounds.Width - headingCircleSize) / 2, mainBounds.Y + 400, 272, 272);

            rc.PushOpacity(0.3f);
            rc.FillCircle(headingCircleBounds.Center.X, headingCircleBounds.Center.Y, headingCircleBounds.Width / 2, Color.Black);
            rc.Pop();

            // The shared builder is passed in as a parameter; it is the same object the other
            // routines use.
            RenderCompass(ref state, rc, ref headingCircleBounds, heading, stringBuilder);

            Rectangle bugsBackingBounds = new Rectangle(headingCircleBounds.Center.X - 160, headingCircleBounds.Y - 32, 90, 32);
            rc.PushOpacity(0.3f);
            rc.DrawRectangle(bugsBackingBounds, Color.Black, Color.LightGray, 1, 8);
            rc.Pop();

            // Heading target in radians.
            float heading_target = 0;
            if (autopilotHeadingTargetState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotHeadingTargetState, out heading_target);
            }

            stringBuilder.Clear();
            // The heading target is stored in radians and shown as three zero-padded degrees.
            stringBuilder.AppendDecimal((int)MathHelper.ToDegrees(heading_target), 3);
            stringBuilder.Append("°");
            rc.DrawString(stringBuilder, bugsBackingBounds.X, bugsBackingBounds.Y, bugsBackingBounds.Width - 3, bugsBackingBounds.Height, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.Middle | TextFormatFlags.Right);

            stringBuilder.Clear();
            stringBuilder.Append("HDG");
            rc.DrawString(stringBuilder, bugsBackingBounds.X + 5, bugsBackingBounds.Y, bugsBackingBounds.Width, bugsBackingBounds.Height, fontDejaVuSansCondensedBold10, Color.White, TextFormatFlags.Middle | TextFormatFlags.Left);

            float wind_heading = 0;
            if (windDirectionState != StateHandle.Invalid)
            {
                StateManager.GetValue(windDirectionState, out wind_heading);
            }

            float wind_velocity = 0;
            if (windDirectionState != StateHandle.Invalid)
            {
                StateManager.GetValue(windVelocityState, out wind_velocity);
            }

            float windHeading = FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(wind_heading));
            // The heading is converted to true so it matches the true wind direction in the arrow
            // rotation. The magnetic wind value is only used for the text.
            heading = MathHelper.ToRadians(FlightSimUtils.ConvertMagneticHeadingToTrue(MathHelper.ToDegrees(heading)));
            // Wind speed is converted from metres per second to knots.
            wind_velocity = (float)FlightSimUtils.ConvertMetersPerSecToKnots((float)wind_velocity);

            // The wind box sits 113 px left of the compass, level with its top.
            Rectangle windBounds = new Rectangle(headingCircleBounds.X - 113, headingCircleBounds.Top, 90, 50);
            rc.DrawRectangle(windBounds, Color.Black, Color.LightGray, 1, 5);

            stringBuilder.Clear();
            // The cast truncates, so 12.8 kt shows 12.
            stringBuilder.AppendDecimal((int)wind_velocity);
            rc.DrawString(stringBuilder, windBounds.X, windBounds.Y, windBounds.Width - 22, windBounds.Height / 2, fontDejaVuSansCondensedBold12, Color.White, TextFormatFlags.Bottom | TextFormatFlags.Right);
            rc.DrawString("KT", windBounds.Right - 22, windBounds.Y, 18, windBounds.Height / 2, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.Bottom | TextFormatFlags.Left);

            stringBuilder.Clear();
            stringBuilder.AppendDecimal((int)windHeading);
            stringBuilder.Append("°");
            // The wind direction line sits under the speed line, in the lower half of the box.
            rc.DrawString(stringBuilder, windBounds.X, windBounds.Center.Y - 4, windBounds.Width - 16, windBounds.Height / 2, fontDejaVuSansCondensedBold12, Color.White, TextFormatFlags.Bottom | TextFormatFlags.Right);
            rc.DrawString("M", windBounds.Right - 16, windBounds.Center.Y - 5, 16, windBounds.Height / 2, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.Bottom | TextFormatFlags.Left);

            // The arrow is centred 16 px in from the box's left and 24 px down.
            rc.PushTranslation(windBounds.X + 16, windBounds.Y + 24);
            // The wind arrow points along the wind direction relative to the aircraft nose.
            rc.PushRotation(-(heading - wind_heading));
            rc.BeginPath();
            rc.MoveTo(0, -12);
            rc.LineTo(0, 10);
            rc.Stroke(Color.White, 2);
            rc.ClosePath(false);

            rc.BeginPath();
            rc.AddTriangle(-5, 2, 5, 2, 0, 12);
            rc.Fill(Color.White);
            rc.ClosePath(false);
            rc.Pop();
            rc.Pop();
        }

        /// <summary>
        /// Draws the compass card and everything that turns with it: ticks, labels, the heading
        /// bug, two bearing pointers, the course needle with its deviation bar, the dashed track
        /// line and the outer 45° marks; then the fixed aircraft symbol and the heading box.
        /// heading is the magnetic heading in radians. From the first translation to the Pop after
        /// the 45° marks, drawing is relative to the circle's centre, and only the card and its
        /// labels also carry the -heading rotation.
        /// </summary>
        private static void RenderCompass(ref State state, RenderingContext rc, ref Rectangle bounds, float heading, StringBuilder stringBuilder)
        {
            float desiredTrack = 0;
            float crossTrack = 0;
            float localizer = 0;
            double navLongitude = 0;
            double navLatitude = 0;
            double altitude = 0;
            string name = string.Empty;
            float bearing = 0;
            float track = 0;
            double distance = 0;
            double longitude = 0;
            double latitude = 0;
            float bearingDifference = 0;
            bool hasLocalizer = false;
            bool hasGlideslope = false;
            bool validNav = false;
            if (latitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(latitudeState, out latitude);
            }

            if (longitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(longitudeState, out longitude);
            }

            if (gpsDesiredTrackState != StateHandle.Invalid)
            {
                StateManager.GetValue(courseState, out track);
                track = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(track)));
            }

            // A 272 px circle gives a radius of 136.
            int radius = (int)(bounds.Width / 2);

            // From here until the Pop at the end of the card section, coordinates are relative to
            // the circle's centre.
            rc.PushTranslation(bounds.Center.X, bounds.Center.Y);
            // The compass card turns opposite to the heading, so the current heading stays at the
            // top.
            rc.PushRotation(-heading);
            rc.BeginPath();
            // One pass every 5° around the card.
            for (int i = 0; i < 360; i += 5)
            {
                // i * 2π / 360 converts the tick angle from degrees to radians.
                rc.PushRotation(i * (float)Math.PI * 2.0f / 360.0f);
                // Multiples of 30 are skipped here; the next pass draws them as 15 px, 2 px ticks.
                // The rest are 10 px every 10° and 5 px every 5°.
                if ((i % 30) != 0)
                {
                    if (i % 10 == 0)
                    {
                        rc.MoveTo(radius - 10, 0);
                        rc.LineTo(radius, 0);
                    }
                    else if (i % 5 == 0)
                    {
                        rc.MoveTo(radius - 5, 0);
                        rc.LineTo(radius, 0);
                    }
                }

                rc.Pop();
            }
            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);

            rc.BeginPath();
            // Every 30°, a longer 2 px tick.
            for (int i = 0; i < 360; i += 30)
            {
                rc.PushRotation(i * (float)Math.PI * 2.0f / 360.0f);
                rc.MoveTo(radius - 15, 0);
                rc.LineTo(radius, 0);
                rc.Pop();
            }
            rc.Stroke(Color.White, 2);
            rc.ClosePath(false);

            for (int i = 0; i < 360; i += 30)
            {
                stringBuilder.Clear();
                // The four cardinal directions get letters instead of numbers.
                if (i == 0)
                {
                    stringBuilder.Append("N");
                }
                else if (i == 90)
                {
                    stringBuilder.Append("E");
                }
                else if (i == 180)
                {
                    stringBuilder.Append("S");
                }
                else if (i == 270)
                {
                    stringBuilder.Append("W");
                }
                else
                {
                    // Intermediate labels show tens of degrees: 30 shows "3" and 120 shows "12".
                    stringBuilder.AppendDecimal((int)(i / 10.0f));
                }
                // Measured so the label can be centred on its position.
                var r = rc.MeasureString(fontDejaVuSansCondensedBold18, stringBuilder);

                // Grid snapping is off while the rotated labels are drawn; it is undone by one of
                // the five pops below.
                rc.PushSnapImageToGrid(false);
                rc.PushRotation(i * (float)Math.PI * 2.0f / 360.0f);
                // Labels sit 1.4 label heights in from the rim.
                rc.PushTranslation(0, -(radius - r.Y * 1.4f));
                // Counter-rotates by the label angle and the card heading, so the text stays
                // upright while it orbits the card. The five pushes are matched by the five pops
                // below.
                rc.PushRotation(-i * (float)Math.PI * 2.0f / 360.0f + heading);
                rc.PushTranslation(-r.X * 0.5f, -r.Y * 0.5f);
                rc.DrawString(stringBuilder, 0, 0, fontDejaVuSansCondensedBold18, Color.White);
                rc.Pop();
                rc.Pop();
                rc.Pop();
                rc.Pop();
                rc.Pop();
            }
            // Pops the card rotation. The centre translation remains, so what follows is drawn
            // around the centre without the heading rotation.
            rc.Pop();

            // The bearing pointers and the course needle are sized from this ring; a 272 px circle
            // gives a radius of 136 and an inner radius of about 76.8.
            float innerRadius = (radius / 1.77f);
            rc.DrawCircle(0, 0, (int)innerRadius, Color.White, 1);

            float heading_target = 0;
            if (autopilotHeadingTargetState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotHeadingTargetState, out heading_target);
            }

            // The heading bug sits on the outer ring at the target heading relative to the card.
            rc.PushRotation(heading_target - heading);
            // Moved out to the rim, so the bug sits on the outer edge at the target heading.
            rc.PushTranslation(0, -radius);
            int panelRight = 0;
            int panelCenterY = 0;
            float angle = 0;
            float scale = 1.2f;
            InstrumentUtils.RenderBug(rc, panelRight, panelCenterY, angle, scale, false);
            rc.Pop();
            rc.Pop();

            // Magenta for GPS and light green for a radio source; used for the needle, arrows,
            // label and track tip.
            Color navColor = Color.Magenta;
            if (state.NavSource != NavSource.GPS)
            {
                navColor = Color.LightGreen;
            }

            // Starts true; the bearing-course difference test below may clear it.
            bool backCourse = true;

            bool hasBearing1 = false;
            // For a GPS pointer the whole GPS group is read, but only the bearing and the name are
            // used here; an empty name hides the pointer.
            if (state.BearingPointers[0] == NavSource.GPS)
            {
                StateManager.GetValue(gpsDistanceToNextState, out distance);
                StateManager.GetValue(gpsDesiredTrackState, out desiredTrack);
                StateManager.GetValue(gpsCrossTrackDistanceState, out crossTrack);
                StateManager.GetValue(gpsBearingState, out bearing);
                StateManager.GetValue(gpsNameState, out name);
                StateManager.GetValue(gpsAltitudeState, out altitude);
                StateManager.GetValue(gpsLongitudeState, out navLongitude);
                StateManager.GetValue(gpsLatitudeState, out navLatitude);

                // The bearing is read in radians, true, and converted to magnetic.
                bearing = MathHelper.ToRadians((float)(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(bearing))));

                if (!string.IsNullOrEmpty(name))
                {
                    hasBearing1 = true;
                }
            }
            else if (navBearingToState[(int)state.BearingPointers[0]] != StateHandle.Invalid)
            {
                // The source's integer value indexes the six-slot arrays.
                StateManager.GetValue(navBearingToState[(int)state.BearingPointers[0]], out bearing);
                // For radio sources the pointer is shown only while the radio reports tuned.
                StateManager.GetValue(navTunedState[(int)state.BearingPointers[0]], out hasBearing1);
                // Radio bearings are converted from radians, true, to magnetic.
                bearing = MathHelper.ToRadians((float)(FlightSimUtils.ConvertTrueToMagneticHeading((float)MathHelperD.ToDegrees(bearing))));
            }
            if (hasBearing1)
            {
                Color arrowColor = new Color(109, 204, 220);
                // First bearing pointer: a single line with an arrowhead, rotated to the bearing
                // relative to heading.
                rc.PushRotation(bearing - heading);
                // An arrowhead 15 px beyond the inner ring on the bearing side, and a plain 20 px
                // tail on the opposite side.
                rc.BeginPath();
                rc.MoveTo(0, -innerRadius - 20);
                rc.LineTo(0, -innerRadius - 0);
                rc.MoveTo(0, innerRadius + 20);
                rc.LineTo(0, innerRadius);
                rc.MoveTo(0, -innerRadius - 15);
                rc.LineTo(10, -innerRadius - 5);
                rc.MoveTo(0, -innerRadius - 15);
                rc.LineTo(-10, -innerRadius - 5);
                rc.Stroke(arrowColor, 3);

                rc.PushTranslation(0, -(radius - 22));
                rc.Pop();

                rc.Pop();
            }

            bool hasBearing2 = false;
            // The second pointer repeats the first one's selection logic with its own source.
            if (state.BearingPointers[1] == NavSource.GPS)
            {
                StateManager.GetValue(gpsDistanceToNextState, out distance);
                StateManager.GetValue(gpsDesiredTrackState, out desiredTrack);
                StateManager.GetValue(gpsCrossTrackDistanceState, out crossTrack);
                StateManager.GetValue(gpsBearingState, out bearing);
                StateManager.GetValue(gpsNameState, out name);
                StateManager.GetValue(gpsAltitudeState, out altitude);
                StateManager.GetValue(gpsLongitudeState, out navLongitude);
                StateManager.GetValue(gpsLatitudeState, out navLatitude);

                bearing = MathHelper.ToRadians((float)(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(bearing))));

                if (!string.IsNullOrEmpty(name))
                {
                    hasBearing2 = true;
                }
            }
            else if (navBearingToState[(int)state.BearingPointers[1]] != StateHandle.Invalid)
            {
                StateManager.GetValue(navBearingToState[(int)state.BearingPointers[1]], out bearing);
                StateManager.GetValue(navTunedState[(int)state.BearingPointers[1]], out hasBearing2);
                bearing = MathHelper.ToRadians((float)(FlightSimUtils.ConvertTrueToMagneticHeading((float)MathHelperD.ToDegrees(bearing))));
            }
            if (hasBearing2)
            {
                Color arrowColor = new Color(109, 204, 220);
                // Second bearing pointer: a double-line outline, rotated an extra half turn so its
                // arrowhead geometry lands on the bearing side.
                rc.PushRotation(bearing - heading + (float)Math.PI);
                rc.BeginPath();
                rc.MoveTo(-4, -innerRadius);
                rc.LineTo(-4, -innerRadius - 25);
                rc.LineTo(4, -innerRadius - 25);
                rc.LineTo(4, -innerRadius);
                rc.MoveTo(-4, innerRadius);
                rc.LineTo(-4, innerRadius + 25);
                rc.MoveTo(4, innerRadius + 25);
                rc.LineTo(4, innerRadius);
                rc.MoveTo(-10, innerRadius + 20);
                rc.LineTo(0, innerRadius + 25 + 6);
                rc.LineTo(10, innerRadius + 20);
                rc.MoveTo(0, innerRadius + 25 + 6);
                rc.LineTo(0, innerRadius + 25 + 11);
                rc.MoveTo(0, -innerRadius - 25);
                rc.LineTo(0, -innerRadius - 25 - 5);
                rc.Stroke(arrowColor, 2);
                rc.PushTranslation(0, -(radius - 22));
                rc.Pop();

                rc.Pop();
            }

            // Needle data: for GPS, the route values with a bearing computed from the two
            // positions; for a radio, the selected slot's values.
            if (state.NavSource == NavSource.GPS)
            {
                if (gpsDesiredTrackState != StateHandle.Invalid)
                {
                    StateManager.GetValue(gpsDistanceToNextState, out distance);
                    StateManager.GetValue(gpsDesiredTrackState, out desiredTrack);
                    StateManager.GetValue(gpsCrossTrackDistanceState, out crossTrack);
                    StateManager.GetValue(gpsNameState, out name);
                    StateManager.GetValue(gpsAltitudeState, out altitude);
                    StateManager.GetValue(gpsLongitudeState, out navLongitude);
                    StateManager.GetValue(gpsLatitudeState, out navLatitude);
                    // Unlike the pointer, which reads the stored GPS bearing, the needle computes
                    // the bearing from the aircraft and waypoint positions.
                    bearing = MathHelper.ToRadians(
                        (float)FlightSimUtils.ConvertTrueToMagneticHeading(
                            (float)Geodesy.Bearing(latitude, longitude, navLatitude, navLongitude)));

                    // A non-empty waypoint name makes the GPS needle valid.
                    if (!string.IsNullOrEmpty(name))
                    {
                        validNav = true;
                    }
                }
            }
            else if (navCourseState[state.NavIndex] != StateHandle.Invalid)
            {
                StateManager.GetValue(navDistanceState[state.NavIndex], out distance);
                StateManager.GetValue(navAltitudeState[state.NavIndex], out altitude);
                StateManager.GetValue(navLongitudeState[state.NavIndex], out navLongitude);
                StateManager.GetValue(navLatitudeState[state.NavIndex], out navLatitude);
                StateManager.GetValue(navNameState[state.NavIndex], out name);
                StateManager.GetValue(navLocalizerAngleState[state.NavIndex], out localizer);
                StateManager.GetValue(bearingDifferenceState[state.NavIndex], out bearingDifference);
                // For a radio, the tuned flag decides whether the needle is drawn.
                StateManager.GetValue(navTunedState[state.NavIndex], out validNav);
                StateManager.GetValue(navCourseState[state.NavIndex], out desiredTrack);
                desiredTrack = MathHelper.ToRadians(MathHelper.ToDegrees(desiredTrack));
                StateManager.GetValue(navHasLocalizerState[state.NavIndex], out hasLocalizer);
                StateManager.GetValue(navHasGlideSlopeState[state.NavIndex], out hasGlideslope);
                StateManager.GetValue(navBearingToState[state.NavIndex], out bearing);
                bearing = MathHelper.ToRadians((float)(FlightSimUtils.ConvertTrueToMagneticHeading((float)MathHelperD.ToDegrees(bearing))));
            }

            // For GPS the difference stays 0, so the arrow is always the upper one. Example for a
            // radio: a difference of 120°, about 2.09 rad, is beyond π/2 and moves the small arrow
            // to the lower side.
            if (Math.Abs(bearingDifference) > Math.PI / 2)
            {
                backCourse = false;
            }

            if (validNav)
            {
                // The needle turns to the desired track relative to the card heading.
                rc.PushRotation(desiredTrack - heading);
                rc.BeginPath();
                // Four deviation dots at ±25 and ±50 px across the course line.
                rc.AddCircle(-50, 0, 4);
                rc.AddCircle(-25, 0, 4);
                rc.AddCircle(25, 0, 4);
                rc.AddCircle(50, 0, 4);
                rc.Stroke(Color.White, 1);

                int courseWidth = 2;
                // NAV2 is drawn as 3 px outlines and the other sources as filled 2 px shapes, so
                // the two radios can be told apart.
                if (state.NavSource == NavSource.NAV2)
                {
                    courseWidth = 3;
                }

                rc.BeginPath();
                // Head and tail segments of the needle, running from the rim side toward the inner
                // ring.
                rc.AddRectangle(-courseWidth, -radius + 20, courseWidth * 2, radius - innerRadius - 5);
                rc.AddRectangle(-courseWidth, radius - innerRadius + 5, courseWidth * 2, radius - innerRadius + 5);

                if (state.NavSource == NavSource.NAV2)
                {
                    rc.Stroke(navColor, 2);
                }
                else
                {
                    rc.Fill(navColor);
                }

                // The needle's arrowhead, near the rim and 22 px in.
                rc.PushTranslation(0, -(radius - 22));
                rc.BeginPath();
                rc.AddTriangle(-12, 0, 0, -20, 0, -5);
                rc.AddTriangle(0, -5, 0, -20, 12, 0);

                if (state.NavSource == NavSource.NAV2)
                {
                    rc.Stroke(navColor, 2);
                }
                else
                {
                    rc.Fill(navColor);
                }

                rc.ClosePath(false);
                rc.Pop();

                // True puts a small arrow 15 px above the centre, pointing up; false puts it 15 px
                // below, pointing down.
                if (backCourse)
                {
                    rc.PushTranslation(0, -15);
                    rc.BeginPath();
                    rc.AddTriangle(-10, 0, 0, -18, 0, -3);
                    rc.AddTriangle(0, -3, 0, -18, 10, 0);
                    rc.Fill(navColor);
                    rc.ClosePath(false);
                    rc.Pop();
                }
                else
                {
                    rc.PushTranslation(0, 15);
                    rc.BeginPath();
                    rc.AddTriangle(-10, 0, 0, 3, 0, 18);
                    rc.AddTriangle(0, 3, 10, 0, 0, 18);
                    rc.Fill(navColor);
                    rc.ClosePath(false);
                    rc.Pop();
                }

                // 560 is the same full-scale GPS value RenderGlidePath uses.
                float maxDeflection = 560;
                float deflection = 0;
                if (state.NavSource == NavSource.GPS)
                {
                    maxDeflection = 560;
                    // The course deviation bar moves at most ±60 px. A GPS cross-track of -280
                    // gives +30 px, and a radio deflection of 1.25° also gives 30 px.
                    deflection = Math.Max(-60, Math.Min(60, (float)(-crossTrack / maxDeflection) * 60));
                }
                else
                {
                    maxDeflection = 2.5f;
                    deflection = Math.Max(-60, Math.Min(60, (float)(MathHelper.ToDegrees(localizer) / maxDeflection) * 60));
                }
                // Only the deviation bar moves; the head, the tail and the dots stay on the course
                // line.
                rc.PushTranslation(deflection, 0);

                rc.BeginPath();
                // The bar spans the inner ring, starting 20 px inside it at the top and ending 18
                // px inside it at the bottom.
                rc.AddRectangle(-courseWidth, -innerRadius + 20, courseWidth * 2, innerRadius * 2 - 38);
                if (state.NavSource == NavSource.NAV2)
                {
                    rc.Stroke(navColor, 2);
                }
                else
                {
                    rc.Fill(navColor);
                }

                rc.Pop();
                rc.Pop();

                stringBuilder.Clear();
                // Sources other than GPS, NAV1 and NAV2 leave the builder empty, so no label is
                // drawn.
                if (state.NavSource == NavSource.GPS)
                {
                    stringBuilder.AppendFormat("GPS");
                }
                else if (state.NavSource == NavSource.NAV1 || state.NavSource == NavSource.NAV2)
                {
                    // Example: NAV2 tuned to a station reporting both flags shows "ILS 2".
                    if (hasLocalizer && hasGlideslope)
                    {
                        // The label reads ILS, LOC or NAV from the localizer and glideslope flags,
                        // numbered from NavSource + 1.
                        stringBuilder.AppendFormat("ILS {0}", (int)state.NavSource + 1);
                    }
                    else if (hasLocalizer)
                    {
                        stringBuilder.AppendFormat("LOC {0}", (int)state.NavSource + 1);
                    }
                    else
                    {
                        stringBuilder.AppendFormat("NAV {0}", (int)state.NavSource + 1);
                    }
                }
                // Measured so the label is centred on its spot.
                var ilsMeasurements = rc.MeasureString(fontDejaVuSansCondensedBold10, stringBuilder);
                // The needle rotation has been popped by now, so the label sits up and left of the
                // centre at a fixed spot, centred on (-32, -32).
                rc.PushTranslation(-32, -32);
                rc.PushTranslation(-ilsMeasurements.X * 0.5f, -ilsMeasurements.Y * 0.5f);
                rc.DrawString(stringBuilder, 0, 0, fontDejaVuSansCondensedBold10, navColor);
                rc.Pop();
                rc.Pop();
            }

            // Turns the dashed line to the ground track relative to the card heading.
            rc.PushRotation(track - heading);
            int vectorInterval = 5;
            int vectorSize = 5;

            rc.BeginPath();
            // The track line is dashed 5 px on, 5 px off, out to the card radius.
            for (int i = 0; i < radius; i += vectorSize + vectorInterval)
            {
                // Example: with radius 136 the dashes start at 0, 10, ..., 130, and the last ends
                // at 135.
                rc.MoveTo(0, -i);
                rc.LineTo(0, -i - vectorSize);
            }
            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);

            // A small triangle just beyond the rim marks where the track meets the card.
            rc.PushTranslation(0, -(radius + 1));
            rc.BeginPath();
            rc.AddTriangle(-5, 0, 5, 0, 0, 5);
            rc.Fill(navColor);
            rc.ClosePath(false);
            rc.Pop();

            rc.Pop();

            rc.BeginPath();
            // 45° ticks outside the card, with the bottom one skipped.
            for (int i = 45; i < 360; i += 45)
            {
                // Starting at 45 also leaves out the top, so six marks are drawn: 45, 90, 135,
                // 225, 270 and 315.
                if (i == 180)
                {
                    continue;
                }
                rc.PushRotation(i * (float)Math.PI * 2.0f / 360.0f);
                rc.MoveTo(0, -radius - 10);
                rc.LineTo(0, -radius - 20);
                rc.Pop();
            }
            rc.Stroke(Color.White, 2);
            rc.ClosePath(false);
            // Pops the centre translation pushed before the card.
            rc.Pop();

            // The aircraft symbol is a glyph from the icon font, measured so it can be centred and
            // turned back by 45°.
            Vector2 setLocationIconMeasurement = rc.MeasureString(fontRenleLix28, "\uE82D");
            // Centred a quarter of the glyph's height below the card centre.
            rc.PushTranslation(bounds.Center.X, bounds.Center.Y + setLocationIconMeasurement.Y / 4);
            rc.PushRotation(-MathHelper.ToRadians(45));
            rc.PushTranslation(-setLocationIconMeasurement.X * 0.5f + 2, -setLocationIconMeasurement.Y * 0.5f);
            rc.DrawString("\uE82D", 0, 0, fontRenleLix28, Color.White);
            rc.Pop();
            rc.Pop();
            rc.Pop();


            // The magnetic heading box
            Rectangle mhBounds = new Rectangle(bounds.Center.X - 27, bounds.Top - 43, 64, 32);
            // The box sits 43 px above the circle's top, with a pointer triangle beneath it that
            // touches the card.
            rc.DrawRectangle(mhBounds, Color.Black, Color.LightGray, 1, 5);

            rc.BeginPath();
            rc.AddTriangle(bounds.Center.X - 9, bounds.Y - 12, bounds.Center.X + 9, bounds.Y - 12, bounds.Center.X, bounds.Y);
            rc.Fill(Color.Black);
            rc.ClosePath(false);

            rc.BeginPath();
            rc.MoveTo(bounds.Center.X - 9, bounds.Y - 11);
            rc.LineTo(bounds.Center.X, bounds.Y);
            rc.LineTo(bounds.Center.X + 9, bounds.Y - 11);
            rc.Stroke(Color.LightGray, 1);
            rc.ClosePath(false);

            // This shows the heading as DrawHSI passed it; DrawHSI converts its own copy to true
            // only after this call returns.
            stringBuilder.Clear();
            // Shown as three zero-padded degrees.
            stringBuilder.AppendDecimal((int)MathHelper.ToDegrees(heading), 3);
            stringBuilder.Append("°");
            rc.DrawString(stringBuilder, mhBounds.X, mhBounds.Y, mhBounds.Width, mhBounds.Height, fontDejaVuSansCondensedBold16, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
        }

        #endregion

        #region Engine Panel

        /// <summary>
        /// Draws the engine panel: manifold pressure, RPM, fuel flow, oil pressure, oil temperature and fuel quantity.
        /// </summary>
        private static void DrawEnginePanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            float rpm = 0;
            float maxRpm = 0;
            // Engine values come from engine 0 of the core's current aircraft, not from
            // StateManager.
            if (InfiniteRunwayCore.Instance.CurrentAircraft != null)
            {
                rpm = (float)InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Engines[0].RPM;
                maxRpm = (float)InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Engines[0].MaxRPM;
            }

            // MAN
            Rectangle gaugeBounds = new Rectangle(bounds.X + 16, bounds.Y + 9, 128, 128);
            // Manifold pressure is a fixed 29.92, not a live reading.
            DrawGauge(rc, gameTime, gaugeBounds, "MAN IN", 29.92f, manifoldInfo);

            // RPM
            gaugeBounds = new Rectangle(bounds.X + 16, bounds.Y + 150, 128, 128);
            // RPM is rounded to the nearest 10 for display, so 2437 shows as 2440.
            DrawGauge(rc, gameTime, gaugeBounds, "RPM", (float)Math.Round(rpm / 10.0f) * 10, rpmInfo);

            Rectangle subBounds = new Rectangle(bounds.X + 16, bounds.Y + 283, bounds.Width - 32, 39);
            float gph = 0;

            if (InfiniteRunwayCore.Instance.CurrentAircraft != null)
            {
                // Fuel flow is converted from kilograms to gallons of 100LL; the gauge runs from 0
                // to 20.
                gph = (float)FlightSimUtils.Convert100LLKgsToGal(InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Engines[0].FuelFlow);
            }
            DrawLinearGauge(rc, gameTime, subBounds, "GPH", gph, gphInfo);

            // OIL PRESSURE
            subBounds = new Rectangle(bounds.X + 16, bounds.Y + 349, bounds.Width - 32, 39);
            // Oil pressure and temperature are scaled from the RPM fraction: at 1350 of 2700 RPM
            // they read 40 psi and 115 °F. With no current aircraft both values are 0, and 0/0
            // gives NaN.
            float oilPressure = (rpm / maxRpm) * 80;
            DrawLinearGauge(rc, gameTime, subBounds, "OIL PSI", oilPressure, oilPressureInfo);

            // OIL TEMP
            subBounds = new Rectangle(bounds.X + 16, bounds.Y + 409, bounds.Width - 32, 39);
            float oilTemp = (rpm / maxRpm) * 230;
            DrawLinearGauge(rc, gameTime, subBounds, "OIL °F", oilTemp, oilTempInfo);

            float fuelLeft = 0;
            if (fuelLevelLeftState != StateHandle.Invalid)
            {
                StateManager.GetValue(fuelLevelLeftState, out fuelLeft);
            }

            float fuelRight = 0;
            if (fuelLevelRightState != StateHandle.Invalid)
            {
                StateManager.GetValue(fuelLevelRightState, out fuelRight);
            }
            // Fuel level is drawn against fuelInfo's 0..1 range; red below 0.1, yellow to 0.25,
            // green above.
            Rectangle fuelBounds = new Rectangle(bounds.X + 16, bounds.Y + 470, bounds.Width - 32, 58);
            // The left tank is the upper marker and the right tank the lower one.
            DrawDualLinearGauge(rc, gameTime, fuelBounds, "FUEL QTY", fuelLeft, fuelRight, fuelInfo);
        }

        #endregion

        #region Engine Gauges

        /// <summary>
        /// Layout of a straight gauge: band i is filled with Colors[i] from StartValues[i] to
        /// EndValues[i] on the MinValue..MaxValue scale, and Precision is the number of decimals
        /// shown.
        /// </summary>
        private struct LinearGaugeInfo
        {
            public Color[] Colors;
            public float[] StartValues;
            public float[] EndValues;
            public float MinValue;
            public float MaxValue;
            public int Precision;
        }

        /// <summary>
        /// Red 0-25, yellow 24-55, green 55-96, yellow 95-116 and red 116-130. Bands are drawn in
        /// order, so a later band covers an earlier one where they overlap.
        /// </summary>
        private static LinearGaugeInfo oilPressureInfo = new LinearGaugeInfo()
        {
            Colors = new Color[]
            {
                Color.Red,
                InstrumentUtils.GarminYellow,
                InstrumentUtils.GarminGreen,
                InstrumentUtils.GarminYellow,
                Color.Red
            },
            StartValues = new float[]
            {
                0,
                24,
                55,
                95,
                116
            },
            EndValues = new float[]
            {
                25,
                55,
                96,
                116,
                130
            },
            MinValue = 0,
            MaxValue = 130,
            Precision = 0
        };

        /// <summary>
        /// Yellow 0-100, green 100-245 and red 246-275; the 245-246 stretch has no band.
        /// </summary>
        private static LinearGaugeInfo oilTempInfo = new LinearGaugeInfo()
        {
            Colors = new Color[]
            {
                InstrumentUtils.GarminYellow,
                InstrumentUtils.GarminGreen,
                Color.Red
            },
            StartValues = new float[]
            {
                0,
                100,
                246
            },
            EndValues = new float[]
            {
                100,
                245,
                275
            },
            MinValue = 0,
            MaxValue = 275,
            Precision = 0
        };

        private static LinearGaugeInfo fuelInfo = new LinearGaugeInfo()
        {
            Colors = new Color[]
            {
                Color.Red,
                InstrumentUtils.GarminYellow,
                InstrumentUtils.GarminGreen
            },
            StartValues = new float[]
            {
                0,
                0.1f,
                0.25f
            },
            EndValues = new float[]
            {
                0.1f,
                0.25f,
                1
            },
            MinValue = 0,
            MaxValue = 1,
            Precision = 0
        };

        /// <summary>
        /// No bands: the fuel flow gauge shows only its marker and a one-decimal value.
        /// </summary>
        private static LinearGaugeInfo gphInfo = new LinearGaugeInfo()
        {
            Colors = new Color[]
            {
            },
            StartValues = new float[]
            {
            },
            EndValues = new float[]
            {
            },
            MinValue = 0,
            MaxValue = 20f,
            Precision = 1
        };

        /// <summary>
        /// Draws a straight gauge: the name and value on the top half, colour bands along the
        /// bottom fifth, an open-topped frame on the bottom half, and a marker at the value.
        /// </summary>
        private static void DrawLinearGauge(RenderingContext rc, GameTime gameTime, Rectangle bounds, string name, float value, LinearGaugeInfo info)
        {
            // The top half holds the name and the value; the bottom half holds the scale.
            Rectangle nameBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height / 2);
            Rectangle scaleBounds = new Rectangle(bounds.X, bounds.Y + bounds.Height / 2, bounds.Width, bounds.Height / 2);
            // Band colours occupy the bottom fifth of the gauge, under the marker triangle.
            Rectangle numbersBounds = new Rectangle(bounds.X, bounds.Bottom - bounds.Height / 5, bounds.Width - 1, bounds.Height / 5 - 1);

            DrawScale(rc, info, numbersBounds);

            rc.BeginPath();
            rc.MoveTo(scaleBounds.X, scaleBounds.Y + scaleBounds.Height / 2);
            rc.LineTo(scaleBounds.X, scaleBounds.Bottom);
            rc.LineTo(scaleBounds.Right, scaleBounds.Bottom);
            rc.LineTo(scaleBounds.Right, scaleBounds.Y + scaleBounds.Height / 2);
            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);

            // The marker is mapped across the full gauge width, while the bands use numbersBounds,
            // which is 1 px narrower.
            float markerXPosition = InstrumentUtils.ToControlX(info.MinValue, info.MaxValue, ref bounds, value);
            rc.PushTranslation(markerXPosition, bounds.Bottom);

            rc.BeginPath();
            // The tip is at the gauge's bottom edge, pointing down, with an 18 px tall body.
            rc.AddTriangle(0, 0, -9, -18, 9, -18);
            rc.Fill(Color.White);
            rc.Stroke(Color.Black, 1);
            rc.ClosePath(false);
            rc.Pop();

            rc.DrawString(name, nameBounds.X, nameBounds.Y, nameBounds.Width, nameBounds.Height, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.Middle | TextFormatFlags.Left);

            stringBuilder.Clear();
            // Precision 0 shows whole numbers, and 1 shows one decimal.
            stringBuilder.AppendFixedPoint((double)value, info.Precision);
            rc.DrawString(stringBuilder, nameBounds.X, nameBounds.Y, nameBounds.Width, nameBounds.Height, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);
        }

        /// <summary>
        /// Draws one scale with two markers: the upper one for valueTop, labelled L, and the lower
        /// one for valueBottom, labelled R.
        /// </summary>
        private static void DrawDualLinearGauge(RenderingContext rc, GameTime gameTime, Rectangle bounds, string name, float valueTop, float valueBottom, LinearGaugeInfo info)
        {
            Rectangle nameBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height / 2);
            // The left and right fuel markers share one centre line: left points down from above
            // it, and right is rotated 180° to point up from below.
            Rectangle scaleBounds = new Rectangle(bounds.X, bounds.Center.Y + 2, bounds.Width - 1, bounds.Height / 6);

            rc.BeginPath();
            rc.MoveTo(bounds.X, scaleBounds.Center.Y);
            rc.LineTo(bounds.Right, scaleBounds.Center.Y);
            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);
            DrawScale(rc, info, scaleBounds);

            rc.BeginPath();
            // End posts reach 1.5 scale heights above and below the centre line.
            rc.MoveTo(bounds.X, scaleBounds.Center.Y - scaleBounds.Height * 1.5f);
            rc.LineTo(bounds.X, scaleBounds.Center.Y + scaleBounds.Height * 1.5f);
            rc.MoveTo(bounds.Right, scaleBounds.Center.Y - scaleBounds.Height * 1.5f);
            rc.LineTo(bounds.Right, scaleBounds.Center.Y + scaleBounds.Height * 1.5f);
            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);

            // The markers map across the full gauge width, while the bands use the 1 px narrower
            // scaleBounds.
            float markerXPositionTop = InstrumentUtils.ToControlX(info.MinValue, info.MaxValue, ref bounds, valueTop);
            rc.PushTranslation(markerXPositionTop, scaleBounds.Center.Y);

            rc.BeginPath();
            rc.AddTriangle(0, 0, -9, -18, 9, -18);
            rc.Fill(Color.White);
            rc.Stroke(Color.Black, 1);

            rc.ClosePath(false);
            rc.Pop();

            float markerXPositionBottom = InstrumentUtils.ToControlX(info.MinValue, info.MaxValue, ref bounds, valueBottom);
            rc.PushTranslation(markerXPositionBottom, scaleBounds.Center.Y);
            // Turned 180° so the right-tank marker points up from below the line.
            rc.PushRotation(MathHelper.ToRadians(180));
            rc.BeginPath();
            rc.AddTriangle(0, 0, -9, -18, 9, -18);
            rc.Fill(Color.White);
            rc.Stroke(Color.Black, 1);
            rc.ClosePath(false);
            rc.Pop();
            rc.Pop();

            // Snapping is turned off for the three labels and restored by the Pop below.
            rc.PushSnapImageToGrid(false);
            // L and R are drawn in black over their white markers.
            rc.DrawString("L", markerXPositionTop - 9, scaleBounds.Center.Y - 18, 18, 14, fontDejaVuSansCondensedBold8, Color.Black, TextFormatFlags.Middle | TextFormatFlags.Center);
            rc.DrawString("R", markerXPositionBottom - 9, scaleBounds.Center.Y + 4, 18, 18, fontDejaVuSansCondensedBold8, Color.Black, TextFormatFlags.Middle | TextFormatFlags.Center);
            rc.DrawString(name, nameBounds.X, nameBounds.Y, nameBounds.Width, nameBounds.Height, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.Middle | TextFormatFlags.Left);
            rc.Pop();
        }

        /// <summary>
        /// Fills one rectangle per band, mapped from the info's range onto scaleBounds.
        /// </summary>
        private static void DrawScale(RenderingContext rc, LinearGaugeInfo info, Rectangle scaleBounds)
        {
            // Colors and EndValues are indexed alongside StartValues, so all three must have at
            // least as many entries. gphInfo has none, which draws no bands.
            for (int i = 0; i < info.StartValues.Length; i++)
            {
                float scaleStart = info.StartValues[i];
                float scaleEnd = info.EndValues[i];
                Color color = info.Colors[i];

                float scaleMarkerXPositionStart = InstrumentUtils.ToControlX(info.MinValue, info.MaxValue, ref scaleBounds, scaleStart);
                float scaleMarkerXPositionEnd = InstrumentUtils.ToControlX(info.MinValue, info.MaxValue, ref scaleBounds, scaleEnd);

                rc.BeginPath();
                rc.AddRectangle(scaleMarkerXPositionStart, scaleBounds.Y, scaleMarkerXPositionEnd - scaleMarkerXPositionStart, scaleBounds.Height);
                rc.Fill(color);
                rc.ClosePath(false);
            }
        }

        /// <summary>
        /// Clamps the value to [min, max] before mapping it onto the arc.
        /// </summary>
        private static float ToControlAngle(float min, float max, float angleSpan, float startAngle, float value)
        {
            value = Math.Max(min, Math.Min(max, value));
            // With MinValue 0 this is startAngle + value / max * span. Example: 2440 RPM gives 130
            // + 2440 / 2700 * 237 ≈ 344.2°.
            return startAngle + ((min + (value / (max - min))) * angleSpan);
        }

        /// <summary>
        /// Layout of an arc gauge: band arrays as in LinearGaugeInfo, plus the start and end angles
        /// in degrees.
        /// </summary>
        private struct CircularGaugeInfo
        {
            public Color[] Colors;
            public float[] StartValues;
            public float[] EndValues;
            public float MinValue;
            public float MaxValue;
            public float StartAngle;
            public float EndAngle;
            public int Precision;
        }

        /// <summary>
        /// Green up to 29.92 and white above it, on a 0-40 scale.
        /// </summary>
        private static CircularGaugeInfo manifoldInfo = new CircularGaugeInfo()
        {
            Colors = new Color[]
            {
                InstrumentUtils.GarminGreen,
                Color.White
            },
            StartValues = new float[]
            {
                0,
                29.92f
            },
            EndValues = new float[]
            {
                29.92f,
                40f
            },
            MinValue = 0,
            MaxValue = 40,
            StartAngle = 130,
            EndAngle = 7,
            Precision = 1
        };

        /// <summary>
        /// Green 1200-2500, yellow 2500-2600 and red 2600-2700; nothing is drawn below 1200.
        /// </summary>
        private static CircularGaugeInfo rpmInfo = new CircularGaugeInfo()
        {
            Colors = new Color[]
            {
                InstrumentUtils.GarminGreen,
                Color.Yellow,
                Color.Red
            },
            StartValues = new float[]
            {
                1200,
                2500,
                2600
            },
            EndValues = new float[]
            {
                2500,
                2600,
                2700
            },
            MinValue = 0,
            MaxValue = 2700,
            StartAngle = 130,
            EndAngle = 7,
            Precision = 0
        };

        /// <summary>
        /// Draws each band as an 8 px arc, 8 px inside the rim, between the mapped start and end
        /// angles.
        /// </summary>
        private static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            // Sweep from the start angle round to the end angle: 360 - 130 + 7 = 237°.
            float angleSpan = 360f - info.StartAngle + info.EndAngle;
            for (int i = 0; i < info.StartValues.Length; i++)
            {
                float scaleStart = info.StartValues[i];
                float scaleEnd = info.EndValues[i];
                Color color = info.Colors[i];

                float scaleMarkerAngleStart = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, scaleStart);
                float scaleMarkerAngleEnd = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, scaleEnd);

                rc.DrawCircle(instrumentBounds.Center.X, instrumentBounds.Center.Y, (instrumentBounds.Width / 2) - 8, color, 8, scaleMarkerAngleStart, scaleMarkerAngleEnd);
            }
        }

        /// <summary>
        /// Roll scale tick angles, in degrees either side of the top; 0 is absent because the two
        /// pointer triangles mark it.
        /// </summary>
        private static float[] degrees = new float[]
        {
            -60,
            -45,
            -30,
            -20,
            -10,
            10,
            20,
            30,
            45,
            60,
        };

        /// <summary>
        /// Draws a 237° arc gauge: colour bands, then the needle at the clamped value, then the
        /// units text and the value.
        /// </summary>
        private static void DrawGauge(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, string units, float value, CircularGaugeInfo info)
        {
            float angleSpan = 360f - info.StartAngle + info.EndAngle;

            // The rim arc uses the literal angles 130 and 7, which match both gauge infos.
            rc.DrawCircle(instrumentBounds.Center.X, instrumentBounds.Center.Y, (instrumentBounds.Width / 2) - 2, Color.White, 2, 130 - 0, 7 + 0);

            RenderCircularScale(rc, gameTime, instrumentBounds, info);

            // The needle is drawn around the gauge centre.
            rc.PushTranslation(instrumentBounds.Center.X, instrumentBounds.Center.Y);

            // The needle triangle points up, and the extra 90° turns it onto the scale angle.
            rc.PushRotation(MathHelper.ToRadians(90 + ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, value)));
            // A hub of radius 5 and a 59 px needle.
            rc.FillCircle(0, 0, 5, Color.White);
            rc.BeginPath();
            rc.AddTriangle(-5, 0, 0, -59, 5, 0);
            rc.Fill(Color.White);
            rc.ClosePath(false);
            rc.Pop();
            rc.Pop();

            Rectangle unitsBounds = new Rectangle(instrumentBounds.X, instrumentBounds.Center.Y + 8, instrumentBounds.Width - 3, 22);
            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint((double)value, info.Precision);
            // The units text is right-aligned just below the centre.
            rc.DrawString(units, unitsBounds.X, unitsBounds.Y, unitsBounds.Width, unitsBounds.Height, fontDejaVuSansCondensedBold12, Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);

            // The value line sits below the units, overlapping it by 2 px.
            Rectangle valueBounds = new Rectangle(instrumentBounds.X, unitsBounds.Bottom - 2, instrumentBounds.Width - 3, 25);
            rc.DrawString(stringBuilder, valueBounds.X, valueBounds.Y, valueBounds.Width, valueBounds.Height, fontDejaVuSansCondensedBold18, Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);
        }

        #endregion

        #region Airspeed

        /// <summary>
        /// Draws the speed column: the TAS box on top, the GS box at the bottom, and between them
        /// the clipped tape with speed bands, ticks and a rolling readout. All values are shown in
        /// knots or mph as SpeedUnits selects. The tape window and the readout use the speed
        /// clamped to the floor, while TAS and GS show their own converted values.
        /// </summary>
        private static void RenderAirspeed(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle asBounds)
        {
            float airspeed = 0;
            if (airspeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(airspeedState, out airspeed);
            }

            Rectangle tempBounds = new Rectangle(
                asBounds.X,
                asBounds.Y + 30,
                asBounds.Width,
                asBounds.Height - 60);

            rc.PushOpacity(0.3f);
            rc.DrawRectangle(tempBounds, Color.Black, Color.Transparent, 1, 0);
            rc.Pop();

            // Unit label for the TAS and GS boxes.
            string speedUnitLabel = "KT";
            if (state.SpeedUnits == SpeedUnits.MilesPerHour)
            {
                speedUnitLabel = "MPH";
            }

            float asDisplayData;
            float asDisplayValue;

            int font18 = fontDejaVuSansCondensedBold18;

            int minimumValue = 20;
            float airspeedValue = 0;
            // The tape floor is 20 kt, or 23 in mph (about the same speed). Clamping keeps the
            // tape and the reels from showing values below it.
            if (state.SpeedUnits == SpeedUnits.Knots)
            {
                airspeedValue = (float)FlightSimUtils.ConvertMetersPerSecToKnots(airspeed);
                airspeedValue = Math.Max(minimumValue, airspeedValue);
            }
            else
            {
                minimumValue = 23;
                // mph uses a floor of 23 instead of 20.
                airspeedValue = (float)FlightSimUtils.ConvertMetersPerSecondToMPH(airspeed);
                airspeedValue = Math.Max(minimumValue, airspeedValue);
            }

            asDisplayData = 70;
            asDisplayValue = (float)airspeedValue;
            asDisplayValue = Math.Max(minimumValue, asDisplayValue);

            // The tape shows a 70-unit window centred on the current speed. At 100 kt it spans
            // 65..135.
            float asDisplayDataMin = asDisplayValue - (asDisplayData * 0.5f);
            float asDisplayDataMax = asDisplayValue + (asDisplayData * 0.5f);

            // Ticks every 5 units.
            int asLargeUnitSize = 5;
            // Snaps the first tick down to a multiple of 5. A window minimum of 67.3 starts at 65.
            var asStartUnit = Math.Floor((double)asDisplayDataMin / asLargeUnitSize);
            asStartUnit = asStartUnit * asLargeUnitSize;

            float trueAirspeedValue = 0;
            // This checks the groundspeed handle but reads the true airspeed handle; both are
            // resolved in the same batch in Update.
            if (groundspeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(trueAirspeedState, out trueAirspeedValue);
                if (state.SpeedUnits == SpeedUnits.Knots)
                {
                    trueAirspeedValue = (float)FlightSimUtils.ConvertMetersPerSecToKnots(trueAirspeedValue);
                }
                else
                {
                    trueAirspeedValue = (float)FlightSimUtils.ConvertMetersPerSecondToMPH(trueAirspeedValue);
                }
            }
            stringBuilder.Clear();
            // Floors before casting, so 99.9 shows as 99 and is never rounded up.
            stringBuilder.AppendDecimal((long)(int)Math.Floor(trueAirspeedValue));
            // The TAS box is the top 29 px of the column; the GS box mirrors it at the bottom.
            var asValueBounds = new Rectangle(asBounds.X, asBounds.Y, asBounds.Width, 29);
            rc.DrawRectangle(asValueBounds.X, asValueBounds.Y, asValueBounds.Width, asValueBounds.Height, Color.Black, Color.White, 1, 10, 10, 0, 0);
            // Narrowed by 2 px so right-aligned text clears the border.
            asValueBounds.Width -= 2;

            rc.DrawString("TAS", asValueBounds.X + 2, asValueBounds.Y, asValueBounds.Width, asValueBounds.Height, fontDejaVuSansCondensedBold12, Color.LightGray, TextFormatFlags.Middle | TextFormatFlags.Left);
            var speedUnitLabelWidth = rc.MeasureString(fontDejaVuSansCondensedBold8, speedUnitLabel);
            // The value is right-aligned up to the left edge of the unit label.
            rc.DrawString(stringBuilder, asValueBounds.X, asValueBounds.Y, asValueBounds.Width - speedUnitLabelWidth.X, asValueBounds.Height, fontDejaVuSansCondensedBold14, Color.Magenta, TextFormatFlags.Middle | TextFormatFlags.Right);
            rc.DrawString(speedUnitLabel, asValueBounds.Right - speedUnitLabelWidth.X, asValueBounds.Y, speedUnitLabelWidth.X, asValueBounds.Height - 6, fontDejaVuSansCondensedBold8, Color.Magenta, TextFormatFlags.Bottom | TextFormatFlags.Left);

            float groundspeedValue = 0;
            if (groundspeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(groundspeedState, out groundspeedValue);
                if (state.SpeedUnits == SpeedUnits.Knots)
                {
                    groundspeedValue = (float)FlightSimUtils.ConvertMetersPerSecToKnots(groundspeedValue);
                }
                else
                {
                    groundspeedValue = (float)FlightSimUtils.ConvertMetersPerSecondToMPH(groundspeedValue);
                }
            }
            stringBuilder.Clear();
            // Ground speed is floored the same way as TAS.
            stringBuilder.AppendDecimal((long)(int)Math.Floor(groundspeedValue));
            var gsValueBounds = new Rectangle(asBounds.X, asBounds.Bottom - 29, asBounds.Width, 29);
            rc.DrawRectangle(gsValueBounds.X, gsValueBounds.Y, gsValueBounds.Width, gsValueBounds.Height, Color.Black, Color.White, 1, 0, 0, 10, 10);
            gsValueBounds.Width -= 2;

            rc.DrawString("GS", gsValueBounds.X + 2, gsValueBounds.Y, gsValueBounds.Width, gsValueBounds.Height, fontDejaVuSansCondensedBold12, Color.LightGray, TextFormatFlags.Middle | TextFormatFlags.Left);
            var speedUnitLabelWidth2 = rc.MeasureString(fontDejaVuSansCondensedBold8, speedUnitLabel);
            rc.DrawString(stringBuilder, gsValueBounds.X, gsValueBounds.Y, gsValueBounds.Width - speedUnitLabelWidth2.X, gsValueBounds.Height, fontDejaVuSansCondensedBold14, Color.Magenta, TextFormatFlags.Middle | TextFormatFlags.Right);
            rc.DrawString(speedUnitLabel, gsValueBounds.Right - speedUnitLabelWidth2.X, gsValueBounds.Y, speedUnitLabelWidth2.X, gsValueBounds.Height - 6, fontDejaVuSansCondensedBold8, Color.Magenta, TextFormatFlags.Bottom | TextFormatFlags.Left);

            // The tape is clipped between the 29 px TAS box and the 29 px GS box, so bands and
            // ticks never cover them.
            asBounds = new Rectangle(asBounds.X, asBounds.Y + 29, asBounds.Width, asBounds.Height - 58);
            // This clip stays in place until the last Pop of the method.
            rc.PushClip(asBounds);

            // Speed bands
            if (mmoState != StateHandle.Invalid)
            {
                float mmo = 0;
                float vs = 0;
                float vs0 = 0;
                float vno = 0;
                float vmo = 0;
                float bestGlide = 0;
                float vfe = 0;
                float vx = 0;
                float vy = 0;
                // Only mmoState was checked; Update resolves all nine together.
                StateManager.GetValue(mmoState, out mmo);
                StateManager.GetValue(vmoState, out vmo);
                StateManager.GetValue(vsState, out vs);
                StateManager.GetValue(vs0State, out vs0);
                StateManager.GetValue(vnoState, out vno);
                StateManager.GetValue(bestglideState, out bestGlide);
                StateManager.GetValue(vfeState, out vfe);
                StateManager.GetValue(vxState, out vx);
                StateManager.GetValue(vyState, out vy);
                // Converted only for mph; in knots the values are used as read.
                ConvertToCurrentSpeedUnits(ref mmo, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vmo, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vs, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vs0, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vno, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref bestGlide, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vfe, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vx, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vy, state.SpeedUnits);

                Color normalBandColor = new Color(66, 182, 73);
                Color cautionBandColor = Color.Yellow;

                // The red stall band runs from the fixed 20 floor up to vs0. The limits below are
                // converted to the displayed unit first, so they line up with the tape.
                float stallBandBottom = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, 20);
                // Example: with vs0 at 45 kt, the red band covers 20 to 45 along the tape's right
                // 7 px.
                float stallBandTop = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, vs0);
                rc.BeginPath();
                rc.AddRectangle(asBounds.Right - 7, stallBandTop, 7, stallBandBottom - stallBandTop);
                rc.Fill(Color.Red);
                rc.ClosePath(false);

                // Green band from vs to vno, 10 px wide.
                float normalBandBottom = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, vs);
                float normalBandTop = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, vno);
                rc.BeginPath();
                rc.AddRectangle(asBounds.Right - 10, normalBandTop, 10, normalBandBottom - normalBandTop);
                rc.Fill(normalBandColor);

                float cautionBandBottom = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, vno);
                // Yellow band from vno to vmo.
                float cautionBandTop = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, vmo);
                rc.BeginPath();
                rc.AddRectangle(asBounds.Right - 10, cautionBandTop, 10, cautionBandBottom - cautionBandTop);
                rc.Fill(cautionBandColor);

                float overspeedBandBottom = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, vmo);
                // The overspeed band is drawn up to a fixed 500, which is well past any window the
                // tape can show, so it reaches the top edge.
                float overspeedBandTop = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, 500);
                rc.BeginPath();
                rc.AddRectangle(asBounds.Right - 10, overspeedBandTop, 10, overspeedBandBottom - overspeedBandTop);
                rc.Fill(Color.Red);

                // White flap band from vs0 to vfe.
                float flapBandBottom = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, vs0);
                float flapBandTop = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, vfe);
                rc.BeginPath();
                // The flap band is 4 px wide at the inner edge of the 10 px column, so the green
                // and caution bands stay visible beside it.
                rc.AddRectangle(asBounds.Right - 10, flapBandTop, 4, flapBandBottom - flapBandTop);
                rc.Fill(Color.White);
            }

            Vector2 asValueMarkerPosition = Vector2.Zero;
            Vector2 asValueMarkerPosition2 = Vector2.Zero;

            rc.BeginPath();
            // Starts at 0 or above, so no negative ticks are generated.
            double start = Math.Max(0, asStartUnit);
            for (double i = start; i <= asDisplayDataMax; i += asLargeUnitSize)
            {
                float markerLength = 8;
                bool drawLabel = false;
                // Every 10 gets a long labelled tick, and the 5s between get short ones.
                if (i % 10 == 0)
                {
                    markerLength = 12;
                    drawLabel = true;
                }

                // Ticks below the tape floor are not drawn. The loop still runs from start so that
                // later values stay multiples of 5.
                if (i < minimumValue)
                {
                    continue;
                }

                if (i >= asDisplayDataMin && i <= asDisplayDataMax)
                {
                    float markerYPosition = InstrumentUtils.ToControl(asDisplayDataMin, asDisplayDataMax, ref asBounds, i);
                    asValueMarkerPosition.X = asBounds.Right - markerLength;
                    asValueMarkerPosition.Y = markerYPosition;
                    asValueMarkerPosition2.X = asBounds.Right;
                    asValueMarkerPosition2.Y = markerYPosition;

                    rc.MoveTo(asValueMarkerPosition.X, asValueMarkerPosition.Y);
                    rc.LineTo(asValueMarkerPosition2.X, asValueMarkerPosition2.Y);

                    if (drawLabel)
                    {
                        stringBuilder.Clear();
                        stringBuilder.AppendDecimal((long)i);
                        // The label box ends 15 px left of where the tick starts.
                        var asValueTextBounds = new Rectangle(asBounds.X, (int)asValueMarkerPosition.Y - 10, (int)(asBounds.Width - markerLength - 15), 20);
                        rc.DrawString(stringBuilder, ref asValueTextBounds, font18, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Right);
                    }
                }
            }
            rc.Stroke(Color.White, 1);
            rc.ClosePath(false);

            // A zero translation, so the readout backing is drawn in tape coordinates.
            rc.PushTranslation(0, 0);

            // A box for the tens and higher digits, a taller one for the ones digit so
            // neighbouring rows show, and a triangle pointing right toward the tape's ticks.
            rc.FillRectangle(asBounds.X + 10, asBounds.Center.Y - 18, 55, 37, Color.Black, 3);
            rc.FillRectangle(asBounds.X + 63, asBounds.Center.Y - 36, 19, 72, Color.Black, 3);

            rc.BeginPath();
            rc.AddTriangle(asBounds.X + 82, asBounds.Center.Y - 8, asBounds.X + 91, asBounds.Center.Y, asBounds.X + 82, asBounds.Center.Y + 8);
            rc.Fill(Color.Black);

            rc.Pop();

            int altFont = fontDejaVuSansCondensedBold18;
            Vector2 altFontNumberSize = rc.MeasureString(altFont, "0");

            var altBounds = new Rectangle(asBounds.X + 10, asBounds.Center.Y - 18, 55, 37);
            var alt2Bounds = new Rectangle(asBounds.X + 63, asBounds.Center.Y - 36, 19, 72);

            // Starts false and is set by the checks below, as in RenderAltimeter.
            bool altLast = false;
            rc.PushClip(alt2Bounds);
            {
                // The ones digit rolls continuously. At 87.4 kt currentValue is 87 and the reel is
                // offset 0.4 of a row.
                float currentValue = (float)Math.Floor(airspeedValue / 1.0f);
                var floating = (airspeedValue / 1.0f) - currentValue;
                // The ones reel fills its 19 px box; each higher digit column is one box width
                // further left.
                var altBounds2 = new Rectangle(alt2Bounds.X - (int)(0 * altFontNumberSize.X), (int)(altBounds.Center.Y - altFontNumberSize.Y * 0.5f), alt2Bounds.Width, (int)altFontNumberSize.Y);
                // airspeedValue was clamped up to minimumValue, so equality means the aircraft is
                // at or below the tape floor. A dash is shown instead of a stale digit.
                if (airspeedValue <= minimumValue)
                {
                    // The dash replaces the ones digit while the speed sits at the floor.
                    rc.DrawString("-", altBounds2.X, altBounds2.Y, altBounds2.Width, altBounds2.Height, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
                }
                else
                {
                    RenderReelNumber(rc, currentValue, floating, altFontNumberSize, altBounds2, altLast, font18);
                }
            }
            rc.Pop();

            rc.PushClip(altBounds);
            {
                float currentValue = (float)Math.Floor(airspeedValue / 10.0f);
                var floating = (airspeedValue / 10.0f) - currentValue;
                // The tens digit rolls only during the last 1 kt of each ten. At 89.5 floating is
                // 0.95, which becomes 1 - 0.05/0.1 = 0.5.
                if (floating >= 0.9f)
                {
                    floating = 1 - (1f - floating) / 0.1f;
                }
                else
                {
                    floating = 0;
                }

                if (airspeedValue < 10)
                {
                    altLast = true;
                }

                var altBounds2 = new Rectangle(alt2Bounds.X - alt2Bounds.Width, (int)(altBounds.Center.Y - altFontNumberSize.Y * 0.5f), alt2Bounds.Width, (int)altFontNumberSize.Y);
                // At the floor, the tens place shows a dash as well.
                if (airspeedValue <= minimumValue)
                {
                    rc.DrawString("-", altBounds2.X, altBounds2.Y, altBounds2.Width, altBounds2.Height, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
                }
                else
                {
                    RenderReelNumber(rc, currentValue, floating, altFontNumberSize, altBounds2, altLast, font18);
                }
            }
            rc.Pop();

            rc.PushClip(altBounds);
            {
                float currentValue = (float)Math.Floor(airspeedValue / 100.0f);
                var floating = (airspeedValue / 100.0f) - currentValue;
                // The hundreds window is 1% of 100, which is again the last 1 kt, so tens and
                // hundreds turn over together.
                if (floating >= 0.99f)
                {
                    floating = 1 - (1f - floating) / 0.01f;
                }
                else
                {
                    floating = 0;
                }

                // Below 100 the hundreds digit is blank, so 87 kt shows only 8 and 7.
                if (airspeedValue < 100f)
                {
                    altLast = true;
                }

                var altBounds2 = new Rectangle(alt2Bounds.X - 2 * alt2Bounds.Width, (int)(altBounds.Center.Y - altFontNumberSize.Y * 0.5f), alt2Bounds.Width, (int)altFontNumberSize.Y);
                RenderReelNumber(rc, currentValue, floating, altFontNumberSize, altBounds2, altLast, font18);
            }
            rc.Pop();

            rc.PushClip(altBounds);
            {
                float currentValue = (float)Math.Floor(airspeedValue / 1000.0f);
                var floating = (airspeedValue / 1000.0f) - currentValue;
                // The thousands window is 0.1% of 1000, the same final 1 kt as the lower digits.
                if (floating >= 0.999f)
                {
                    floating = 1 - (1f - floating) / 0.001f;
                }
                else
                {
                    floating = 0;
                }

                if (airspeedValue < 1000f)
                {
                    altLast = true;
                }

                var altBounds2 = new Rectangle(alt2Bounds.X - 3 * alt2Bounds.Width, (int)(altBounds.Center.Y - altFontNumberSize.Y * 0.5f), alt2Bounds.Width, (int)altFontNumberSize.Y);
                RenderReelNumber(rc, currentValue, floating, altFontNumberSize, altBounds2, altLast, font18);
            }
            rc.Pop();

            // Pops the tape clip pushed before the bands.
            rc.Pop();
        }

        /// <summary>
        /// Converts a configuration speed in place for the current display unit.
        /// </summary>
        private static void ConvertToCurrentSpeedUnits(ref float speed, SpeedUnits speedUnits)
        {
            // Configuration speeds are taken as knots. Only the mph display needs a conversion,
            // which goes through metres per second.
            if (speedUnits == SpeedUnits.MilesPerHour)
            {
                speed = (float)FlightSimUtils.ConvertMetersPerSecondToMPH(FlightSimUtils.ConvertKnotsToMetersPerSecond(speed));
            }
        }

        /// <summary>
        /// The same reel as RenderReelNumber, always in the 22 pt font.
        /// </summary>
        private static void RenderNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
            int startMarker = -3;
            if (reelStart)
            {
                startMarker = 1;
            }
            for (int i = startMarker; i < 3; i++)
            {
                double currentUnit = unit + i;
                // Same wrap into 0..9 as RenderReelNumber: a negative remainder has 10 added.
                currentUnit = currentUnit % 10;
                if (currentUnit < 0)
                {
                    currentUnit = 10 + currentUnit;
                }

                rc.DrawString(currentUnit.ToString(), numberBounds.X, (numberBounds.Center.Y - size.Y * 0.5f) - (i * size.Y) + (size.Y * floating), (int)(numberBounds.Width), (int)(size.Y), fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
            }
        }

        #endregion

        #region Attitude

        /// <summary>
        /// Draws the fixed aircraft symbol over the attitude centre: a roll reference bar on each
        /// side and a two-wing chevron below the centre. Each wing and bar is split into a yellow
        /// half and a darker half with a black outline.
        /// </summary>
        private static void DrawAttituReference(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle attitudeIndicatorBounds)
        {
            Vector2 attitudeIndicatorCenter = new Vector2(attitudeIndicatorBounds.Center.X, attitudeIndicatorBounds.Y + 200);

            rc.PushTranslation(attitudeIndicatorCenter.X, attitudeIndicatorCenter.Y);
            // A scale of 1 leaves the size unchanged; it is popped with the translation at the
            // end.
            rc.PushScale(1, 1);

            Color rollCalibrationColor = new Color(127, 128, 51);

            int rollCalibrationSize = 33;
            int attitudeRollCalibrationStart = 132;
            int attitudeRollCalibrationPoint = 128;
            int wingOuterOffset = 85;
            int wingMiddleOffset = 65;
            int wingInnerOffset = 50;

            rc.BeginPath();
            // The right bar runs from x 132 to 165 with its point at x 128; the yellow half is
            // above the centre line and the darker half below.
            rc.AddRectangle(attitudeRollCalibrationStart, -5, rollCalibrationSize, 5);
            rc.AddTriangle(attitudeRollCalibrationPoint, 0, attitudeRollCalibrationStart, -5, attitudeRollCalibrationStart, 0);
            rc.Fill(Color.Yellow);
            rc.ClosePath(false);

            rc.BeginPath();
            rc.AddRectangle(132, 0, rollCalibrationSize, 5);
            rc.AddTriangle(attitudeRollCalibrationPoint, 0, attitudeRollCalibrationStart, 0, attitudeRollCalibrationStart, 5);
            rc.Fill(rollCalibrationColor);
            rc.ClosePath(false);

            rc.BeginPath();
            rc.MoveTo(attitudeRollCalibrationPoint, 0);
            rc.LineTo(attitudeRollCalibrationStart, -5);
            rc.LineTo(attitudeRollCalibrationStart + rollCalibrationSize, -5);
            rc.LineTo(attitudeRollCalibrationStart + rollCalibrationSize, 5);
            rc.LineTo(attitudeRollCalibrationStart, 5);
            rc.LineTo(attitudeRollCalibrationPoint, 0);
            rc.Stroke(Color.Black, 1);
            rc.ClosePath(false);

            rc.BeginPath();
            // The left bar mirrors the right one with negated x.
            rc.AddRectangle(-attitudeRollCalibrationStart - rollCalibrationSize, -5, rollCalibrationSize, 5);
            rc.AddTriangle(-attitudeRollCalibrationPoint, 0, -attitudeRollCalibrationStart, 0, -attitudeRollCalibrationStart, -5);
            rc.Fill(Color.Yellow);
            rc.ClosePath(false);

            rc.BeginPath();
            rc.AddRectangle(-attitudeRollCalibrationStart - rollCalibrationSize, 0, rollCalibrationSize, 5);
            rc.AddTriangle(-attitudeRollCalibrationPoint, 0, -attitudeRollCalibrationStart, 5, -attitudeRollCalibrationStart, 0);
            rc.Fill(rollCalibrationColor);
            rc.ClosePath(false);

            rc.BeginPath();
            rc.MoveTo(-attitudeRollCalibrationPoint, 0);
            rc.LineTo(-attitudeRollCalibrationStart, -5);
            rc.LineTo(-attitudeRollCalibrationStart - rollCalibrationSize, -5);
            rc.LineTo(-attitudeRollCalibrationStart - rollCalibrationSize, 5);
            rc.LineTo(-attitudeRollCalibrationStart, 5);
            rc.LineTo(-attitudeRollCalibrationPoint, 0);
            rc.Stroke(Color.Black, 1);
            rc.ClosePath(false);

            rc.BeginPath();
            // Right wing: a triangle from the centre down to y 35, yellow on its outer part and
            // darker on its inner part.
            rc.AddTriangle(0, 0, wingOuterOffset, 35, wingMiddleOffset, 35);
            rc.Fill(Color.Yellow);

            rc.BeginPath();
            rc.AddTriangle(0, 0, wingMiddleOffset, 35, wingInnerOffset, 35);
            rc.Fill(new Color(127, 128, 51));
            rc.ClosePath(false);

            rc.BeginPath();
            rc.MoveTo(0, 0);
            rc.LineTo(wingOuterOffset, 35);
            rc.LineTo(wingInnerOffset, 35);
            rc.LineTo(0, 0);
            rc.Stroke(Color.Black, 1);
            rc.ClosePath(false);

            rc.BeginPath();
            // The left wing mirrors the right one with negated x.
            rc.AddTriangle(0, 0, -wingMiddleOffset, 35, -wingOuterOffset, 35);
            rc.Fill(Color.Yellow);

            rc.BeginPath();
            rc.AddTriangle(0, 0, -wingInnerOffset, 35, -wingMiddleOffset, 35);
            rc.Fill(new Color(127, 128, 51));
            rc.ClosePath(false);

            rc.BeginPath();
            rc.MoveTo(0, 0);
            rc.LineTo(-wingOuterOffset, 35);
            rc.LineTo(-wingInnerOffset, 35);
            rc.LineTo(0, 0);
            rc.Stroke(Color.Black, 1);
            rc.ClosePath(false);

            rc.Pop();
            rc.Pop();
        }

        /// <summary>
        /// Draws the sky, ground, horizon and pitch ladder, shifted for pitch and turned for roll,
        /// then the roll arc with its rotating pointer and ticks, and finally the fixed index
        /// triangle.
        /// </summary>
        private static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            float roll = 0;
            if (bankState != StateHandle.Invalid)
            {
                // Bank and pitch are read in radians.
                StateManager.GetValue(bankState, out roll);
            }

            float pitch = 0;
            if (pitchState != StateHandle.Invalid)
            {
                StateManager.GetValue(pitchState, out pitch);
            }

            float pitchIndicatorOffset = 0;

            float pitchDeg = MathHelper.ToDegrees(pitch);
            // The centre is 200 px below the panel top, the same point that DrawMainScreen and
            // DrawAttituReference use.
            Vector2 attitudeIndicatorCenter = new Vector2(bounds.Center.X, bounds.Y + 200);

            float scaleModifier = 16.5f;

            // Pitch scale of (height / 2) / 16.5 px per degree; with a 684 px panel that is about
            // 20.7 px per degree.
            pitchIndicatorOffset += (-pitchDeg) * (bounds.Height / 2f) / scaleModifier;
            // Shifts by the pitch offset, undoes it, rolls, and reapplies it, so the sky and
            // ground rotate about the fixed indicator centre while staying displaced for pitch.
            // Four pushes here, four pops after the ladder.
            rc.PushTranslation(attitudeIndicatorCenter.X, attitudeIndicatorCenter.Y - pitchIndicatorOffset);
            rc.PushTranslation(0, pitchIndicatorOffset);
            rc.PushRotation(-roll);
            rc.PushTranslation(0, -pitchIndicatorOffset);

            // Sky above the horizon and ground below, each 1500 px wide and 1500 px deep.
            rc.FillRectangle(-750, -1500, 1500, 1500, new Color(69, 96, 172));
            rc.FillRectangle(-750, 0, 1500, 1500, new Color(156, 86, 39));

            // The horizon line is 2048 px long and centred on the indicator.
            rc.DrawLine(new Vector2(-1024, 0), new Vector2(1024, 0), Color.White, 2f);

            float offset = bounds.Height / 2f / 30f * 2.5f;

            float markersOffset = 120;
            // Steps of 2.5° from -90 to 90; 0 is the horizon line and gets no ladder mark.
            for (float i = -90; i <= 90; i += 2.5f)
            {
                if (i != 0)
                {
                    int markerWidth = 18;
                    bool text = false;

                    // Example: 10 gets a 38 px labelled line and 7.5 a 27 px line.
                    if (i % 5 == 0)
                    {
                        markerWidth = 38;
                        text = true;
                    }
                    else if (i % 2.5 == 0)
                    {
                        markerWidth = 27;
                    }

                    // Ladder lines fade with distance from the current pitch and are skipped
                    // beyond about 7°, where opacity falls to 0.1.
                    float opacity = 0.5f + (1 - Math.Abs(i - pitchDeg) / 5f);

                    if (opacity > 0.1f)
                    {
                        // Uses the same pixels per degree as the pitch shift, so the ladder line
                        // for the current pitch lands on the centre.
                        markersOffset = -(i * (bounds.Height / 2f / scaleModifier));

                        rc.PushOpacity(opacity);
                        rc.BeginPath();
                        rc.MoveTo(0 - markerWidth / 2, markersOffset);
                        rc.LineTo(markerWidth / 2, markersOffset);
                        rc.Stroke(Color.White, 2);
                        rc.ClosePath(false);

                        if (text)
                        {
                            stringBuilder.Clear();
                            stringBuilder.AppendDecimal((int)Math.Abs(i));
                            // Labels on both sides show absolute values, so -10 and 10 read the
                            // same.
                            rc.DrawString(stringBuilder, -120, (int)markersOffset - 10, 120 - markerWidth - 8, 20, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.Middle | TextFormatFlags.Right);
                            rc.DrawString(stringBuilder, markerWidth + 8, markersOffset - 10, 120, 20, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.Middle | TextFormatFlags.Left);
                        }
                        rc.Pop();
                    }

                    markersOffset += offset;
                }
            }

            // Four pops undo the three translations and the roll pushed before the sky.
            rc.Pop();
            rc.Pop();
            rc.Pop();
            rc.Pop();

            int indicatorHeight = 13;
            int indicatorSize = 128;

            rc.PushTranslation(attitudeIndicatorCenter.X, attitudeIndicatorCenter.Y);
            rc.PushRotation(-roll);
            rc.PushTranslation(0, 0);
            // The roll arc runs from 210° to 330°, the upper 120° of the circle, and turns with
            // the bank.
            rc.DrawCircle(0, 0, indicatorSize, Color.White, 1.5f, 210, 330);
            rc.BeginPath();
            // The rotating pointer sits on the arc at the top and points down onto it.
            rc.AddTriangle(0, -indicatorSize, -6, -indicatorSize - indicatorHeight, 6, -indicatorSize - indicatorHeight);
            rc.Fill(Color.White);

            float centerX = 0;
            float centerY = 0;
            rc.BeginPath();
            for (int i = 0; i < degrees.Length; i++)
            {
                // Adding 270 puts 0° at the top of the arc. Entries 0, 2, 7 and 9 are ±60 and ±30
                // and get the long 20 px ticks.
                float deg = degrees[i] + 270;
                int length = 10;
                if (i == 0 || i == 2 || i == 7 || i == 9)
                {
                    length = 20;
                }
                float radian = MathHelper.ToRadians(deg);

                // Cos and Sin of the angle give the unit direction; ticks run outward from the 128
                // px arc by 10 or 20 px.
                double x = Math.Cos(radian);
                double y = Math.Sin(radian);

                float markerStartX = (float)(centerX + x * indicatorSize);
                float markerStartY = (float)(centerY + y * indicatorSize);

                float markerEndX = (float)(centerX + x * (indicatorSize + length));
                float markerEndY = (float)(centerY + y * (indicatorSize + length));

                rc.MoveTo(markerStartX, markerStartY);
                rc.LineTo(markerEndX, markerEndY);
            }
            rc.Stroke(Color.White, 1.5f);

            rc.Pop();
            rc.Pop();
            rc.Pop();

            rc.BeginPath();
            // The fixed index triangle lies outside the rotation and points up, from just inside
            // the arc.
            rc.AddTriangle(attitudeIndicatorCenter.X, attitudeIndicatorCenter.Y - indicatorSize, attitudeIndicatorCenter.X + 6, attitudeIndicatorCenter.Y + indicatorHeight - indicatorSize, attitudeIndicatorCenter.X - 6, attitudeIndicatorCenter.Y + indicatorHeight - indicatorSize);
            rc.Fill(Color.White);
        }

        /// <summary>
        /// Draws one digit column of a rolling readout, shifted by floating of a row, inside the
        /// clip the caller pushed.
        /// </summary>
        private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
            // Draws rows unit-3..unit+2 around the centre. With reelStart only unit+1 and unit+2
            // are drawn, so the current digit (a leading zero) is blank while the next digit can
            // still roll into view.
            int startMarker = -3;
            if (reelStart)
            {
                startMarker = 1;
            }
            for (int i = startMarker; i < 3; i++)
            {
                double currentUnit = unit + i;
                // The % operator can return a negative value, so it is wrapped back into 0..9. For
                // unit 0 and i = -1: -1 % 10 = -1, and adding 10 gives 9.
                currentUnit = currentUnit % 10;
                if (currentUnit < 0)
                {
                    currentUnit = 10 + currentUnit;
                }

                // Row i sits i rows above the centre and floating moves the column down, so at
                // floating 1 the next digit reaches the centre.
                rc.DrawString(currentUnit.ToString(), numberBounds.X, (numberBounds.Center.Y - size.Y * 0.5f) - (i * size.Y) + (size.Y * floating), (int)(numberBounds.Width), (int)(size.Y), font, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
            }
        }

        /// <summary>
        /// Draws the last-two-digits reel of the altitude readout in 20-unit rows, shifted by
        /// floating of a row, inside the caller's clip.
        /// </summary>
        private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
            int startMarker = 0;

            // Rounds to the nearest 20 and backs off three rows, giving six labels 20 apart with
            // the current one fourth. For unit 1240 the labels run 1180..1280, shown as 80, 00,
            // 20, 40, 60, 80.
            startMarker = ((int)Math.Round(unit / 20.0f, MidpointRounding.AwayFromZero)) * 20 - 60;
            // Starting at -3 and adding 1 per row places row index 3 (the current value) on the
            // centre line; floating then slides the whole column.
            float floatingStart = -3;

            for (int i = startMarker; i < startMarker + 120; i += 20)
            {
                int currentUnit = i;
                // Keeps the last two digits, so 1280 gives 80.
                currentUnit = currentUnit % 100;
                // The first, lowest row sits three rows below the centre, and each following row
                // is one row higher.
                Rectangle numberBounds2 = new Rectangle(numberBounds.X, (int)(numberBounds.Center.Y - size.Y * 0.5f - floatingStart * size.Y + size.Y * floating), numberBounds.Width, (int)(size.Y));
                stringBuilder.Clear();
                // Padded to two digits, so 0 shows as 00.
                stringBuilder.AppendDecimal((int)currentUnit, 2);
                // The % operator keeps the sign in C#, so below zero the remainder is negative.
                // Those rows are left blank instead of being drawn as "-20".
                if (currentUnit >= 0)
                {
                    rc.DrawString(stringBuilder, numberBounds2.X, numberBounds2.Y, numberBounds2.Width, numberBounds2.Height, fontDejaVuSansCondensedBold18, Color.White, TextFormatFlags.Middle | TextFormatFlags.Center);
                }
                floatingStart += 1;
            }
        }
        #endregion

        #region Button

        /// <summary>
        /// Gradient texture behind the bars, loaded in DrawMainScreen and shared by every
        /// instrument.
        /// </summary>
        private static Texture2D buttonBackground = null;

        #endregion
    }
}
