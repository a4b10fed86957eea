/*
 * Drives a cockpit navigation display, one instance per slot in a fixed array of State records
 * that holds each instance's registered keys, power inputs and boot progress. Create registers the
 * per-instance keys and resolves the voltage and amp-draw handles of its inputs. Update runs each
 * frame: it resolves the aircraft-wide handles and fonts shared by all instances on first use,
 * decides power from input voltage, shows a timed splash and then draws the map, corner readouts,
 * compass and surrounding button bars. EndUpdate then adds the instance's current draw onto each
 * input. Destroy unregisters two keys and clears the shared handles, so the next Update looks them
 * up again.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class GarminGNX375
    {

        #region IDENTFIERS

        /// <summary>
        /// These handles are static and shared by every instance. They start Invalid, are looked up
        /// by name in the block of Update keyed on magneticDeviationState, and are reset to Invalid
        /// by Destroy.
        /// </summary>
        static StateHandle courseState = StateHandle.Invalid;
        static StateHandle headingState = StateHandle.Invalid;
        static StateHandle latitudeState = StateHandle.Invalid, longitudeState = StateHandle.Invalid;
        static StateHandle magneticDeviationState = StateHandle.Invalid;
        static StateHandle groundspeedState = StateHandle.Invalid;
        static StateHandle gpsDistanceToNextState = StateHandle.Invalid;
        static StateHandle gpsDesiredTrackState = StateHandle.Invalid;
        static StateHandle gpsCrossTrackDistanceState = StateHandle.Invalid;
        static StateHandle gpsNameState = StateHandle.Invalid;
        static StateHandle gpsBearingState = StateHandle.Invalid;
        static StateHandle gpsLatitudeState = StateHandle.Invalid;
        static StateHandle gpsLongitudeState = StateHandle.Invalid;
        static StateHandle gpsAltitudeState = StateHandle.Invalid;
        static StateHandle gpsETEToNextState = StateHandle.Invalid;
        /// <summary>
        /// Each two-element array holds one handle per nav receiver: index 0 is looked up under the
        /// path ending in 1, index 1 under the path ending in 2.
        /// </summary>
        static StateHandle[] navNameState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navBearingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navGlideslopeAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navLocalizerAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navCourseState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navLatitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navLongitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navAltitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navDistanceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] bearingDifferenceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navBearingToState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navTunedState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navHasLocalizerState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navHasGlideSlopeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle[] navFrequencyState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        static StateHandle selectedNavSource = StateHandle.Invalid;
        static StateHandle flightplanUpdateTimeState = StateHandle.Invalid;
        static StateHandle flightPlanRouteState = StateHandle.Invalid;
        static StateHandle flightPlanCoordinates = StateHandle.Invalid;
        static StateHandle flightPlanNextWptNameState = StateHandle.Invalid;
        static StateHandle flightPlanNextWptIndexState = StateHandle.Invalid;
        static StateHandle windVelocityState = StateHandle.Invalid;
        static StateHandle windDirectionState = StateHandle.Invalid;
        static StateHandle mainBusVoltageState = StateHandle.Invalid;
        static StateHandle essentialBusVoltageState = StateHandle.Invalid;

        const int DisplayModePFD = 0;
        const int DisplayModeMFD = 1;

        /// <summary>
        /// One map renderer serves all instances, so Destroy on any instance also destroys the map
        /// for the others.
        /// </summary>
        static GarminMap garminMap = new GarminMap();

        #endregion

        /// <summary>
        /// Per-instance record stored by value in the states array. Methods take it by ref so their
        /// writes land in the array slot, not in a copy. Several fields are overwritten from
        /// registered keys at the top of each Update, so a value set here lasts only until the next
        /// frame unless it is written back to its key.
        /// </summary>
        struct State
        {
            public string Name;
            public bool IsOn;
            public bool IsBooted;
            /// <summary>
            /// Seconds since power came on, counted only here. CheckPowerStatus zeroes it when
            /// power returns and sets it to float.MaxValue once booted, which keeps Update past
            /// both the splash and boot thresholds.
            /// </summary>
            public double BootTime;
            /// <summary>
            /// Passed by reference into the map renderer each frame, so whatever that renderer
            /// stores here persists for this instance between frames.
            /// </summary>
            public long LastFPLUpdateTime;
            /// <summary>
            /// Read from the map_range key each frame (registered as 10) and passed by reference to
            /// the map renderer.
            /// </summary>
            public int Range;

            //Electrical
            public StateHandle[] InputVoltageHandle;
            /// <summary>
            /// Parallel to InputVoltageHandle: both hold one entry per input name given to Create,
            /// in the same order.
            /// </summary>
            public StateHandle[] InputAmpDrawHandle;

            //Mechanical
            public NavSource[] BearingPointers;

            //Electrical
            public float AmpDraw;
            /// <summary>
            /// Highest voltage among the inputs at the last power check, not their sum.
            /// </summary>
            public float Voltage;

            //UI
            public bool ShowEnginePanel;
            public string MFDPath;
            public StateHandle MFDHandle;

            public int Mode;
            public NavSource NavSource;
            public int NavIndex;

            /// <summary>
            /// Handles for keys registered under the instance name in Create. Update reads on,
            /// isbooted, display_mode, map_range and mfd_path through them each frame.
            /// </summary>
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle MapRangeState;
            public StateHandle MFDPathState;
            public StateHandle DisplayModeState;
            public StateHandle BootTimeState;

            /// <summary>
            /// Copied from the aircraft magnetic variation key each frame while that handle is
            /// valid, then handed by reference to the map renderer.
            /// </summary>
            internal float MagneticDeviation;
            /// <summary>
            /// Handle of the page key. Its integer value picks which of the three tabs in the
            /// bottom right bar is highlighted.
            /// </summary>
            public StateHandle Page;
        }

        enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// Indexed by the integer value of an InstrumentHandle, so every handle used with this
        /// class must be below 2048. An unused slot holds default values with null arrays.
        /// </summary>
        static State[] states = new State[2048];

        static Texture2D logo;
        /// <summary>
        /// One builder shared by every drawing method. Each use clears it first, so text from a
        /// previous label does not carry into the next.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Unregisters only the on and isbooted keys of this instance, then puts the shared handles
        /// back to Invalid. Because the lookup block in Update is keyed on magneticDeviationState,
        /// the next Update of any instance looks them all up again.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");

            magneticDeviationState = StateHandle.Invalid;
            headingState = StateHandle.Invalid;
            latitudeState = StateHandle.Invalid;
            longitudeState = StateHandle.Invalid;
            courseState = StateHandle.Invalid;
            groundspeedState = StateHandle.Invalid;
            gpsDistanceToNextState = StateHandle.Invalid;
            gpsDesiredTrackState = StateHandle.Invalid;
            gpsCrossTrackDistanceState = StateHandle.Invalid;
            gpsNameState = StateHandle.Invalid;
            gpsBearingState = StateHandle.Invalid;
            gpsLatitudeState = StateHandle.Invalid;
            gpsLongitudeState = StateHandle.Invalid;
            gpsAltitudeState = StateHandle.Invalid;
            gpsETEToNextState = StateHandle.Invalid;
            navNameState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navBearingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navGlideslopeAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navLocalizerAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navCourseState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navLatitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navLongitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navAltitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navDistanceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navTunedState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            bearingDifferenceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navBearingToState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navHasLocalizerState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navHasGlideSlopeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            windVelocityState = StateHandle.Invalid;
            windDirectionState = StateHandle.Invalid;

            // The map renderer is static, so this affects every instance, not just the one being
            // destroyed.
            garminMap.Destroy();
        }

        /// <summary>
        /// Must run before the first Update or EndUpdate for the handle. It fills the slot's key
        /// handles and allocates the input handle arrays whose Length both later methods read.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            // Registered defaults: off, not booted, range 10, empty MFD path, display mode 0, boot
            // time 0.0 and page 0.
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].MapRangeState = StateManager.Register(name + "/map_range", 10);
            states[(int)handle].MFDPathState = StateManager.Register(name + "/mfd_path", string.Empty);
            states[(int)handle].DisplayModeState = StateManager.Register(name + "/display_mode", 0);
            states[(int)handle].BootTimeState = StateManager.Register(name + "/boot_time", 0.0);
            states[(int)handle].Page = StateManager.Register(name + "/page", 0);
            // Bearing pointers start on the first and second nav receivers.
            states[(int)handle].BearingPointers = new NavSource[2] { NavSource.NAV1, NavSource.NAV2 };
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            // Each input name yields two handles, the name plus /voltage and the name plus
            // /amp_draw. With an empty inputs array both arrays are empty, the voltage check then
            // sees 0, and the unit never powers.
            for (var i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        /// <summary>
        /// Font ids from the rendering context. All are 0 until the first Update loads them, and
        /// the 6-point id doubles as the loaded flag.
        /// </summary>
        static int fontDejaVuSansCondensedBold6 = 0, fontDejaVuSansCondensedBold7 = 0, fontDejaVuSansCondensedBold8 = 0, fontDejaVuSansCondensedBold10 = 0, fontDejaVuSansCondensedBold11 = 0,
            fontDejaVuSansCondensedBold12 = 0, fontDejaVuSansCondensedBold13 = 0, fontDejaVuSansCondensedBold14 = 0, fontDejaVuSansCondensedBold16 = 0, fontDejaVuSansCondensedBold18 = 0,
            fontDejaVuSansCondensedBold22 = 0, fontRenleLix14 = 0, fontRenleLix28 = 0, fontRenleLix34 = 0;

        /// <summary>
        /// Set in the same block as the fonts, so they hold default color values until the first
        /// Update has run.
        /// </summary>
        static Color buttonFillColor, buttonStrokeColor;
        /// <summary>
        /// Per-frame entry point. It refreshes the slot from its keys and settles power. It then
        /// returns with nothing drawn when unpowered, draws the splash during the first 7 seconds,
        /// or draws the main screen.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // The lookup of all shared handles runs while magneticDeviationState is Invalid. That
            // holds on the first call, after Destroy, and on every call where the magnetic
            // variation key still resolves to Invalid.
            if (magneticDeviationState == StateHandle.Invalid)
            {
                magneticDeviationState = StateManager.GetHandle("aircraft/0/magnetic_variation");
                courseState = StateManager.GetHandle("aircraft/0/course");
                headingState = StateManager.GetHandle("aircraft/0/heading_magnetic");
                latitudeState = StateManager.GetHandle("aircraft/0/latitude");
                longitudeState = StateManager.GetHandle("aircraft/0/longitude");
                groundspeedState = StateManager.GetHandle("aircraft/0/groundspeed");
                mainBusVoltageState = StateManager.GetHandle("aircraft/0/systems/electrical_breaker/warn_breaker/voltage");
                essentialBusVoltageState = StateManager.GetHandle("aircraft/0/systems/electrical_breaker/nav1_eng_breaker/voltage");
                gpsDesiredTrackState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/desired_track");
                gpsCrossTrackDistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/xtrack_distance");
                gpsNameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/next_waypoint_name");
                gpsBearingState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/bearing");
                gpsLatitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/latitude");
                gpsLongitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/longitude");
                gpsAltitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/altitude");
                gpsDistanceToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/distance_to_next");
                gpsETEToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/ete_to_next");
                selectedNavSource = StateManager.GetHandle("aircraft/0/systems/selected_nav_source");
                // For i = 0 the path becomes the nav prefix plus 1, and for i = 1 the prefix plus
                // 2.
                var navStatePath = "aircraft/0/systems/nav_sources/nav/";
                for (var i = 0; i < 2; i++)
                {
                    var navPath = navStatePath + (i + 1).ToString();
                    navNameState[i] = StateManager.GetHandle(navPath + "/name");
                    navCourseState[i] = StateManager.GetHandle(navPath + "/course");
                    navBearingState[i] = StateManager.GetHandle(navPath + "/bearing");
                    navGlideslopeAngleState[i] = StateManager.GetHandle(navPath + "/glideslope_deviation_angle");
                    navLocalizerAngleState[i] = StateManager.GetHandle(navPath + "/localizer_angle");
                    navLatitudeState[i] = StateManager.GetHandle(navPath + "/location/latitude");
                    navLongitudeState[i] = StateManager.GetHandle(navPath + "/location/longitude");
                    navAltitudeState[i] = StateManager.GetHandle(navPath + "/location/altitude");
                    navDistanceState[i] = StateManager.GetHandle(navPath + "/distance");
                    bearingDifferenceState[i] = StateManager.GetHandle(navPath + "/bearing_difference");
                    navBearingToState[i] = StateManager.GetHandle(navPath + "/bearing");
                    navHasLocalizerState[i] = StateManager.GetHandle(navPath + "/has_localizer");
                    navHasGlideSlopeState[i] = StateManager.GetHandle(navPath + "/has_glideslope");
                    navTunedState[i] = StateManager.GetHandle(navPath + "/tuned");
                    navFrequencyState[i] = StateManager.GetHandle(navPath + "/frequency");
                }
                windVelocityState = StateManager.GetHandle("environment/wind_velocity");
                windDirectionState = StateManager.GetHandle("environment/wind_direction_true");
                flightplanUpdateTimeState = StateManager.GetHandle("aircraft/0/flightplan/last_update_time");
                flightPlanRouteState = StateManager.GetHandle("aircraft/0/flightplan/route");
                flightPlanCoordinates = StateManager.GetHandle("aircraft/0/flightplan/coordinates");
                flightPlanNextWptNameState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_name");
                flightPlanNextWptIndexState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_index");
            }
            // Runs while the 6-point font id is still 0. If GetFont returned 0 for that font, the
            // whole block would run again on the next call.
            if (fontDejaVuSansCondensedBold6 == 0)
            {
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
                fontRenleLix14 = rc.GetFont("RenleLix", 14);
                fontRenleLix28 = rc.GetFont("RenleLix", 28);
                fontRenleLix34 = rc.GetFont("RenleLix", 34);
                buttonFillColor = new Color(20, 20, 20);
                buttonStrokeColor = new Color(128, 128, 128);
            }
            // A ref local into the array, so the reads below and CheckPowerStatus write straight
            // into the slot.
            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            StateManager.GetValue(state.DisplayModeState, out state.Mode);
            StateManager.GetValue(state.MapRangeState, out state.Range);
            StateManager.GetValue(state.MFDPathState, out state.MFDPath);
            // The guard keeps the last stored deviation when the aircraft key is missing.
            if (magneticDeviationState != StateHandle.Invalid)
                StateManager.GetValue(magneticDeviationState, out state.MagneticDeviation);
            // Order matters: the on and isbooted values just read are what CheckPowerStatus starts
            // from. Reading them after the call would overwrite its decision.
            CheckPowerStatus(ref state);

            // Writes the power decision back so the on key follows bus voltage. The isbooted key
            // is written inside CheckPowerStatus only on power loss, and further below once
            // booting completes.
            StateManager.SetValue(state.IsOnState, state.IsOn);

            // When unpowered, nothing at all is drawn this frame, not even a background.
            if (!state.IsOn)
                return;

            // Adds the frame time. Once booted, BootTime was pinned at float.MaxValue, so the sum
            // stays far above every threshold below.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

            var bootTime = state.BootTime;
            // Boot timeline: below 7 s the splash shows, from 7 s the main screen draws, and past
            // 20 s the unit is marked booted. At 12 s, for example, the main screen shows while
            // isbooted is still false.
            if (bootTime < 7.0)
            {
                // The logo texture loads on first need and is then kept in a static for all
                // instances.
                if (logo == null)
                    logo = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Logo_Full");

                rc.FillRectangle(0, 0, width, height, new Color(16, 16, 16));

                // Fade-in opacity is (t − 2) / 3 capped at 1. That gives 0.5 at t = 3.5 s and full
                // opacity from 5 s; before 2 s the value is below zero.
                rc.PushOpacity((float)Math.Min((bootTime - 2.0) / 3.0, 1.0));
                // The logo is drawn centred at quarter size. For a 600-pixel-wide display and an
                // 800-pixel-wide logo, x = 300 − 100 = 200 and the width is 200, so the image
                // spans 200 to 400 around the centre at 300.
                rc.DrawImage(logo, new Rectangle(width / 2 - logo.Width / 8, height / 2 - logo.Height / 8, logo.Width / 4, logo.Height / 4));
                rc.DrawString("Garmin GNX 375\nCopyright 2019", 0, 0, width, height, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
                // This Pop balances PushOpacity so the fade does not carry into later drawing.
                rc.Pop();
            }
            else
            {
                if (bootTime > 20.0)
                {
                    // Sets the flag and persists it. On later frames CheckPowerStatus sees it and
                    // pins BootTime at float.MaxValue.
                    state.IsBooted = true;
                    StateManager.SetValue(state.IsBootedState, state.IsBooted);
                }

                DrawMainScreen(ref state, rc, gameTime, width, height, handle);
            }
        }

        /// <summary>
        /// Decides power from the inputs: the unit is on when the highest input voltage exceeds 23.
        /// A fresh power-up restarts the boot clock, and power loss clears on, booted and the amp
        /// draw.
        /// </summary>
        static void CheckPowerStatus(ref State state)
        {
            var powered = false;

            var voltage = 0.0f;
            // Takes the maximum, not the sum: inputs at 24.5 and 0 give 24.5 and power, while
            // exactly 23 does not count.
            for (var i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float inputVoltage);
                voltage = Math.Max(inputVoltage, voltage);
            }

            state.Voltage = voltage;
            if (state.Voltage > 23)
                powered = true;

            if (!powered)
            {
                state.IsOn = false;
                state.IsBooted = false;
                state.AmpDraw = 0.0f;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
            }
            else
            {
                // Only the off-to-on edge resets BootTime, so a unit that is already on keeps
                // counting.
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }
                // AmpDraw is set while powered and cleared on power loss, so EndUpdate adds
                // nothing after the unit goes off.
                state.AmpDraw = 2.0f;
            }

            // Skipped after power loss, because IsBooted was just cleared. Otherwise a true flag,
            // including one read back from the key, pins BootTime so the splash does not return.
            if (state.IsBooted)
                state.BootTime = float.MaxValue;
        }

        /// <summary>
        /// Adds this unit's draw onto each input's amp_draw value by read-modify-write, so several
        /// consumers on one input accumulate. Each input receives the full draw: with two inputs
        /// and 2.0 A, both totals grow by 2.0. The slot is copied here and only read.
        /// </summary>
        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            var state = states[(int)handle];
            for (var i = 0; i < state.InputAmpDrawHandle.Length; i++)
            {
                StateManager.GetValue(state.InputAmpDrawHandle[i], out float ampDraw);
                ampDraw += state.AmpDraw;
                StateManager.SetValue(state.InputAmpDrawHandle[i], ampDraw);
            }
        }

        /// <summary>
        /// Splits the display into a centre map framed by left and right button columns and two
        /// bottom bars. The map is drawn first, so the bars paint over any overlap. For 800×600 the
        /// bottom bars are 280 and 352 wide and 60 high, the left column is 88 wide, the right
        /// column 160 wide, and the map sits at x 88 with size 552×540.
        /// </summary>
        static void DrawMainScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height, InstrumentHandle handle)
        {
            var bounds = new Rectangle(0, 0, width, height);

            var bottomLeftBarWidth = (int)(bounds.Width * 0.35);
            var bottomRightBarWidth = (int)(bounds.Width * 0.44);
            var barHeight = (int)(bounds.Height * 0.1);
            var bottomLeftBarBounds = new Rectangle(bounds.X, bounds.Height - barHeight, bottomLeftBarWidth, barHeight);
            var bottomRightBarBounds = new Rectangle(bounds.Width - bottomRightBarWidth, bounds.Height - barHeight, bottomRightBarWidth, barHeight);
            var leftBarBounds = new Rectangle(0, 0, (int)(bounds.Width * 0.11), bounds.Height - barHeight);
            var rightBarBounds = new Rectangle(bounds.Width - (int)(bounds.Width * 0.2), 0, (int)(bounds.Width * 0.2), bounds.Height - barHeight);
            // The map height is 90% of the display and its width is whatever the side columns
            // leave. Between the two bottom bars, 168 pixels of an 800-wide display are covered by
            // neither bar.
            var mapBounds = new Rectangle(bounds.X + leftBarBounds.Width, bounds.Y, bounds.Width - leftBarBounds.Width - rightBarBounds.Width, (int)(bounds.Height * 0.9));


            DrawMap(ref state, rc, gameTime, ref mapBounds, handle);
            DrawBottomLeftBar(ref state, rc, gameTime, ref bottomLeftBarBounds);
            DrawBottomRightBar(ref state, rc, gameTime, ref bottomRightBarBounds);
            DrawLeftBar(ref state, rc, gameTime, ref leftBarBounds);
            DrawRightBar(ref state, rc, gameTime, ref rightBarBounds);
        }

        /// <summary>
        /// Three stacked buttons of equal height, top to bottom Menu, MSG and Back. Each has a text
        /// label aligned to the bottom and an icon glyph aligned to the top.
        /// </summary>
        static void DrawLeftBar(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            rc.DrawRectangle(bounds, new Color(148, 165, 167), Color.Transparent, 1.0f, 0);
            var buttonHeight = bounds.Height / 3;

            for (var i = 0; i < 3; i++)
            {
                // Button Y is a multiple of the button height measured from 0, matching a column
                // that starts at the top of the display.
                var buttonBounds = new Rectangle(bounds.X, buttonHeight * i, bounds.Width, buttonHeight);
                rc.DrawRectangle(buttonBounds, buttonFillColor, buttonStrokeColor, 1.0f, 4);

                stringBuilder.Clear();
                if (i == 0)
                    stringBuilder.Append("Menu");
                if (i == 1)
                    stringBuilder.Append("MSG");
                if (i == 2)
                    stringBuilder.Append("Back");
                rc.DrawString(stringBuilder, ref buttonBounds, fontDejaVuSansCondensedBold16, InstrumentUtils.GarminDarkBlue, VerticalAlignment.Bottom, HorizontalAlignment.Center);
                // The builder is cleared between label and glyph because both pass through the
                // same shared instance.
                stringBuilder.Clear();
                if (i == 0)
                    stringBuilder.Append("\uE876");
                else if (i == 1)
                    stringBuilder.Append("\uE859");
                else if (i == 2)
                    stringBuilder.Append("\uE877");
                // Shifts the glyph box down 10 pixels so the icon sits below the button's top
                // edge. The box keeps its height.
                buttonBounds.Y += 10;
                rc.DrawString(stringBuilder, ref buttonBounds, fontRenleLix28, InstrumentUtils.GarminDarkBlue, VerticalAlignment.Top, HorizontalAlignment.Center);

            }
        }

        /// <summary>
        /// Three stacked buttons: an icon, a clock/timer label, and a flight plan button. The lower
        /// part of the flight plan button carries a cross-track marker and four dots.
        /// </summary>
        static void DrawRightBar(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            rc.DrawRectangle(bounds, new Color(148, 165, 167), Color.Transparent, 1.0f, 0);
            var buttonHeight = bounds.Height / 3;
            for (var i = 0; i < 3; i++)
            {
                var buttonBounds = new Rectangle(bounds.X, buttonHeight * i, bounds.Width, buttonHeight);
                rc.DrawRectangle(buttonBounds, buttonFillColor, buttonStrokeColor, 1.0f, 4);

                //Icon
                if (i == 0)
                    rc.DrawString("\uE801", ref buttonBounds, fontRenleLix34, InstrumentUtils.GarminDarkBlue, VerticalAlignment.Middle, HorizontalAlignment.Center);
                else if (i == 1)
                    rc.DrawString("Clock / Timer", ref buttonBounds, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminDarkBlue, VerticalAlignment.Middle, HorizontalAlignment.Center);
                else if (i == 2)
                {
                    // The top part of the third button (height / 1.33, about 75%) is split into an
                    // icon box starting at the left edge and a text box starting at width / 2.2. A
                    // 160 by 180 button gives a text width of 72, an icon box 88 wide and a top
                    // part 135 high, leaving a 45-pixel strip.
                    var imageButtonWidth = (int)(buttonBounds.Width * (1f / 2.2f));
                    var imageButtonHeight = (int)(buttonBounds.Height * (1f / 1.33f));
                    var imageButtonBounds = new Rectangle(buttonBounds.X, buttonBounds.Y, buttonBounds.Width - imageButtonWidth, imageButtonHeight);
                    rc.DrawString("\uE878", ref imageButtonBounds, fontRenleLix28, InstrumentUtils.GarminDarkBlue, VerticalAlignment.Middle, HorizontalAlignment.Center);
                    var textButtonBounds = new Rectangle(buttonBounds.X + imageButtonWidth, buttonBounds.Y, imageButtonWidth, imageButtonHeight);
                    rc.DrawString("Flight Plan", ref textButtonBounds, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminDarkBlue, VerticalAlignment.Middle, HorizontalAlignment.Center);
                    // The button rectangle shrinks to the strip below the top part, and everything
                    // after draws in that strip.
                    buttonBounds.Y += imageButtonHeight;
                    buttonBounds.Height -= imageButtonHeight;

                    // A line along the strip's top edge and a vertical line through its centre,
                    // where zero deviation places the marker.
                    rc.DrawLine(new Vector2(buttonBounds.X, buttonBounds.Y), new Vector2(buttonBounds.X + buttonBounds.Width, buttonBounds.Y), Color.LightGray, 0.8f);
                    rc.DrawLine(new Vector2(buttonBounds.Center.X, buttonBounds.Top), new Vector2(buttonBounds.Center.X, buttonBounds.Bottom), Color.LightGray, 0.8f);

                    if (gpsDistanceToNextState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(gpsDistanceToNextState, out double distanceToNextWpt);
                        // The marker is drawn only when a next-waypoint distance above zero is
                        // reported and the cross-track handle exists.
                        if (distanceToNextWpt > 0 && gpsCrossTrackDistanceState != StateHandle.Invalid)
                        {
                            StateManager.GetValue(gpsCrossTrackDistanceState, out float gpsXTrackDistField);
                            var sz = 15;
                            var crossTrackMarkerPos = new Vector2(buttonBounds.Center.X, buttonBounds.Bottom - 2);
                            var crossTrackDeviationNM = FlightSimUtils.ConvertMetersToNauticalMiles(gpsXTrackDistField);
                            // Deviation in nautical miles maps linearly to half the strip width
                            // per mile, with the sign picking the side. Beyond ±0.9 the marker
                            // parks 7 px in from the edge, since 15 / 2 is integer division. With
                            // a 160-wide strip, −0.5 puts it at X + 40, halfway from the left edge
                            // to the centre, and +0.5 at centre + 40.
                            if (crossTrackDeviationNM < -0.9f)
                                crossTrackMarkerPos.X = buttonBounds.X + sz / 2;
                            else if (crossTrackDeviationNM > 0.9f)
                                crossTrackMarkerPos.X = buttonBounds.X + buttonBounds.Width - sz / 2;
                            else if (crossTrackDeviationNM < 0)
                                crossTrackMarkerPos.X = buttonBounds.X + (1 - Math.Abs(crossTrackDeviationNM)) * (buttonBounds.Width / 2);
                            else
                                crossTrackMarkerPos.X = buttonBounds.Center.X + Math.Abs(crossTrackDeviationNM) * (buttonBounds.Width / 2);

                            // A triangle whose base lies 2 px above the strip bottom and whose
                            // apex sits 15 px higher, filled in magenta.
                            rc.BeginPath();
                            rc.AddTriangle(crossTrackMarkerPos.X - sz / 2, crossTrackMarkerPos.Y, crossTrackMarkerPos.X, crossTrackMarkerPos.Y - sz, crossTrackMarkerPos.X + sz / 2, crossTrackMarkerPos.Y);
                            rc.Fill(InstrumentUtils.GarminMagenta);
                            rc.ClosePath();
                        }
                    }

                    // The dots sit at 1/8, 3/8, 5/8 and 7/8 of the strip width, because the step
                    // stays Width / 4 while X moves. A 160-wide strip puts them at X + 20, 60, 100
                    // and 140.
                    buttonBounds.X += buttonBounds.Width / 8;
                    var bulletSize = 4;
                    for (var j = 0; j < 4; j++)
                    {
                        rc.DrawCircle(buttonBounds.X, buttonBounds.Center.Y, bulletSize, Color.LightGray, 0.8f);
                        buttonBounds.X += buttonBounds.Width / 4;
                    }

                }
            }
        }

        /// <summary>
        /// Draws the bar background with one rounding argument set to 8, then three equal slots.
        /// Only the middle slot gets text; the outer two draw an empty builder.
        /// </summary>
        static void DrawBottomLeftBar(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            rc.DrawRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, buttonFillColor, buttonStrokeColor, 1.0f, 0, 8, 0, 0);


            var buttonWidth = bounds.Width / 3;
            var textBounds = new Rectangle(bounds.X, bounds.Top, buttonWidth, bounds.Height);
            for (var i = 0; i < 3; i++)
            {
                stringBuilder.Clear();
                if (i == 1)
                    stringBuilder.Append("ENR");
                rc.DrawString(stringBuilder, ref textBounds, fontDejaVuSansCondensedBold14, new Color(0, 253, 0), VerticalAlignment.Middle, HorizontalAlignment.Center);
                textBounds.X += buttonWidth;
            }
        }

        /// <summary>
        /// Slots are sized as fractions of 1700 (2367 − 667): 300, 700 and 425 parts, together
        /// about 84% of the bar. The first slot only sets a position, and nothing is drawn in it.
        /// </summary>
        static void DrawBottomRightBar(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            rc.DrawRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, buttonFillColor, buttonStrokeColor, 1.0f, 8, 0, 0, 0);

            var textBounds = new Rectangle(bounds.X, bounds.Y, (int)(bounds.Width * (300f / (2367f - 667f))), bounds.Height);
            for (var i = 0; i < 3; i++)
            {
                if (i == 1)
                {
                    // The second slot starts where the first ends. For a 352-wide bar the first
                    // slot is 62 wide, this one 144, and each of its three tabs 48.
                    textBounds = new Rectangle(textBounds.X + textBounds.Width, bounds.Y, (int)(bounds.Width * (700f / (2367f - 667f))), bounds.Height);
                    rc.DrawRectangle(textBounds, Color.Transparent, Color.White, 1.0f, 0);
                    if (state.Page != StateHandle.Invalid)
                    {
                        StateManager.GetValue(state.Page, out int page);
                        var pages = 3;
                        var sz = textBounds.Width / pages;
                        var rect = new Rectangle(textBounds.X, textBounds.Y, sz, textBounds.Height);
                        for (var j = 0; j < pages; j++)
                        {
                            stringBuilder.Clear();
                            if (j == 0)
                                stringBuilder.Append("MAP");
                            if (j == 1)
                                stringBuilder.Append("TERR");
                            if (j == 2)
                                stringBuilder.Append("NRST");

                            // The tab whose index equals the page value is filled blue with black
                            // text; the other tabs show only blue text. A page value outside 0–2
                            // leaves no tab highlighted.
                            if (j == page)
                            {
                                rc.DrawRectangle(rect, InstrumentUtils.GarminBlue, Color.Transparent, 1.0f, 0);
                                rc.DrawString(stringBuilder, ref rect, fontDejaVuSansCondensedBold12, Color.Black, VerticalAlignment.Middle, HorizontalAlignment.Center);
                            }
                            else
                                rc.DrawString(stringBuilder, ref rect, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminBlue, VerticalAlignment.Middle, HorizontalAlignment.Center);

                            rect.X += sz;
                        }
                    }
                }
                else if (i == 2)
                {
                    // The third slot follows the second: 62 + 144 = 206 from the bar's left for a
                    // 352-wide bar, 88 wide, with text aligned left.
                    textBounds = new Rectangle(textBounds.X + textBounds.Width, bounds.Y, (int)(bounds.Width * (425f / (2367f - 667f))), textBounds.Height);
                    stringBuilder.Clear();
                    stringBuilder.Append("Psh Flds");
                    rc.DrawString(stringBuilder, ref textBounds, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminBlue, VerticalAlignment.Middle, HorizontalAlignment.Left);
                }
            }

        }

        /// <summary>
        /// Only the numbers 0–3 are read, as slot indices in DrawMapCorners. The text shown in each
        /// slot comes from the strings there, not from these names.
        /// </summary>
        enum NavigationFieldType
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
        /// Draws the map, then the corner readouts, then the compass over both. Because the
        /// instance's flight plan time, deviation and range are passed by reference, any change the
        /// map renderer makes to them lands in the slot.
        /// </summary>
        static void DrawMap(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds, InstrumentHandle handle)
        {
            garminMap.Render(rc, ref bounds, ref state.LastFPLUpdateTime, ref state.MagneticDeviation, ref state.Range, new Vector2D(4, -30), false);

            DrawMapCorners(ref state, rc, ref bounds);

            // A heading of 0 is only a fallback. RenderCompass replaces it with the aircraft
            // heading when that handle is valid.
            RenderCompass(ref state, rc, ref bounds, 0, stringBuilder);
        }

        /// <summary>
        /// Draws four translucent boxes in the map corners, each with a blue label at the top and a
        /// white value at the bottom: top-left distance, top-right heading, bottom-left ground
        /// speed and bottom-right desired track. Sizes are fixed ratios of the map size; a 552×540
        /// map gives boxes 132 and 99 wide and 147 high.
        /// </summary>
        static void DrawMapCorners(ref State state, RenderingContext rc, ref Rectangle bounds)
        {
            var topEdgeWidth = (int)(bounds.Width * (670f / 2789f));
            var bottomEdgeWidth = (int)(bounds.Width * (502f / 2789f));
            var edgeHeight = (int)(bounds.Height * (260f / 953f));
            var faceColor = new Color(0f, 0f, 0f, 0.5f);
            var rect = new Rectangle(bounds.X, bounds.Y, topEdgeWidth, edgeHeight);
            for (var i = 0; i < 4; i++)
            {
                stringBuilder.Clear();
                // The loop reuses rect, so each later branch assigns its own rectangle while the
                // first slot keeps the one built before the loop.
                if (i == (int)NavigationFieldType.Name)
                {
                    stringBuilder.Append("DIS");
                    rc.DrawRectangle(rect.X, rect.Y, rect.Width, rect.Height, faceColor, Color.Transparent, 1.0f, 0, 4, 4, 0);
                }
                else if (i == (int)NavigationFieldType.Bearing)
                {
                    rect = new Rectangle(bounds.X + bounds.Width - bottomEdgeWidth, bounds.Y, bottomEdgeWidth, edgeHeight);
                    stringBuilder.Append("TRK");
                    rc.DrawRectangle(rect.X, rect.Y, rect.Width, rect.Height, faceColor, Color.Transparent, 1.0f, 4, 0, 0, 4);
                }
                else if (i == (int)NavigationFieldType.Distance)
                {
                    // The bottom-left box is raised by an extra eighth of the map height. For a
                    // map 540 high, Y = 540 − 147 − 67 = 326, against 393 for the bottom-right
                    // box.
                    rect = new Rectangle(bounds.X, bounds.Height - edgeHeight - (int)(bounds.Height * 15f / 120f), topEdgeWidth, edgeHeight);
                    stringBuilder.Append("GS");
                    rc.DrawRectangle(rect.X, rect.Y, rect.Width, rect.Height, faceColor, Color.Transparent, 1.0f, 0, 4, 4, 0);
                }
                else if (i == (int)NavigationFieldType.ETE)
                {
                    rect = new Rectangle(bounds.X + bounds.Width - bottomEdgeWidth, bounds.Height - edgeHeight, bottomEdgeWidth, edgeHeight);
                    stringBuilder.Append("DTK");
                    rc.DrawRectangle(rect.X, rect.Y, rect.Width, rect.Height, faceColor, Color.Transparent, 1.0f, 4, 0, 0, 4);
                }

                rc.DrawString(stringBuilder, ref rect, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, VerticalAlignment.Top, HorizontalAlignment.Center);

                stringBuilder.Clear();

                if (i == (int)NavigationFieldType.Name)
                {
                    if (gpsDistanceToNextState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(gpsDistanceToNextState, out double dis);
                        // A zero distance shows a placeholder. Values under 10 NM show one
                        // decimal, and larger ones are cut to whole miles by the long cast, so
                        // 21.6 shows as 21.
                        if (dis == 0)
                            stringBuilder.Append("__._ NM");
                        else
                        {
                            var distanced = FlightSimUtils.ConvertMetersToNauticalMiles((float)dis);
                            if (distanced < 10.0f)
                                stringBuilder.AppendFixedPoint(distanced, 1);
                            else
                                stringBuilder.AppendDecimal((long)distanced, 0);

                            stringBuilder.Append(" NM");
                        }
                    }

                }
                else if (i == (int)NavigationFieldType.Bearing)
                {
                    if (headingState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(headingState, out float heading);
                        // The heading is stored in radians and turned into whole degrees by
                        // truncation: 1.5 rad gives 85.94, shown as 85.
                        stringBuilder.AppendDecimal((long)MathHelper.ToDegrees(heading), 3);
                        stringBuilder.Append("°");
                    }

                }
                else if (i == (int)NavigationFieldType.Distance)
                {
                    var groundspeed = 0.0f;
                    if (groundspeedState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(groundspeedState, out groundspeed);
                        // Ground speed in metres per second is converted to knots and follows the
                        // same under-10 rule. When the handle is Invalid, the box shows only its
                        // label.
                        groundspeed = (float)FlightSimUtils.ConvertMetersPerSecToKnots(groundspeed);
                        if (groundspeed < 10.0f)
                            stringBuilder.AppendFixedPoint(groundspeed, 1);
                        else
                            stringBuilder.AppendDecimal((long)groundspeed, 0);

                        stringBuilder.Append("KT");

                    }

                }
                else if (i == (int)NavigationFieldType.ETE)
                {
                    // Needs both handles. Without a positive distance to the next waypoint the
                    // track is replaced by underscores, but the degree sign is appended either
                    // way.
                    if (gpsDesiredTrackState != StateHandle.Invalid && gpsDistanceToNextState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(gpsDistanceToNextState, out double dis);
                        if (dis > 0)
                        {
                            StateManager.GetValue(gpsDesiredTrackState, out float trackField);
                            stringBuilder.AppendDecimal((long)(int)MathHelper.ToDegrees(trackField), 3);
                        }
                        else
                            stringBuilder.Append("___");

                        stringBuilder.Append("°");
                    }

                }

                // The value is bottom-aligned in the same box as the top-aligned label, and moving
                // the box up 4 pixels lifts it off the bottom edge.
                rect.Y -= 4;
                rc.DrawString(stringBuilder, ref rect, fontDejaVuSansCondensedBold16, Color.White, VerticalAlignment.Bottom, HorizontalAlignment.Center);

            }
        }

        /// <summary>
        /// Draws a compass card rotated by the negative heading, with ticks every 30°, upright
        /// letters at the cardinals, a ring, and a centred glyph. Transforms form a stack, so each
        /// Push needs a matching Pop, and the card, ring and glyph depend on the pops happening in
        /// the order shown.
        /// </summary>
        static void RenderCompass(ref State state, RenderingContext rc, ref Rectangle drawBounds, float heading, StringBuilder stringBuilder)
        {
            var compassWidth = (int)(drawBounds.Width * 0.45);
            var compassInitSideHeight = (int)(drawBounds.Height * 0.7);
            // The compass box is 45% of the map width and 70% of its height, with its left edge at
            // 44% of the width and its bottom on the map's bottom. The radius is half the box
            // width.
            var compassBounds = new Rectangle((int)(drawBounds.Width * 0.44), drawBounds.Height - compassInitSideHeight, compassWidth, compassInitSideHeight);
            var numberString = string.Empty;
            double lat = 0.0f, lon = 0.0f;
            if (latitudeState != StateHandle.Invalid)
                StateManager.GetValue(latitudeState, out lat);
            if (longitudeState != StateHandle.Invalid)
                StateManager.GetValue(longitudeState, out lon);
            if (headingState != StateHandle.Invalid)
                StateManager.GetValue(headingState, out heading);
            // Three transforms stay active across the card: a 40-pixel shift in y, the move to the
            // box centre, and the heading rotation. The first pop after the labels removes only
            // the rotation.
            rc.PushTranslation(0, 40);
            var radius = compassBounds.Width / 2;
            rc.PushTranslation(compassBounds.Center.X, compassBounds.Center.Y);
            rc.PushRotation(-heading);
            rc.BeginPath();
            // Twelve ticks, each 15 px long and ending at the radius. They are added to one path
            // by rotating, drawing and popping per tick, and stroked once after the loop.
            for (var i = 0; i < 360; i += 30)
            {
                rc.PushRotation(i * (float)Math.PI * 2 / 360);
                rc.MoveTo(radius - 15, 0);
                rc.LineTo(radius, 0);
                rc.Pop();
            }
            rc.Stroke(Color.White, 2.0f);
            rc.ClosePath();

            // All twelve positions go through the same steps. Only 0, 90, 180 and 270 get a
            // letter; the others measure and draw an empty builder.
            for (var i = 0; i < 360; i += 30)
            {
                stringBuilder.Clear();
                if (i == 0)
                    stringBuilder.Append("N");
                else if (i == 90)
                    stringBuilder.Append("E");
                else if (i == 180)
                    stringBuilder.Append("S");
                else if (i == 270)
                    stringBuilder.Append("W");

                var strSz = rc.MeasureString(fontDejaVuSansCondensedBold18, stringBuilder);

                rc.PushSnapImageToGrid(false);
                // Rotates out to the tick angle, then moves inward by the radius minus 1.4 times
                // the text height. The rotation by −i + heading cancels both the card's −heading
                // and the tick angle, so the letters stay upright, and the last shift centres the
                // text on that point. Five pushes are matched by five pops.
                rc.PushRotation(i * (float)Math.PI * 2 / 360);
                rc.PushTranslation(0, -(radius - strSz.Y * 1.4f));
                rc.PushRotation(-i * (float)Math.PI * 2 / 360 + heading);
                rc.PushTranslation(-strSz.X * 0.5f, -strSz.Y * 0.5f);
                rc.DrawString(stringBuilder, 0, 0, fontDejaVuSansCondensedBold18, Color.White);
                rc.Pop();
                rc.Pop();
                rc.Pop();
                rc.Pop();
                rc.Pop();
            }

            // Pops the heading rotation so the ring and glyph that follow are not turned.
            rc.Pop();

            // The ring radius equals the tick radius, so the ticks end on the ring.
            var dotRadius = radius / (1f);
            rc.DrawCircle(0, 0, dotRadius, Color.White, 1, 0);
            // Pops the centre translation. The 40-pixel shift stays until the last Pop.
            rc.Pop();
            // Glyph offsets come from the measured size of one glyph string. The glyph is centred
            // on the box centre, moved down a quarter of that height and nudged 2 pixels right.
            var iconSz = rc.MeasureString(fontRenleLix34, "\uE82D");
            rc.PushTranslation(compassBounds.Center.X, compassBounds.Center.Y + iconSz.Y / 4);
            rc.PushTranslation(-iconSz.X * 0.5f + 2, -iconSz.Y * 0.5f);
            rc.DrawString("\uE8C8", 0, 0, fontRenleLix34, Color.White);
            rc.Pop();
            rc.Pop();
            // The final Pop removes the 40-pixel shift pushed at the start, leaving the transform
            // stack as it was on entry.
            rc.Pop();
        }
    }
}
