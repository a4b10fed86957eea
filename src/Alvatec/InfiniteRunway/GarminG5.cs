/*
 * Simulates a flight display instrument as static methods keyed by an InstrumentHandle, with each
 * instance's data kept in a State struct inside a fixed array and reached by ref. Create registers
 * the instance's own on, booted, page and battery entries and resolves its power inputs. Destroy
 * unregisters those entries and invalidates the aircraft handles, which are static and shared by
 * every instance. Each frame Update must run before Render: it resolves the aircraft handles
 * lazily, loads the fonts, derives power and boot state from the input voltages and advances the
 * boot timer. Render then reads aircraft values through the shared handles and draws a splash
 * screen, the attitude page or the HSI page, plus a power-loss dialog with a battery gauge.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public static class GarminG5
    {
        /// <summary>
        /// Per-instance record stored by value in the states array. Every method that changes it
        /// takes it by ref, because a copy would drop the writes. The four handles point at the
        /// entries Create registered under Name, and the plain fields either mirror those entries
        /// each frame or hold values derived here.
        /// </summary>
        struct State
        {
            /// <summary>
            /// Handles for name/battery_level, name/page, name/isbooted and name/on. Update reads
            /// all four back each frame but writes only on and isbooted.
            /// </summary>
            internal StateHandle BatteryLevelState;
            internal StateHandle PageState;
            internal StateHandle IsBootedState;
            internal StateHandle IsOnState;

            /// <summary>
            /// Prefix given to Create. Destroy rebuilds the registered names from it, so it must
            /// not change between the two calls.
            /// </summary>
            public string Name;
            /// <summary>
            /// Read from name/on and then overwritten by CheckPowerStatus from the input voltage.
            /// Its previous value is what marks an off-to-on edge.
            /// </summary>
            public bool IsOn;
            public bool IsBooted;
            /// <summary>
            /// Page 0 draws the attitude page and page 1 the HSI page. Any other value draws
            /// neither page and leaves only the power-loss overlay.
            /// </summary>
            public int Page;
            /// <summary>
            /// Seconds since the last off-to-on edge, advanced in Update. Render shows the splash
            /// while it is below 7.
            /// </summary>
            public double BootTime;
            /// <summary>
            /// Estimated seconds of battery left, recomputed every 5 s by RenderBatteryLevel and
            /// shown as hours and minutes.
            /// </summary>
            public float BatteryTime;
            public float BatteryLevel;
            /// <summary>
            /// Level at the previous estimate. Its difference to the current level is the drop over
            /// the last 5 s interval.
            /// </summary>
            public float PreviousBatteryLevel;
            /// <summary>
            /// Game time in seconds when the next remaining-time estimate is due. It starts at 0,
            /// so the first gauge draw makes an estimate at once.
            /// </summary>
            public double NextBatteryUpdateTime;
            /// <summary>
            /// Chooses between the GPS inputs and the NAV 1 inputs in RenderGlidePath and
            /// UpdateHSI, and also the label and colour they draw.
            /// </summary>
            public NavSource NavSource;
            /// <summary>
            /// Passed to ConvertToCurrentSpeedUnits for the V-speed bands on the airspeed tape.
            /// </summary>
            public SpeedUnits SpeedUnits;

            /// <summary>
            /// Set to 2.0 whenever CheckPowerStatus finds power, and it keeps that value after
            /// power is lost.
            /// </summary>
            public float AmpDraw
            {
                internal set; get;
            }
            /// <summary>
            /// One voltage handle per input path given to Create, in the same order.
            /// CheckPowerStatus reads all of them each frame.
            /// </summary>
            public StateHandle[] InputVoltageHandle
            {
                internal set; get;
            }
            /// <summary>
            /// One amp-draw handle per input path, parallel to InputVoltageHandle.
            /// </summary>
            public StateHandle[] InputAmpDrawHandle
            {
                internal set; get;
            }
            /// <summary>
            /// Highest input voltage found by the last CheckPowerStatus call.
            /// </summary>
            public float Voltage
            {
                internal set; get;
            }

            /// <summary>
            /// While this is above zero, Render draws the power-loss dialog and the battery gauge.
            /// The countdown shows 10 minus this value.
            /// </summary>
            public float PowerLostTime
            {
                internal set; get;
            }
        }
        /// <summary>
        /// Used as the number of cells in the battery bar.
        /// </summary>
        const int CircuitCount = 5;

        /// <summary>
        /// The aircraft handles below are shared by every instance. They start Invalid, are filled
        /// by the lookup in Update and are reset by any Destroy. Pitch is read as radians, since
        /// DrawAttitudeIndicator converts it with ToDegrees, and bank goes straight into
        /// PushRotation.
        /// </summary>
        static StateHandle bankState = StateHandle.Invalid;
        static StateHandle pitchState = StateHandle.Invalid;
        // KIAS
        static StateHandle airspeedState = StateHandle.Invalid;
        // True
        static StateHandle courseState = StateHandle.Invalid;
        /// <summary>
        /// Ground speed is read in meters per second and converted to knots in Render before it is
        /// shown.
        /// </summary>
        static StateHandle groundspeedState = StateHandle.Invalid;
        // MSL
        static StateHandle altitudeState = StateHandle.Invalid;
        // Meters per second
        static StateHandle verticalSpeedState = StateHandle.Invalid;
        // Radians per second.
        static StateHandle turnRateState = StateHandle.Invalid;
        // Radians
        static StateHandle headingState = StateHandle.Invalid;
        // latitude
        static StateHandle latitudeState = StateHandle.Invalid;
        // longitude
        static StateHandle longitudeState = StateHandle.Invalid;


        // Mach
        static StateHandle mmoState = StateHandle.Invalid;
        // KIAS
        static StateHandle vmoState = StateHandle.Invalid;
        // KIAS
        static StateHandle vsState = StateHandle.Invalid;
        // KIAS
        static StateHandle vs0State = StateHandle.Invalid;
        // KIAS
        static StateHandle vnoState = StateHandle.Invalid;
        // KIAS
        static StateHandle vneState = StateHandle.Invalid;
        // KIAS
        static StateHandle bestglideState = StateHandle.Invalid;
        // KIAS
        static StateHandle vfeState = StateHandle.Invalid;
        // KIAS
        static StateHandle vxState = StateHandle.Invalid;
        // KIAS
        static StateHandle vyState = StateHandle.Invalid;

        /// <summary>
        /// The altitude target is read in meters and converted to feet for display. The heading
        /// target is read in radians and converted with ToDegrees. The three "on" handles are read
        /// as bools that light the HDG, ALT and AP annunciators.
        /// </summary>
        static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
        static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
        static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
        static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
        static StateHandle autopilotOnState = StateHandle.Invalid;

        /// <summary>
        /// GPS inputs, used when NavSource is GPS. The waypoint name doubles as the test for
        /// whether any navigation is drawn, and the cross-track distance drives both deviation
        /// pointers.
        /// </summary>
        static StateHandle gpsDistanceToNextState = StateHandle.Invalid;
        static StateHandle gpsDesiredTrackState = StateHandle.Invalid;
        static StateHandle gpsCrossTrackDistanceState = StateHandle.Invalid;
        static StateHandle gpsNameState = StateHandle.Invalid;
        static StateHandle gpsBearingState = StateHandle.Invalid;
        static StateHandle gpsLatitudeState = StateHandle.Invalid;
        static StateHandle gpsLongitudeState = StateHandle.Invalid;
        static StateHandle gpsAltitudeState = StateHandle.Invalid;


        /// <summary>
        /// NAV 1 inputs, used for any NavSource other than GPS. The deflection angles are read in
        /// radians and converted to degrees before scaling.
        /// </summary>
        static StateHandle nav1NameState = StateHandle.Invalid;
        static StateHandle nav1BearingState = StateHandle.Invalid;
        static StateHandle nav1GlideslopeAngleState = StateHandle.Invalid;
        static StateHandle nav1LocalizerAngleState = StateHandle.Invalid;
        static StateHandle nav1CourseState = StateHandle.Invalid;
        static StateHandle nav1LatitudeState = StateHandle.Invalid;
        static StateHandle nav1LongitudeState = StateHandle.Invalid;
        static StateHandle nav1AltitudeState = StateHandle.Invalid;
        static StateHandle nav1DistanceState = StateHandle.Invalid;


        /// <summary>
        /// The handle value is used directly as an index, so it must be below 2048.
        /// </summary>
        static State[] states = new State[2048];
        /// <summary>
        /// Loaded on the first splash frame and then kept for all instances.
        /// </summary>
        static Texture2D logo;
        /// <summary>
        /// Shared text buffer for the draw calls. Each use in this class clears it first, so
        /// earlier text never carries over.
        /// </summary>
        static System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        /// <summary>
        /// Font ids from the rendering context. They stay 0 until Update fetches them, so Render
        /// must not run before the first Update.
        /// </summary>
        static int fontDejaVuSansCondensedBold6;
        static int fontDejaVuSansCondensedBold7;
        static int fontDejaVuSansCondensedBold8;
        static int fontDejaVuSansCondensedBold10;
        static int fontDejaVuSansCondensedBold12;
        static int fontDejaVuSansCondensedBold14;
        /// <summary>
        /// Bank scale marks in degrees. Their order matters, because the long-tick indices 0, 2, 7
        /// and 9 select ±60° and ±30°.
        /// </summary>
        static float[] degrees = new float[] { -60f, -45f, -30f, -20f, -10f, 10f, 20f, 30f, 45f, 60f };

        /// <summary>
        /// This registers the per-instance states under the given name prefix and resolves one
        /// voltage handle and one amp-draw handle per input path.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // The handle is cast to an int and used directly as the index, so a negative handle or
            // one of 2048 or more throws IndexOutOfRangeException here.
            states[(int)handle].Name = name;
            // The registered defaults are off, not booted, page 0 and battery 0.0. Update reads
            // them back into the bool, int and float fields of State.
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].PageState = StateManager.Register(name + "/page", 0);
            states[(int)handle].BatteryLevelState = StateManager.Register(name + "/battery_level", 0.0f);
            // inputs must be non-null. Entry i of both handle arrays belongs to inputs[i].
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; ++i)
            {
                var input = inputs[i];
                // These look up "<input>/voltage" and "<input>/amp_draw" rather than registering
                // them, so Destroy does not unregister them.
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
            // A new instance starts with a full battery, using GPS as nav source and knots as
            // speed units.
            states[(int)handle].BatteryLevel = 1.0f;
            states[(int)handle].NavSource = NavSource.GPS;
            states[(int)handle].SpeedUnits = SpeedUnits.Knots;
        }

        /// <summary>
        /// This unregisters the names built from the stored prefix and resets every shared aircraft
        /// handle, so the next Update looks them up again.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            // Only the registered names and the shared handles are cleared. The slot in states
            // keeps its data until the next Create overwrites it.
            var name = states[(int)handle].Name;

            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/page");
            StateManager.Unregister(name + "/isbooted");
            StateManager.Unregister(name + "/battery_level");
            StateManager.Unregister(name + "/nav_source");

            bankState = StateHandle.Invalid;
            pitchState = StateHandle.Invalid;
            airspeedState = StateHandle.Invalid;
            courseState = StateHandle.Invalid;
            groundspeedState = StateHandle.Invalid;
            altitudeState = StateHandle.Invalid;
            verticalSpeedState = StateHandle.Invalid;
            turnRateState = StateHandle.Invalid;
            headingState = StateHandle.Invalid;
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
            nav1NameState = StateHandle.Invalid;
            nav1BearingState = StateHandle.Invalid;
            nav1GlideslopeAngleState = StateHandle.Invalid;
            nav1LocalizerAngleState = StateHandle.Invalid;
            nav1CourseState = StateHandle.Invalid;
            nav1LatitudeState = StateHandle.Invalid;
            nav1LongitudeState = StateHandle.Invalid;
            nav1AltitudeState = StateHandle.Invalid;
            nav1DistanceState = StateHandle.Invalid;
        }

        /// <summary>
        /// Per-frame state step for one instance. It refreshes the fields from the registered
        /// entries, applies the power rules, publishes the result and advances the boot clock. It
        /// draws nothing.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Lookup is retried every frame while either handle is still invalid, covering states
            // that are registered later. The handles are static and shared by every instance, and
            // Destroy clears them for all instances.
            if (bankState == StateHandle.Invalid || gpsNameState == StateHandle.Invalid)
            {
                // All aircraft handles are resolved again together whenever either gate handle is
                // invalid. Once bank and the GPS name both resolve, any other handle that came
                // back Invalid stays Invalid until a Destroy resets the set.
                bankState = StateManager.GetHandle("aircraft/0/bank");
                pitchState = StateManager.GetHandle("aircraft/0/pitch");
                airspeedState = StateManager.GetHandle("aircraft/0/indicated_airspeed");
                courseState = StateManager.GetHandle("aircraft/0/course");
                groundspeedState = StateManager.GetHandle("aircraft/0/groundspeed");
                altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
                verticalSpeedState = StateManager.GetHandle("aircraft/0/vertical_speed");
                turnRateState = StateManager.GetHandle("aircraft/0/turn_rate");
                headingState = StateManager.GetHandle("aircraft/0/heading_magnetic");
                latitudeState = StateManager.GetHandle("aircraft/0/latitude");
                longitudeState = StateManager.GetHandle("aircraft/0/longitude");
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
                autopilotAltitudeTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/target");
                autopilotHeadingTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/target");
                autopilotAltitudeOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/on");
                autopilotHeadingOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/on");
                autopilotOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/on");
                gpsDesiredTrackState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/desired_track");
                gpsCrossTrackDistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/xtrack_distance");
                gpsNameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/next_waypoint_name");
                gpsBearingState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/bearing");
                gpsLatitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/latitude");
                gpsLongitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/longitude");
                gpsAltitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/altitude");
                gpsDistanceToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/distance_to_next");
                nav1NameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/name");
                nav1CourseState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/course");
                nav1BearingState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/bearing");
                nav1GlideslopeAngleState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/vertical_deflection");
                nav1LocalizerAngleState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/horizontal_deflection");
                nav1LatitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/latitude");
                nav1LongitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/longitude");
                nav1AltitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/altitude");
                nav1DistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/distance");
            }

            // A font id of 0 is treated as not loaded yet, so the six fonts are fetched once and
            // then shared.
            if (fontDejaVuSansCondensedBold6 == 0)
            {
                // The fonts are fetched through the RenderingContext passed to the first Update
                // and then reused by every instance.
                fontDejaVuSansCondensedBold6 = rc.GetFont("DejaVuSansCondensed-Bold", 6);
                fontDejaVuSansCondensedBold7 = rc.GetFont("DejaVuSansCondensed-Bold", 7);
                fontDejaVuSansCondensedBold8 = rc.GetFont("DejaVuSansCondensed-Bold", 8);
                fontDejaVuSansCondensedBold10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
                fontDejaVuSansCondensedBold12 = rc.GetFont("DejaVuSansCondensed-Bold", 12);
                fontDejaVuSansCondensedBold14 = rc.GetFont("DejaVuSansCondensed-Bold", 14);
            }

            // state is a ref into the static array, so the writes in CheckPowerStatus and below
            // change the stored struct rather than a copy.
            ref var state = ref states[(int)handle];
            // Reading name/on first gives CheckPowerStatus the previous on state, which is how it
            // detects the off-to-on edge that restarts BootTime.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            // If something else writes true to name/isbooted, CheckPowerStatus pins BootTime to
            // float.MaxValue and the splash ends at once.
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            StateManager.GetValue(state.BatteryLevelState, out state.BatteryLevel);
            // Page is read again every frame, so a page written to name/page elsewhere shows on
            // the next Render.
            StateManager.GetValue(state.PageState, out state.Page);

            // This must run after the reads above and before the writes below, because it both
            // compares against IsOn and IsBooted and overwrites them.
            CheckPowerStatus(ref state);

            // The derived on and booted flags are written back so other code reading name/on and
            // name/isbooted sees what this instrument decided.
            StateManager.SetValue(state.IsOnState, state.IsOn);
            StateManager.SetValue(state.IsBootedState, state.IsBooted);

            // An unpowered unit keeps its BootTime frozen. Render also returns early in that case,
            // so nothing is drawn.
            if (!state.IsOn)
            {
                return;
            }

            // BootTime advances only while the unit is on. Once booted it stays at float.MaxValue,
            // and adding to it does not bring it back under 7.
            state.BootTime = state.BootTime + gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Draws one instance from the state that Update left behind. Nothing is drawn while the
        /// unit is off, and during the first 7 s of BootTime only the splash is drawn.
        /// </summary>
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // A ref again, so the battery drain in RenderBatteryLevel lands in the stored state.
            ref var state = ref states[(int)handle];
            if (!state.IsOn)
            {
                return;
            }

            // For example, at BootTime 3.5 the logo is drawn at opacity 0.5, and from 7.0 on the
            // normal pages take over.
            double bootSeconds = state.BootTime;
            // The splash lasts 7 s of BootTime. The logo opacity (t - 2) / 3 starts rising at 2 s
            // and reaches full at 5 s.
            if (bootSeconds < 7.0)
            {
                if (logo == null) logo = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Logo_Full");
                // A dark background covers the whole 320 by 240 screen before the logo fades in.
                rc.FillRectangle(0.0f, 0.0f, 320.0f, 240.0f, new Color(16, 16, 16), 0.0f);
                rc.PushOpacity((float)Math.Min((bootSeconds - 2.0) / 3.0, 1.0));
                // The logo is drawn at a quarter of its size and centred on (160, 120). Its left
                // edge is 160 minus an eighth of the width, which is half of the quarter-size
                // width.
                rc.DrawImage(logo, new Rectangle(160 - logo.Width / 8, 120 - logo.Height / 8, logo.Width / 4, logo.Height / 4));
                rc.DrawString("G5 5.00\nCopyright 2016-2017", 0.0f, 0.0f, 320.0f, 240.0f, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.Bottom | TextFormatFlags.CenterHorizontal);
                // Pops the opacity pushed for the logo, leaving the context stack as it was on
                // entry.
                rc.Pop();
                return;
            }
            // This push is balanced by the final Pop in Render. The early returns above happen
            // before it is pushed.
            rc.PushSnapImageToGrid(false);

            // Update
            float bank = 0.0f;
            // Each reading falls back to zero when its handle is invalid, so missing aircraft data
            // shows a level horizon, zero speeds and zero altitude instead of failing.
            if (bankState != StateHandle.Invalid)
                StateManager.GetValue(bankState, out bank);
            float pitch = 0.0f;
            if (pitchState != StateHandle.Invalid)
                StateManager.GetValue(pitchState, out pitch);
            float airspeed = 0.0f;
            if (airspeedState != StateHandle.Invalid)
                StateManager.GetValue(airspeedState, out airspeed);
            float altitude = 0.0f;
            if (altitudeState != StateHandle.Invalid)
                StateManager.GetValue(altitudeState, out altitude);
            float verticalSpeed = 0.0f;
            if (verticalSpeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(verticalSpeedState, out verticalSpeed);
                // Converted to feet per minute because the vertical speed tape is scaled in those
                // units.
                verticalSpeed = FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(verticalSpeed);
            }
            float groundSpeed = 0.0f;
            if (groundspeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(groundspeedState, out groundSpeed);
                groundSpeed = FlightSimUtils.ConvertMetersPerSecToKnots(groundSpeed);
            }
            float heading = 0.0f;
            if (headingState != StateHandle.Invalid)
                StateManager.GetValue(headingState, out heading);
            float turn = 0f;
            if (turnRateState != StateHandle.Invalid)
            {
                StateManager.GetValue(turnRateState, out turn);
                turn = MathHelper.ToDegrees(turn);
            }

            // The autopilot altitude target stays in meters here. Each place that shows it
            // converts it to feet.
            float targetAltitude = 0f;
            if (autopilotAltitudeTargetState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotAltitudeTargetState, out targetAltitude);
            }

            // Draw order sets the layering. The attitude background goes first, then the reference
            // symbol, deviation scales, tapes and header, so later items paint over earlier ones.
            if (state.Page == 0)
            {
                // A second snap-to-grid push, nested inside the one above. It is popped at the end
                // of this page block.
                rc.PushSnapImageToGrid(false);

                DrawAttitudeIndicator(rc, bank, pitch);
                AttituReference(rc);
                RenderGlidePath(ref state, rc);
                RenderAirspeed(ref state, rc, airspeed);
                RenderHeadingIndicator(rc, heading);
                RenderAltimeter(rc, altitude);

                // A black strip across the top holds the annunciators, and the white line marks
                // its lower edge.
                rc.DrawRectangle(new Rectangle(0, 0, 320, 13), Color.Black, Color.Transparent, 1f, 0f);
                rc.DrawLine(new Vector2(0, 13), new Vector2(320, 13), Color.White, 1f);

                // Only the GPS source is labelled "GPS". Any other NavSource shows "LAC" in the
                // top-left cell.
                if (state.NavSource == NavSource.GPS)
                {
                    rc.DrawString("GPS", 0, 1, 56, 13, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);
                }
                else
                {
                    rc.DrawString("LAC", 0, 1, 56, 13, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);
                }
                // The annunciators default to off when their handles are missing.
                var headingOn = false;
                if (autopilotHeadingOnState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotHeadingOnState, out headingOn);
                }
                var altitudeOn = false;
                if (autopilotAltitudeOnState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotAltitudeOnState, out altitudeOn);
                }
                var apOn = false;
                if (autopilotOnState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotOnState, out apOn);
                }
                if (headingOn)
                {
                    rc.DrawString("HDG", 54, 1, 34, 13, fontDejaVuSansCondensedBold8, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);
                }

                if (altitudeOn)
                {
                    rc.DrawString("ALT", 165, 1, 44, 13, fontDejaVuSansCondensedBold8, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);

                    var rect = new Rectangle(207, 1, 68, 13);
                    // The altitude target in feet is right-aligned, with 16 px kept for the "ft"
                    // unit. A target of 1000 m, for example, shows as 3281.
                    rc.DrawString($"{Math.Round(FlightSimUtils.ConvertMetersToFeet(targetAltitude))}", rect.X, rect.Y, rect.Width - 16, rect.Height, fontDejaVuSansCondensedBold8, Color.LightGreen, TextFormatFlags.CenterVertical | TextFormatFlags.Right);
                    rc.DrawString("ft", rect.Right - 15, rect.Y, 15.0f, 12.0f, fontDejaVuSansCondensedBold6, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);
                }

                if (apOn)
                {
                    rc.DrawString("AP", 105, 1, 26, 13, fontDejaVuSansCondensedBold8, Color.LightGreen, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);
                }

                // Two short grey separators at x 102 and x 159 split the header into cells.
                rc.BeginPath();
                rc.MoveTo(102, 2);
                rc.LineTo(102, 11);
                rc.MoveTo(159, 2);
                rc.LineTo(159, 11);
                rc.Stroke(Color.LightGray, 1f);
                rc.ClosePath();

                DrawVerticalSpeed(rc, verticalSpeed);

                // Ground speed box at the bottom left. The speed is rounded to whole knots and the
                // unit is written as a stacked "k" and "t".
                rc.DrawRectangle(new Rectangle(0, 220, 65, 20), Color.Black, Color.Gray, 1f, 0.0f);
                rc.DrawString($"{Math.Round(groundSpeed)}", 0, 220, 55, 20, fontDejaVuSansCondensedBold10, Color.Magenta, TextFormatFlags.CenterVertical | TextFormatFlags.Right);
                rc.DrawString("GS", 5, 220, 60, 15, fontDejaVuSansCondensedBold6, Color.Gray, TextFormatFlags.Bottom | TextFormatFlags.Left);
                rc.DrawString("k\nt", 55, 222, 10, 17, fontDejaVuSansCondensedBold6, Color.Magenta, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);

                // The selected-altitude box shows the same target as the ALT annunciator, in a
                // larger font, whether or not altitude hold is on.
                var altitudeRec = new Rectangle(233, 13, 87, 21);

                rc.DrawRectangle(altitudeRec, Color.Black, Color.White, 1f, 0.0f);
                rc.DrawString($"{Math.Round(FlightSimUtils.ConvertMetersToFeet(targetAltitude))}", altitudeRec.X, altitudeRec.Y, altitudeRec.Width - 16, altitudeRec.Height, fontDejaVuSansCondensedBold12, Color.LightBlue, TextFormatFlags.CenterVertical | TextFormatFlags.Right);
                rc.DrawString("f\nt", altitudeRec.Right - 15, altitudeRec.Y + 2, 15, 19, fontDejaVuSansCondensedBold6, Color.LightBlue, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);


                // The bug icon sits at the left of the selected-altitude box, rotated 90° and
                // drawn at 60% scale.
                int bugX = 234 + 5;
                int bugY = 12 + 11;
                var bugAngle = MathHelper.ToRadians(90.0f);
                var bugScale = 0.6f;
                InstrumentUtils.RenderBug(rc, bugX, bugY, bugAngle, bugScale, false);

                var inRec = new Rectangle(233, 220, 87, 21);
                rc.DrawRectangle(inRec, Color.Black, Color.White, 1f, 0.0f);
                // Barometric setting box. The value shown is the fixed text "29.92".
                rc.DrawString("29.92", inRec.X, inRec.Y, inRec.Width - 16, inRec.Height, fontDejaVuSansCondensedBold12, Color.LightBlue, TextFormatFlags.CenterVertical | TextFormatFlags.Right);
                rc.DrawString("i\nn", inRec.Right - 15, inRec.Y + 2, 15, 19, fontDejaVuSansCondensedBold6, Color.LightBlue, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);

                // The slip-skid ball and the turn-rate bar are drawn last, so they sit over the
                // attitude background.
                DrawSlipSkid(rc);
                DrawTurnRate(rc);

                // Balances the inner snap push made at the start of the page-0 block.
                rc.Pop();
            }
            // Page 1 replaces the whole page-0 layout with the HSI, and it is not nested in
            // another push.
            if (state.Page == 1)
            {
                UpdateHSI(ref state, heading, groundSpeed, gameTime, rc);
            }


            // The power-loss dialog and battery gauge draw over either page.
            if (state.PowerLostTime > 0.0f)
            {
                // The dialog is centred: (320 − 205) / 2 = 57 and (240 − 140) / 2 = 50 give its
                // top-left corner.
                var dialogWidth = 205;
                var dialogHeight = 140;
                Rectangle dialogRect = new Rectangle((320 - dialogWidth) / 2, (240 - dialogHeight) / 2, dialogWidth, dialogHeight);

                rc.DrawRectangle(dialogRect, Color.Black, Color.White, 2.0f, 4.0f);
                rc.DrawString("External Power Lost", dialogRect.X, dialogRect.Y + 3, dialogRect.Width, dialogRect.Height, fontDejaVuSansCondensedBold10, Color.White, TextFormatFlags.Top | TextFormatFlags.CenterHorizontal);
                rc.DrawString("Press any key to continue\non battery power", dialogRect.X, dialogRect.Y, dialogRect.Width, dialogRect.Height - 10, fontDejaVuSansCondensedBold10, Color.White, TextFormatFlags.Bottom | TextFormatFlags.CenterHorizontal);
                rc.DrawString("Shutting down in:", dialogRect.X, dialogRect.Y + 25, dialogRect.Width, dialogRect.Height, fontDejaVuSansCondensedBold10, Color.Yellow, TextFormatFlags.Top | TextFormatFlags.CenterHorizontal);
                // The countdown shows whole seconds left out of 10. PowerLostTime 3.4 displays 7.
                rc.DrawString($"{Math.Round(10.0f - state.PowerLostTime)}", dialogRect.X, dialogRect.Y, dialogRect.Width, dialogRect.Height, fontDejaVuSansCondensedBold14, Color.Yellow, TextFormatFlags.Middle | TextFormatFlags.CenterHorizontal);

                // The battery drains only inside RenderBatteryLevel, so it runs down only while
                // this dialog is showing.
                RenderBatteryLevel(ref state, rc, gameTime);
            }
            // Balances the PushSnapImageToGrid made after the splash check.
            rc.Pop();
        }

        /// <summary>
        /// Turns the input voltages into the on and booted flags, BootTime, Voltage and AmpDraw. It
        /// writes only to the given State, and Update stores the flags back into the registered
        /// entries.
        /// </summary>
        static void CheckPowerStatus(ref State state)
        {
            bool powerOn = false;
            float inputVoltage = 0.0f;
            // The highest voltage of all inputs is used, so any single input above 23 V powers the
            // unit. With no inputs the voltage stays 0 and the unit stays off.
            for (int i = 0; i < state.InputVoltageHandle.Length; ++i)
            {
                float voltage;
                // With two inputs at 24 V and 12 V, inputVoltage ends at 24 and the unit is
                // powered.
                StateManager.GetValue(state.InputVoltageHandle[i], out voltage);
                inputVoltage = Math.Max(voltage, inputVoltage);
            }
            state.Voltage = inputVoltage;
            // The comparison is strict, so exactly 23.0 V counts as no power.
            if (state.Voltage > 23.0f)
            {
                powerOn = true;
            }
            if (!powerOn)
            {
                // Power loss clears both flags at once, and this method has no battery fallback.
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                // BootTime is reset only on the off→on transition. Holding power does not restart
                // the splash.
                if (!state.IsOn)
                {
                    state.BootTime = 0.0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2.0f;
            }

            // After this point BootTime is forced to float.MaxValue, so a booted unit never shows
            // the splash. Losing power clears IsBooted above, so the next power-up starts at 0 and
            // shows it again.
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Draws the turn-rate bar along the bottom edge. It has a faint baseline and centre tick,
        /// two outlined markers 40 to 43 px each side of centre, and a magenta trend bar sized from
        /// the aircraft's turn rate.
        /// </summary>
        static void DrawTurnRate(RenderingContext rc)
        {
            var turnRateRect = new Rectangle(91, 230, 141, 11);
            // The baseline and centre tick are stroked at half opacity. The Pop restores full
            // opacity for the markers.
            rc.PushOpacity(0.5f);
            rc.BeginPath();
            rc.MoveTo(turnRateRect.X, turnRateRect.Y);
            rc.LineTo(turnRateRect.Right, turnRateRect.Y);
            rc.MoveTo(turnRateRect.Center.X, turnRateRect.Y);
            rc.LineTo(turnRateRect.Center.X, turnRateRect.Bottom);
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();
            rc.Pop();
            rc.BeginPath();
            // Black lines at ±40 and ±43 px with light grey lines at ±41 and ±42 px between them
            // give each marker a dark outline.
            rc.MoveTo(turnRateRect.Center.X - 43, turnRateRect.Bottom);
            rc.LineTo(turnRateRect.Center.X - 43, turnRateRect.Top);
            rc.MoveTo(turnRateRect.Center.X - 40, turnRateRect.Bottom);
            rc.LineTo(turnRateRect.Center.X - 40, turnRateRect.Top);
            rc.MoveTo(turnRateRect.Center.X + 43, turnRateRect.Bottom);
            rc.LineTo(turnRateRect.Center.X + 43, turnRateRect.Top);
            rc.MoveTo(turnRateRect.Center.X + 40, turnRateRect.Bottom);
            rc.LineTo(turnRateRect.Center.X + 40, turnRateRect.Top);
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();
            rc.BeginPath();
            rc.MoveTo(turnRateRect.Center.X - 42, turnRateRect.Bottom);
            rc.LineTo(turnRateRect.Center.X - 42, turnRateRect.Top);
            rc.MoveTo(turnRateRect.Center.X - 41, turnRateRect.Bottom);
            rc.LineTo(turnRateRect.Center.X - 41, turnRateRect.Top);
            rc.MoveTo(turnRateRect.Center.X + 42, turnRateRect.Bottom);
            rc.LineTo(turnRateRect.Center.X + 42, turnRateRect.Top);
            rc.MoveTo(turnRateRect.Center.X + 41, turnRateRect.Bottom);
            rc.LineTo(turnRateRect.Center.X + 41, turnRateRect.Top);
            rc.Stroke(Color.LightGray, 1.0f);
            rc.ClosePath();

            if (UserAircraft.Instance != null)
            {
                // Unlike the other readings, the turn rate comes from UserAircraft.Instance and
                // not from turnRateState. It is clamped to ±5, the bar's range, before it is
                // mapped onto the bar.
                float x = InstrumentUtils.ToControlX(-5, 5, ref turnRateRect, Math.Max(-5, Math.Min(5, UserAircraft.Instance.State.TurnRate)));
                // Rates strictly between −0.1 and 0.1 draw no bar.
                if (UserAircraft.Instance.State.TurnRate >= 0.1)
                {
                    // The bar runs from the centre to 3 px short of the mapped x, and the 3 px
                    // arrowhead fills the gap. Math.Max keeps the width from going negative when x
                    // lies within 3 px of the centre.
                    var rect = new Rectangle(turnRateRect.Center.X, turnRateRect.Y + 1, (int)Math.Max(0.0f, x - turnRateRect.Center.X - 3), turnRateRect.Height - 2);
                    rc.DrawRectangle(rect, Color.Magenta, Color.Transparent, 1.0f, 0.0f);
                    rc.BeginPath();
                    rc.AddTriangle(rect.Right, rect.Y, rect.Right + 3, rect.Center.Y, rect.Right, rect.Bottom);
                    rc.Fill(Color.Magenta);
                    rc.ClosePath();
                }
                else if (UserAircraft.Instance.State.TurnRate <= -0.1)
                {
                    // Mirror of the right-turn case: the width is measured leftward from the
                    // centre, and the arrowhead sits on the left edge.
                    var w = Math.Max(0, (int)(turnRateRect.Center.X - x) - 3);
                    var rect = new Rectangle(turnRateRect.Center.X - w, turnRateRect.Y + 1, w, turnRateRect.Height - 2);
                    rc.DrawRectangle(rect, Color.Magenta, Color.Transparent, 1.0f, 0.0f);
                    rc.BeginPath();
                    rc.AddTriangle(rect.Left, rect.Y, rect.Left, rect.Bottom, rect.Left - 3, rect.Center.Y);
                    rc.Fill(Color.Magenta);
                    rc.ClosePath();
                }
            }
        }

        /// <summary>
        /// Draws a slip-skid indicator: a white ball centred at (160, 215) between two bars at the
        /// edges of a 30 px box. It takes no input, so the ball never moves.
        /// </summary>
        static void DrawSlipSkid(RenderingContext rc)
        {
            var slipSkidRect = new Rectangle(145, 203, 30, 24);

            // The black outline is drawn first and the white fill second, on the same 9 px radius.
            rc.DrawCircle(slipSkidRect.Center.X, slipSkidRect.Center.Y, 9, Color.Black, 1.5f, 0.0f, 360f);
            rc.BeginPath();
            rc.AddCircle(slipSkidRect.Center.X, slipSkidRect.Center.Y, 9);
            rc.Fill(Color.White);
            rc.ClosePath();

            // Left and right bars, 5 px wide, at x 145 and x 170.
            rc.DrawRectangle(new Rectangle(slipSkidRect.X, slipSkidRect.Y, 5, slipSkidRect.Height), Color.White, Color.Black, 1.0f, 0.0f);
            rc.DrawRectangle(new Rectangle(slipSkidRect.Right - 5, slipSkidRect.Y, 5, slipSkidRect.Height), Color.White, Color.Black, 1.0f, 0.0f);

        }

        static void DrawVerticalSpeed(RenderingContext rc, float verticalSpeed)
        {
            // The tape occupies the right edge, from x 297 to 320 and y 33 to 220.
            var vsRec = new Rectangle(297, 33, 23, 187);

            // The tape spans −1300 to +1300 ft/min. There is a tick every 100 and a long, labelled
            // tick every 500, with labels in hundreds, so −500 reads "5".
            float rangeMax = 2000 + 600;
            float rangeMin = -rangeMax / 2;
            float rangeMax2 = rangeMax / 2;

            int step = 5;

            double start = Math.Floor(rangeMin / step);

            Vector2 temp0 = Vector2.Zero;
            Vector2 temp1 = Vector2.Zero;

            float y;

            rc.BeginPath();
            // The loop visits 27 values from −1300 to 1300. The modulo test also matches 0, which
            // the check below excludes.
            for (double t = rangeMin; t <= rangeMax2; t += 100)
            {
                float len = 3.0f;
                bool render = false;
                if ((t % 500) == 0)
                {
                    len = 7;
                    render = true;
                }

                if (t >= rangeMin && t <= rangeMax2)
                {
                    // The zero line is left out of the tick path.
                    if (t != 0)
                    {
                        float xx = InstrumentUtils.ToControl(rangeMin, rangeMax2, ref vsRec, t);
                        temp0.X = vsRec.Right - len;
                        temp0.Y = xx;
                        temp1.X = vsRec.Right;
                        temp1.Y = xx;
                        rc.MoveTo(temp0.X, temp0.Y);
                        rc.LineTo(temp1.X, temp1.Y);
                        if (render)
                        {
                            // Labels sit left of the tick, right-aligned, in a 7 px high box
                            // around the tick's y.
                            Rectangle rect = new Rectangle(vsRec.X, (int)temp0.Y - 2, (int)(vsRec.Width - len - 2.0f), 7);
                            rc.DrawString((Math.Abs(t / 100)).ToString(), ref rect, fontDejaVuSansCondensedBold7, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Right);
                        }
                    }
                }
            }

            rc.Stroke(Color.White, 1f);
            rc.ClosePath();

            rc.BeginPath();
            // The pointer is clamped to the tape ends, so rates beyond ±1300 ft/min pin at the
            // edge.
            y = InstrumentUtils.ToControl(rangeMin, rangeMax2, ref vsRec, Math.Max(rangeMin, Math.Min(rangeMax2, verticalSpeed)));
            // The pointer is a white triangle with its tip on the tape's right edge, at the
            // clamped rate.
            rc.AddTriangle(vsRec.Right, y, vsRec.Right - 6, y + 5, vsRec.Right - 6, y - 5);
            rc.Fill(Color.White);
            rc.Stroke(Color.Black, 1f);
            rc.ClosePath();
        }

        static void RenderHeadingIndicator(RenderingContext rc, float heading)
        {
            // The tape runs across the top under the header, from x 65 for 188 px. The clip pushed
            // next spans only x 64 to 232, so ticks past 232 are cut where the altitude tape
            // begins.
            var recHeading = new Rectangle(65, 14, 188, 25);

            // Dimmed surround
            rc.PushClip(new Rectangle(64, 13, 168, 25));
            rc.PushOpacity(0.3f);
            rc.FillRectangle(recHeading.X, recHeading.Y, recHeading.Width, recHeading.Height, Color.Black, 0.0f);
            rc.Pop();

            const int searchWindowSize = 50;

            // The tape shows ±25° around the current heading, with a tick per degree, long ticks
            // every 5° and labels every 10°.
            var centerH = ((float)MathHelper.ToDegrees(heading));

            // The centre is not wrapped, so near north the window runs past 360 or below 0. Only
            // the labels are folded back into range below.
            var rangeMinH = centerH - searchWindowSize * 0.5f;
            var rangeMaxH = centerH + searchWindowSize * 0.5f;

            // Rounding the lower edge down to a whole degree puts every tick on an integer
            // heading.
            var start = (int)(Math.Floor(rangeMinH / 1) * 1);

            var temp0 = Vector2.Zero;
            var temp1 = Vector2.Zero;
            for (double t = start; t <= rangeMaxH; t += 1)
            {
                // Each tick gets its own path and stroke.
                rc.BeginPath();
                float len = 3.0f;
                bool render = false;

                // C# % on a negative double returns −0 for exact multiples, and −0 equals 0, so
                // ticks at −5 or −10 get long marks like the rest.
                if ((t % 5) == 0)
                {
                    len = 7;
                }
                if ((t % 10) == 0)
                {
                    render = true;
                }

                if (t >= rangeMinH && t <= rangeMaxH)
                {
                    float x = InstrumentUtils.ToControlX(rangeMinH, rangeMaxH, ref recHeading, t);
                    temp0.X = x;
                    temp0.Y = recHeading.Bottom - len;
                    temp1.X = x;
                    temp1.Y = recHeading.Bottom;
                    rc.MoveTo(temp0.X, temp0.Y);
                    rc.LineTo(temp1.X, temp1.Y);
                    if (render)
                    {
                        double v = t;
                        // Ticks left of north are folded into 0–359 so they read 350, 340 and so
                        // on rather than negative numbers.
                        while (v < 0)
                        {
                            v = 360 + v;
                        }
                        while (v >= 360)
                        {
                            v = v - 360;
                        }
                        stringBuilder.Clear();
                        stringBuilder.AppendDecimal((int)v, 3);
                        // The label is 20 by 10 px, centred on the tick and placed just above its
                        // top.
                        Rectangle rect = new Rectangle((int)(temp0.X) - 10, (int)(temp0.Y - len) - 8, 20, 10);
                        rc.DrawString(stringBuilder, ref rect, fontDejaVuSansCondensedBold7, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Center);
                    }
                }
                rc.Stroke(Color.White, 1f);
                rc.ClosePath();
            }

            // Shifts down 14 px for the current-heading box, which spans x 143 to 178 and has a
            // pointer at x 160.
            rc.PushTranslation(0, 14);
            rc.FillRectangle(143, 0, 35, 15, Color.Black, 0.0f);

            rc.BeginPath();
            rc.AddTriangle(155, 15, 165, 15, 160, 20);
            rc.Fill(Color.Black);
            rc.ClosePath();

            rc.BeginPath();
            rc.MoveTo(143 + 0, 0 + 1);
            rc.LineTo(143 + 34, 0 + 1);
            rc.LineTo(143 + 34, 0 + 15);
            rc.LineTo(143 + 22, 0 + 15);
            rc.LineTo(143 + 17, 0 + 20);
            rc.LineTo(143 + 12, 0 + 15);
            rc.LineTo(143 + 0, 0 + 15);
            rc.LineTo(143 + 0, 0 + 1);
            rc.Stroke(Color.White, 1f);
            rc.ClosePath();

            stringBuilder.Clear();
            // The readout truncates the heading to whole degrees.
            stringBuilder.AppendDecimal((int)MathHelper.ToDegrees(heading), 3);
            rc.DrawString(stringBuilder, 143, 0, 35, 15, fontDejaVuSansCondensedBold10, Color.White, TextFormatFlags.CenterHorizontal | TextFormatFlags.Middle);

            // Pops the translation. The final Pop below removes the clip pushed at the top.
            rc.Pop();
            rc.Stroke(Color.White, 1f);
            rc.ClosePath();
            rc.Pop();
        }

        static void DrawAttitudeIndicator(RenderingContext rc, float bank, float pitch)
        {
            // Converts pitch into a vertical pixel offset for the horizon and ladder. Worked
            // numbers follow in the comments below.
            float pitchOffset = 0.0f;
            float pitchDegrees = MathHelper.ToDegrees(pitch);
            // The ladder scale is 120 px per 30°, which is 4 px per degree. It matches d = -(y *
            // 4) below, so 5° nose up gives a pitchOffset of -20 px.
            pitchOffset += -pitchDegrees * 120.0f / 30.0f;

            // These four transforms rotate the horizon about the fixed point (160, 127) rather
            // than about the pitch-shifted origin. The middle pair moves back by pitchOffset,
            // rotates, then moves forward again.
            rc.PushTranslation(320 * 0.5f, 127.0f - pitchOffset);

            rc.PushTranslation(0.0f, pitchOffset);
            rc.PushRotation(-bank);
            rc.PushTranslation(0.0f, -pitchOffset);

            // The sky fills a 1500 px square, and the ground then repaints everything from the
            // horizon down, so the order of these two fills matters.
            rc.FillRectangle(-750.0f, -750.0f, 1500.0f, 1500.0f, new Color(69, 96, 172), 0.0f);
            rc.FillRectangle(-750.0f, 0.0f, 1500.0f, 1500.0f, new Color(156, 86, 39), 0.0f);
            // The horizon line lies at local y 0. With pitch 5° the outer translation puts it at
            // screen y 147, which is 20 px below 127, before the bank rotation.
            rc.DrawLine(new Vector2(-380, 0.0f), new Vector2(380.0f, 0.0f), Color.White, 2.0f);

            // The ladder loop runs over 73 values from −90 to 90 in steps of 2.5. The value 0 is
            // skipped because the horizon line already marks it.
            float dspace = 10.0f;
            float size = 120.0f;
            float d = size;
            for (float y = -90.0f; y <= 90.0f; y += 2.5f)
            {
                if (y != 0.0f)
                {
                    // Half of each rung is drawn each side of centre: 18 px total for a 2.5° rung,
                    // 34 for 5° and 50 for 10°.
                    int h = 18;
                    bool drawText = false;
                    // Steps of 2.5 are exact in binary floating point, so these modulo tests hit
                    // exactly on every 5° and 10° rung.
                    if ((y % 10) == 0.0f)
                    {
                        h = 50;
                        drawText = true;
                    }
                    else if ((y % 5) == 0.0f)
                    {
                        h = 34;
                    }

                    // Ladder lines fade with their distance from the current pitch. Opacity passes
                    // 0.1 only within about 21° of it, for example 1.5 at 0° away and 0.83 at 10°
                    // away.
                    var opacity = 0.5f + (1.0f - (Math.Abs(y - pitchDegrees) / 15.0f));
                    if (opacity > 0.1f)
                    {
                        // The rung's y follows the scale of 4 px per degree, so the 10° rung sits
                        // 40 px above the horizon.
                        d = -(y * 4f);
                        rc.PushOpacity(opacity);
                        rc.BeginPath();
                        rc.MoveTo(0 - h / 2, d);
                        rc.LineTo(h / 2, d);
                        rc.Stroke(Color.White, 2.0f);
                        rc.ClosePath();
                        if (drawText)
                        {
                            stringBuilder.Clear();
                            stringBuilder.AppendDecimal((int)Math.Abs(y), 0);
                            // The same number is written on both sides of a 10° rung. On the left
                            // it is right-aligned to end 8 px before the rung, and on the right it
                            // is left-aligned 8 px past it.
                            rc.DrawString(stringBuilder, size * -1.0f, (int)d - 10, size - h / 2 - 8, 20, fontDejaVuSansCondensedBold10, Color.White, TextFormatFlags.Right | TextFormatFlags.CenterVertical);
                            rc.DrawString(stringBuilder, h / 2 + 8, d - 10, 120.0f, 20, fontDejaVuSansCondensedBold10, Color.White, TextFormatFlags.Left | TextFormatFlags.CenterVertical);
                        }
                        // Pops the per-rung opacity.
                        rc.Pop();
                    }
                    d += dspace;
                }
            }

            // The four Pops undo the translation, the two inner translations and the rotation
            // pushed above. They must stay paired with those pushes.
            rc.Pop();
            rc.Pop();

            rc.Pop();
            rc.Pop();

            // The bank scale is centred at (160, 135) and rotates with the bank, while the pointer
            // drawn last stays fixed.
            rc.PushTranslation(320 * 0.5f, 135.0f);
            rc.PushRotation(-bank);
            rc.PushTranslation(0.0f, 0.0f);
            // An arc of radius 85 from 210° to 330° covers the upper part of the circle and spans
            // ±60° of bank.
            rc.DrawCircle(0.0f, 0.0f, size - 35, Color.White, 2.0f, 210, 330);

            rc.BeginPath();
            // The zero-bank triangle has its tip at y −85 on the arc, which is screen y 50 when
            // level. There it meets the tip of the fixed pointer below.
            rc.AddTriangle(0, -85, -6, -96, 6, -96);
            rc.Fill(Color.White);
            rc.ClosePath();

            var rangeMin2 = MathHelperD.ToRadians(210);
            var rangeMax2 = MathHelperD.ToRadians(330);

            var recRadius = 85;
            var px = 0.0f;
            var py = 0.0f;
            rc.BeginPath();

            for (int i = 0; i < degrees.Length; ++i)
            {
                // Adding 270 makes a bank of 0 point straight up in screen coordinates, where y
                // grows downward. Indices 0, 2, 7 and 9 are ±60° and ±30°, and they get the long
                // ticks.
                float t = degrees[i] + 270;
                var tilelen = 5;
                switch (i)
                {
                    case 0:
                    case 2:
                    case 7:
                    case 9:
                        tilelen = 10;
                        break;
                }
                var tr = MathHelper.ToRadians(t);
                // For example, index 0 is −60°, so t is 210°. Cos and sin give (−73.6, −42.5) on
                // the 85 px radius, and the long tick runs out to 95 px.
                var ax = (float)(px + Math.Cos(tr) * recRadius);
                var ay = (float)(py + Math.Sin(tr) * recRadius);
                var bx = (float)(px + Math.Cos(tr) * (recRadius + tilelen));
                var by = (float)(py + Math.Sin(tr) * (recRadius + tilelen));

                rc.MoveTo(ax, ay);
                rc.LineTo(bx, by);
            }
            rc.Stroke(Color.White, 2.0f);
            rc.ClosePath();

            // Pops the inner translation, the rotation and the centre translation of the bank
            // scale.
            rc.Pop();
            rc.Pop();
            rc.Pop();

            rc.BeginPath();
            // Fixed pointer with its tip at (160, 50), pointing up at the rotating zero mark.
            rc.AddTriangle(320 * 0.5f, 50, 320 * 0.5f + 6, 61, 320 * 0.5f - 6, 61);
            rc.Fill(Color.White);
            rc.ClosePath();
        }

        /// <summary>
        /// Draws the HSI page. A compass card centred at (160, 128) rotates with heading and
        /// carries the autopilot heading bug. When a nav source has a name, a bearing pointer,
        /// course needle, deviation bar and desired-course line are added. Fixed boxes for
        /// distance, ground speed, selected heading and current heading go on top.
        /// </summary>
        private static void UpdateHSI(ref State state, float heading, float groundSpeed, GameTime gameTime, RenderingContext rc)
        {
            float nav1Course = 0.0f;
            float nav1LocalizerAngle = 0.0f;
            double gpsLongitude = 0.0f;
            double gpsLatitude = 0.0f;
            double gpsAltitude = 0.0f;
            string name = string.Empty;
            float bearingToNext = 0.0f;

            float lateralDeviation = 0.0f;
            float desiredCourse = 0.0f;

            double g_latitude = 0.0f;
            double g_longitude = 0.0f;

            // The aircraft's own position is the start point of the bearing to the active waypoint
            // or station.
            if (latitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(latitudeState, out g_latitude);
            }
            if (longitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(longitudeState, out g_longitude);
            }

            double distanceToNext = 0.0d;


            if (gpsDesiredTrackState != StateHandle.Invalid)
            {
                StateManager.GetValue(courseState, out desiredCourse);
                desiredCourse = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(desiredCourse)));
            }
            // Both branches fill the same locals, so the drawing below differs by source only in
            // colour, label and deviation scale.
            if (state.NavSource == NavSource.GPS)
            {
                if (gpsDesiredTrackState != StateHandle.Invalid)
                {
                    StateManager.GetValue(gpsDistanceToNextState, out distanceToNext);
                    StateManager.GetValue(gpsDesiredTrackState, out nav1Course);
                    StateManager.GetValue(gpsCrossTrackDistanceState, out lateralDeviation);
                    StateManager.GetValue(gpsNameState, out name);
                    StateManager.GetValue(gpsAltitudeState, out gpsAltitude);
                    StateManager.GetValue(gpsLongitudeState, out gpsLongitude);
                    StateManager.GetValue(gpsLatitudeState, out gpsLatitude);
                    // The result of Geodesy.Bearing is treated as degrees. It is made magnetic and
                    // then turned into radians to match the heading.
                    bearingToNext = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(g_latitude, g_longitude, gpsLatitude, gpsLongitude)));
                }
            }
            else
            {
                if (nav1CourseState != StateHandle.Invalid)
                {
                    StateManager.GetValue(nav1DistanceState, out distanceToNext);
                    StateManager.GetValue(nav1CourseState, out nav1Course);
                    StateManager.GetValue(nav1AltitudeState, out gpsAltitude);
                    StateManager.GetValue(nav1LongitudeState, out gpsLongitude);
                    StateManager.GetValue(nav1LatitudeState, out gpsLatitude);
                    StateManager.GetValue(nav1NameState, out name);
                    StateManager.GetValue(nav1LocalizerAngleState, out nav1LocalizerAngle);
                    // The NAV 1 course is converted to magnetic in degrees and then back to
                    // radians.
                    nav1Course = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(nav1Course)));
                    bearingToNext = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(g_latitude, g_longitude, gpsLatitude, gpsLongitude)));
                }
            }

            bool hasNavigation = false;
            // A non-empty source name is the only test for whether course, bearing and distance
            // are drawn.
            if (!string.IsNullOrEmpty(name))
            {
                hasNavigation = true;
            }

            // Ring radius in px. The ticks, labels, needles and bug are all placed relative to it.
            float distance = 104.0f;

            // This translation stays until the end of the HSI drawing, while the card rotation is
            // popped after the labels.
            rc.PushTranslation(320 * 0.5f, 128.0f);
            rc.PushRotation(-heading);

            rc.BeginPath();
            // The loop takes 72 steps of 5°, and the test inside sorts each into a 10 px tick, a 5
            // px tick or a skip.
            for (int k = 0; k < 360; k += 5)
            {
                // Ticks go every 5° and the 10° ones are longer. Multiples of 30 are skipped here
                // because the next loop draws them thicker.
                rc.PushRotation((float)((k) * Math.PI * 2.0f / 360));
                if ((k % 30) != 0)
                {
                    if ((k % 10) == 0)
                    {
                        rc.MoveTo(distance - 10, 0.0f);
                        rc.LineTo(distance - 0, 0.0f);
                    }
                    else if ((k % 5) == 0)
                    {
                        rc.MoveTo(distance - 5, 0.0f);
                        rc.LineTo(distance - 0, 0.0f);
                    }
                }

                // Each tick's rotation is popped here, so the rotations do not pile up across
                // iterations.
                rc.Pop();
            }
            rc.Stroke(Color.White, 1.0f);
            rc.ClosePath();

            rc.BeginPath();
            // Twelve 15 px ticks, one every 30°, stroked 2 px wide.
            for (int i = 0; i < 360; i += 30)
            {
                rc.PushRotation((float)((i) * Math.PI * 2.0f / 360));
                rc.MoveTo(distance - 15, 0.0f);
                rc.LineTo(distance - 0, 0.0f);
                rc.Pop();
            }
            rc.Stroke(Color.White, 2.0f);
            rc.ClosePath();

            for (int i = 0; i < 360; i += 30)
            {
                rc.PushRotation((float)((i) * Math.PI * 2.0f / 360));
                // Labels sit 29 px inside the ring, on a radius of 75 px.
                rc.PushTranslation(-0.0f, -(distance - 29));
                // The added rotation cancels both the tick angle and the card rotation, so the
                // letters and numbers stay upright.
                rc.PushRotation((float)(-((i) * Math.PI * 2.0f / 360)) + heading);

                stringBuilder.Clear();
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
                    // Other 30° marks show the heading in tens, so 30 reads "3" and 120 reads
                    // "12".
                    stringBuilder.AppendDecimal((int)(i / 10), 0);
                }

                // Measuring the text lets it be centred on the label point.
                var dims = rc.MeasureString(fontDejaVuSansCondensedBold12, stringBuilder);
                rc.PushTranslation(-(dims.X) * 0.5f, -(dims.Y) * 0.5f);
                rc.DrawString(stringBuilder, 0.0f, 0.0f, fontDejaVuSansCondensedBold12, Color.White);
                rc.Pop();

                // Pops the upright rotation, the inward translation and the tick rotation.
                rc.Pop();
                rc.Pop();
                rc.Pop();
            }
            // Removes the card rotation. From here each pointer applies its own angle minus the
            // heading.
            rc.Pop();

            // An inner ring of radius 60 px that does not rotate.
            rc.DrawCircle(0.0f, 0.0f, distance - 44, Color.White, 1.0f, 0, 360);

            float nav1Bearing = 0.0f;
            if (autopilotHeadingTargetState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotHeadingTargetState, out nav1Bearing);
            }
            // The heading bug sits at the autopilot heading target, measured relative to the
            // current heading, on the outer ring.
            rc.PushRotation((float)nav1Bearing - heading);
            // The bug sits on the ring, 104 px out along its direction.
            rc.PushTranslation(0, -distance);

            int x = 0;
            int y = 0;
            float angle = 0.0f;
            float scale = 1.0f;
            InstrumentUtils.RenderBug(rc, x, y, angle, scale, false);

            rc.Pop();
            rc.Pop();

            if (hasNavigation)
            {
                // GPS needles are magenta, and those of other sources are light green.
                Color navColor = Color.Magenta;
                if (state.NavSource != NavSource.GPS)
                {
                    navColor = Color.LightGreen;
                }
                int navType = 1;

                // The bearing pointer is cyan and points along the bearing to the next waypoint or
                // station, relative to heading.
                Color color = new Color(109, 204, 220);
                rc.PushRotation((float)(bearingToNext) - heading);

                rc.BeginPath();
                // Two 20 px shafts run from 60 to 80 px out on each side of centre, and an
                // arrowhead at 75 px points toward the bearing.
                rc.MoveTo(0.0f, -80.0f);
                rc.LineTo(0.0f, -60.0f);
                rc.MoveTo(0.0f, 80.0f);
                rc.LineTo(0.0f, 60.0f);

                rc.MoveTo(0.0f, -75.0f);
                rc.LineTo(0 + 10, -65.0f);
                rc.MoveTo(0.0f, -75.0f);
                rc.LineTo(0 - 10, -65.0f);
                rc.Stroke(color, 3.0f);
                rc.ClosePath();

                rc.PushTranslation(0.0f, -(distance - (44 - 22)));
                rc.Pop();

                rc.Pop();

                // Course frame: its y axis points along the course relative to heading, and its x
                // axis runs across it.
                rc.PushRotation((float)(nav1Course) - heading);

                rc.BeginPath();

                // Deviation dots sit at 25 and 50 px on each side of centre. A full-scale
                // deflection reaches 60 px, just past the outer dot.
                rc.AddCircle(-50, 0, 4);
                rc.AddCircle(-25, 0, 4);
                rc.AddCircle(25, 0, 4);
                rc.AddCircle(50, 0, 4);
                rc.Stroke(Color.White, 1.0f);
                rc.ClosePath();

                rc.BeginPath();
                // The two needle segments run from 99 to 49 px out in both directions. This leaves
                // a gap of 98 px for the deviation bar.
                rc.AddRectangle(-2, -distance + 5, 4, 50);
                rc.AddRectangle(-2, distance - 5 - 50, 4, 50);
                rc.Fill(navColor);
                rc.ClosePath();

                // Arrowhead at −(104 − 22) = −82 px, with its tip at −102, just inside the ring.
                rc.PushTranslation(0.0f, -(distance - (44 - 22)));
                rc.BeginPath();
                rc.AddTriangle(-12, 0, 0, -20, 0, -5);
                rc.AddTriangle(0, -5, 0, -20, 12, 0);
                rc.Fill(navColor);
                rc.ClosePath();
                rc.Pop();

                if (navType != 0)
                {
                    // A second arrowhead at −(104 − 85) = −19 px, just above the centre on the
                    // course axis.
                    rc.PushTranslation(0.0f, -(distance - (107 - 22)));
                    rc.BeginPath();
                    rc.AddTriangle(-10, 0, 0, -18, 0, -3);
                    rc.AddTriangle(0, -3, 0, -18, 10, 0);
                    rc.Fill(navColor);
                    rc.ClosePath();
                    rc.Pop();
                }
                else
                {
                    rc.PushTranslation(0.0f, -(distance - (145 - 22)));
                    rc.BeginPath();
                    rc.AddTriangle(-10, 0, 0, 3, 0, 18);
                    rc.AddTriangle(0, 3, 10, 0, 0, 18);
                    rc.Fill(navColor);
                    rc.ClosePath();
                    rc.Pop();
                }

                float fullScaleDeviation = 560;
                float deviationBarOffset = 0;
                if (state.NavSource == NavSource.GPS)
                {
                    fullScaleDeviation = 560;
                    // GPS deviation uses 560 m as full scale, which maps to 60 px, with the sign
                    // inverted. A cross-track value of −280 m moves the bar +30 px. For LOC, 2.5°
                    // is full scale.
                    deviationBarOffset = Math.Max(-60, Math.Min(60, (float)(-lateralDeviation / fullScaleDeviation) * 60));
                }
                else
                {
                    fullScaleDeviation = 2.5f;
                    deviationBarOffset = Math.Max(-60, Math.Min(60, (float)(MathHelper.ToDegrees(nav1LocalizerAngle) / fullScaleDeviation) * 60));
                }

                // The bar spans −49 to 51 px along the course and is shifted across it by the
                // deviation offset.
                rc.PushTranslation(deviationBarOffset, 0.0f);
                rc.BeginPath();
                rc.AddRectangle(-2, -distance + 55, 4, 100);
                rc.Fill(navColor);
                rc.ClosePath();
                rc.Pop();

                // Ends the course frame pushed for the needle.
                rc.Pop();

                stringBuilder.Clear();
                if (state.NavSource == NavSource.GPS)
                {
                    stringBuilder.AppendFormat("GPS");
                }
                else
                {
                    stringBuilder.AppendFormat("LOC");
                }

                // The source label is centred 32 px up and left of the card centre.
                var dims = rc.MeasureString(fontDejaVuSansCondensedBold10, stringBuilder);
                rc.PushTranslation(-32.0f, -32.0f);
                rc.PushTranslation(-(dims.X) * 0.5f, -(dims.Y) * 0.5f);
                rc.DrawString(stringBuilder, 0.0f, 0.0f, fontDejaVuSansCondensedBold10, navColor);
                rc.Pop();
                rc.Pop();

                // The desired-course line is drawn in its own rotation, with a triangle marker
                // just past the ring at 105 px.
                rc.PushRotation((float)(desiredCourse) - heading);
                int len = 5;
                int len2 = 5;
                rc.BeginPath();
                // The course line is dashed, 5 px on and 5 px off, out to the 104 px ring radius.
                for (int i = 0; i < distance;)
                {
                    rc.MoveTo(0, -i);
                    rc.LineTo(0, -i - len2);
                    i += len2 + len;
                }
                rc.Stroke(Color.White, 1.0f);
                rc.ClosePath();
                rc.PushTranslation(0.0f, -(distance + 1.0f));
                rc.BeginPath();
                rc.AddTriangle(-5, 0, 5, 0, 0, 5);
                rc.Fill(navColor);
                rc.ClosePath();
                rc.Pop();
                rc.Pop();
            }

            rc.BeginPath();
            // Seven fixed marks every 45°, from 45 to 315, sit 10 to 20 px outside the ring. The
            // 0° position is left for the heading box.
            for (int i = 45; i < 360; i += 45)
            {
                rc.PushRotation((float)((i) * Math.PI * 2.0f / 360));
                rc.MoveTo(0.0f, -distance - 10);
                rc.LineTo(0.0f, -distance - 20);
                rc.Pop();
            }
            rc.Stroke(Color.White, 2.0f);
            rc.ClosePath();

            // Pops the centre translation pushed before the card.
            rc.Pop();

            if (hasNavigation)
            {
                // Distance box at the top right, shown only while a navigation source is active.
                rc.DrawRectangle(new Rectangle(234, 0, 86, 31), Color.Black, Color.LightBlue, 1f, 0f);
                rc.DrawString("DST NM", 235, 1, 84, 12, fontDejaVuSansCondensedBold6, Color.White, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
                stringBuilder.Clear();
                // Distance arrives in meters and is truncated to whole nautical miles, padded to
                // three digits.
                stringBuilder.AppendDecimal((int)FlightSimUtils.ConvertMetersToNauticalMiles((float)distanceToNext), 3);
                rc.DrawString(stringBuilder, 235, 13, 84, 16, fontDejaVuSansCondensedBold12, Color.Magenta, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
            }

            //GS KT
            rc.DrawRectangle(new Rectangle(0, 210, 66, 30), Color.Black, Color.Gray, 1f, 0f);
            rc.DrawString("GS KT", 16, 211, 33, 11, fontDejaVuSansCondensedBold6, Color.White, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
            stringBuilder.Clear();
            // Ground speed is floored rather than rounded on this page. The primary page rounds
            // it.
            stringBuilder.AppendDecimal((int)Math.Floor(groundSpeed), 3);
            rc.DrawString(stringBuilder, 2, 222, 62, 17, fontDejaVuSansCondensedBold12, Color.Magenta, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);

            // Desired Heading
            Color c = new Color(109, 204, 220);
            // Selected-heading box at the bottom right, with the bug icon at its left edge.
            Rectangle yyy = new Rectangle(234, 220, 86, 20);
            rc.DrawRectangle(yyy, Color.Black, Color.LightBlue, 1f, 0f);
            var headingBugX = 237;
            var headingBugY = 230;
            var headingBugAngle = MathHelper.ToRadians(90);
            var headingBugScale = 0.6f;
            InstrumentUtils.RenderBug(rc, headingBugX, headingBugY, headingBugAngle, headingBugScale, false);
            float nav1BugHeading = 0.0f;
            if (autopilotHeadingTargetState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotHeadingTargetState, out nav1BugHeading);
            }
            stringBuilder.Clear();
            // Truncated to whole degrees and followed by a degree sign.
            stringBuilder.AppendDecimal((int)MathHelper.ToDegrees(nav1BugHeading), 3);
            stringBuilder.Append("\u00b0");
            rc.DrawString(stringBuilder, yyy.X + 10, yyy.Y, yyy.Width - 5, yyy.Height, fontDejaVuSansCondensedBold12, c, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);

            // Outline of the current-heading box at top centre, with its pointer tip at (160, 24)
            // above the card.
            rc.BeginPath();
            rc.MoveTo(140, 0);
            rc.LineTo(184, 0);
            rc.LineTo(184, 17);
            rc.LineTo(167, 17);
            rc.LineTo(160, 24);
            rc.LineTo(153, 17);
            rc.LineTo(141, 17);
            rc.LineTo(141, 0);
            rc.Stroke(Color.White, 1.0f);
            rc.ClosePath();

            stringBuilder.Clear();
            stringBuilder.AppendDecimal((int)MathHelper.ToDegrees(heading), 3);
            stringBuilder.Append("\u00b0");
            rc.DrawString(stringBuilder, 140, 0, 45, 18, fontDejaVuSansCondensedBold12, Color.White, TextFormatFlags.CenterHorizontal | TextFormatFlags.CenterVertical);
        }

        /// <summary>
        /// Drains the battery, refreshes the remaining-time estimate every 5 s and draws a gauge at
        /// the top left. The gauge shows the time on its left half and a five-cell bar on its right
        /// half.
        /// </summary>
        private static void RenderBatteryLevel(ref State state, RenderingContext rc, GameTime gameTime)
        {
            // Alias to the stored level, so the assignment below writes the state directly.
            ref float batteryLevel = ref state.BatteryLevel;

            float previousBatteryLevel = batteryLevel;
            float depletionPerSecond = 0.00008f;
            // At 0.00008 per second a full battery lasts 1 / 0.00008 = 12500 s, about 3 h 28 min.
            batteryLevel = (previousBatteryLevel - depletionPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds);
            // Clamps the level at 0, so a long frame cannot take it negative.
            state.BatteryLevel = Math.Max(0.0f, state.BatteryLevel);
            // Remaining time is re-estimated every 5 s from the drop over that interval. Level 0.5
            // with a 0.0004 drop gives 0.5 × 5 / 0.0004 = 6250 s, shown as 01:44.
            if (state.NextBatteryUpdateTime < gameTime.TotalGameTime.TotalSeconds)
            {
                double batteryDuration = 5.0;
                float batteryDepletedInUpdateTime = state.PreviousBatteryLevel - state.BatteryLevel;
                // A zero drop keeps the previous estimate instead of dividing by zero.
                if (batteryDepletedInUpdateTime != 0.0f)
                {
                    double batteryTime = (double)state.BatteryLevel * batteryDuration / (double)batteryDepletedInUpdateTime;
                    state.BatteryTime = (float)batteryTime;
                }
                state.PreviousBatteryLevel = state.BatteryLevel;
                // The next estimate is due 5 s after this one, not 5 s after the previous due
                // time.
                state.NextBatteryUpdateTime = gameTime.TotalGameTime.TotalSeconds + batteryDuration;
            }

            if (state.BatteryLevel == 0.0f)
            {
                state.BatteryLevel = 1.0f;
            }

            // Gauge box at the top left, 66 by 18 px. Its left half holds the time.
            Rectangle batteryRect = new Rectangle(0, 14, 66, 18);
            rc.DrawRectangle(batteryRect, Color.Black, Color.LightGray, 1.0f, 0.0f);
            // ts.Hours is the hour component (0–23), so estimates of a day or more wrap in this
            // display.
            TimeSpan ts = TimeSpan.FromSeconds((double)state.BatteryTime);
            stringBuilder.Clear();
            stringBuilder.AppendDecimal((int)ts.Hours, 2);
            stringBuilder.AppendFormat(":");
            stringBuilder.AppendDecimal((int)ts.Minutes, 2);
            // The time text fills the left 33 px of the box.
            rc.DrawString(stringBuilder, batteryRect.X, batteryRect.Y, batteryRect.Width / 2, batteryRect.Height, fontDejaVuSansCondensedBold7, Color.White, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);

            int bh = 10;
            int bmargin = 4;
            // This works out to a 24 by 10 px outline at (37, 18). X is the centre 33 plus 4, and
            // Y is 14 plus (18 − 10) / 2.
            Rectangle batteryProgressRect = new Rectangle(batteryRect.Center.X + bmargin, batteryRect.Y + (batteryRect.Height - bh) / 2, batteryRect.Width / 2 - bmargin * 2 - 1, bh);
            rc.BeginPath();
            // The outline has a 1 px step on the right, from 3 px below the top to 3 px above the
            // bottom, like a battery terminal.
            rc.MoveTo(batteryProgressRect.X, batteryProgressRect.Y);
            rc.LineTo(batteryProgressRect.Right - 1, batteryProgressRect.Y);
            rc.LineTo(batteryProgressRect.Right - 1, batteryProgressRect.Y + 3);
            rc.LineTo(batteryProgressRect.Right, batteryProgressRect.Y + 3);
            rc.LineTo(batteryProgressRect.Right, batteryProgressRect.Bottom - 3);
            rc.LineTo(batteryProgressRect.Right - 1, batteryProgressRect.Bottom - 3);
            rc.LineTo(batteryProgressRect.Right - 1, batteryProgressRect.Bottom);
            rc.LineTo(batteryProgressRect.X, batteryProgressRect.Bottom);
            rc.LineTo(batteryProgressRect.X, batteryProgressRect.Y);
            rc.Stroke(Color.White, 1.0f);

            Rectangle batteryInsideRect = batteryProgressRect;
            // Shrinking by 2 px on each side gives a 20 by 6 px inner bar at (39, 20).
            batteryInsideRect.Inflate(-2, -2);

            float progress = InstrumentUtils.ToControlX(0, 1, ref batteryInsideRect, state.BatteryLevel);
            // The inner bar is 66/2 − 8 − 1 = 24 px wide, deflated to 20 px. That gives (20 − 4) /
            // 5 = 3 px cells, five of them with 1 px gaps, which fill 19 px.
            int cells = (batteryInsideRect.Width - (4)) / 5;

            // Clipping to the progress x reveals only as many cells as the charge covers, instead
            // of resizing each cell.
            rc.PushClip(new Rectangle(batteryInsideRect.X, batteryInsideRect.Y, (int)(progress - batteryInsideRect.X), batteryInsideRect.Height));
            rc.BeginPath();
            int cellX = batteryInsideRect.X;
            for (int i = 0; i < CircuitCount; ++i)
            {
                rc.AddRectangle(cellX, batteryInsideRect.Y, cells, batteryInsideRect.Height);
                cellX += cells + 1;
            }
            Color color = Color.LightGreen;
            // The bar is red below 20%, yellow below 41% and green otherwise.
            if (state.BatteryLevel < 0.2f)
            {
                color = Color.Red;
            }
            else if (state.BatteryLevel < 0.41f)
            {
                color = Color.Yellow;
            }
            rc.Fill(color);
            // Pops the clip that limits the cells to the charge level.
            rc.Pop();
        }

        /// <summary>
        /// Draws the deviation scales on the attitude page. A horizontal course-deviation scale
        /// under the attitude area is drawn for every source, and a vertical glideslope scale only
        /// for non-GPS sources.
        /// </summary>
        static void RenderGlidePath(ref State state, RenderingContext rc)
        {
            // Returns when the GPS cross-track handle is invalid, whatever the active source.
            if (gpsCrossTrackDistanceState == StateHandle.Invalid)
                return;

            float range = 2.5f;
            float range2 = 2.5f;
            float glidescopeError = 0.0f;
            float crosstrackError = 0.0f;
            string name = string.Empty;

            if (state.NavSource == NavSource.GPS)
            {
                // For GPS the pointer scale is ±560, while the dots still sit at 1 and 2 on a ±2.5
                // scale. The dots therefore mark 40% and 80% of full scale, which is 224 m and 448
                // m.
                range = 560.0f;
                StateManager.GetValue(gpsCrossTrackDistanceState, out crosstrackError);
                StateManager.GetValue(gpsNameState, out name);
                // The cross-track sign is flipped here, as it is in the map-page deviation bar, so
                // both pages deflect the same way.
                crosstrackError *= -1.0f;
            }
            else
            {
                // The angles arrive in radians and are turned into degrees, so with range 2.5 the
                // dots at 1 and 2 mark 1° and 2°.
                StateManager.GetValue(nav1LocalizerAngleState, out crosstrackError);
                StateManager.GetValue(nav1GlideslopeAngleState, out glidescopeError);
                StateManager.GetValue(nav1NameState, out name);
                crosstrackError = MathHelper.ToDegrees(crosstrackError);
                glidescopeError = MathHelper.ToDegrees(glidescopeError);
            }

            bool hasNavigation = false;
            if (!string.IsNullOrEmpty(name))
            {
                hasNavigation = true;
            }

            // Scales are drawn only when the active source reports a non-empty name. The vertical
            // scale appears only for the LOC source.
            if (hasNavigation)
            {
                if (state.NavSource != NavSource.GPS)
                {
                    // Vertical scale at x 222 to 234 and y 68 to 185, with a translucent black
                    // fill and then a light grey outline.
                    Rectangle gp = new Rectangle(222, 68, 12, 117);
                    rc.PushOpacity(0.3f);
                    rc.DrawRectangle(gp, Color.Black, Color.Transparent, 1.0f, 0.0f);
                    rc.Pop();
                    rc.DrawRectangle(gp, Color.Transparent, Color.LightGray, 1.0f, 0.0f);
                    // Four dots at ±1 and ±2 on a ±2.5 scale.
                    float y = InstrumentUtils.ToControl(-range2, range2, ref gp, 1);
                    rc.DrawCircle(gp.Center.X, y, 3, Color.LightGray, 1.0f, 0.0f, 360);
                    y = InstrumentUtils.ToControl(-range2, range2, ref gp, 2);
                    rc.DrawCircle(gp.Center.X, y, 3, Color.LightGray, 1.0f, 0.0f, 360);
                    y = InstrumentUtils.ToControl(-range2, range2, ref gp, -1);
                    rc.DrawCircle(gp.Center.X, y, 3, Color.LightGray, 1.0f, 0.0f, 360);
                    y = InstrumentUtils.ToControl(-range2, range2, ref gp, -2);
                    rc.DrawCircle(gp.Center.X, y, 3, Color.LightGray, 1.0f, 0.0f, 360);
                    // The glideslope pointer maps with its bounds reversed relative to the dots,
                    // which flips its direction of travel.
                    y = InstrumentUtils.ToControl(range, -range, ref gp, Math.Min(range, Math.Max(-range, glidescopeError)));
                    rc.PushTranslation(gp.Center.X, y);
                    // The pointer is a 6 px square rotated 45°, so it reads as a diamond.
                    rc.PushRotation(MathHelper.ToRadians(45));
                    rc.DrawRectangle(new Rectangle(-3, -3, 6, 6), Color.LightGreen, Color.Transparent, 1.0f, 0.0f);
                    rc.Pop();
                    rc.Pop();
                }

                // Horizontal scale at x 101 to 218 and y 187 to 199, with a centre line.
                Rectangle temp = new Rectangle(101, 187, 117, 12);
                rc.PushOpacity(0.3f);
                rc.DrawRectangle(temp, Color.Black, Color.Transparent, 1.0f, 0.0f);
                rc.Pop();
                rc.DrawRectangle(temp, Color.Transparent, Color.LightGray, 1.0f, 0.0f);
                rc.BeginPath();
                rc.MoveTo(temp.Center.X, temp.Y);
                rc.LineTo(temp.Center.X, temp.Bottom);
                rc.Stroke(Color.LightGray, 1.0f);
                rc.ClosePath();

                float x = InstrumentUtils.ToControlX(-range2, range2, ref temp, 1);
                rc.DrawCircle(x, temp.Center.Y, 3, Color.LightGray, 1.0f, 0.0f, 360);
                x = InstrumentUtils.ToControlX(-range2, range2, ref temp, 2);
                rc.DrawCircle(x, temp.Center.Y, 3, Color.LightGray, 1.0f, 0.0f, 360);
                x = InstrumentUtils.ToControlX(-range2, range2, ref temp, -1);
                rc.DrawCircle(x, temp.Center.Y, 3, Color.LightGray, 1.0f, 0.0f, 360);
                x = InstrumentUtils.ToControlX(-range2, range2, ref temp, -2);
                rc.DrawCircle(x, temp.Center.Y, 3, Color.LightGray, 1.0f, 0.0f, 360);

                // The pointer is clamped to ±range, so it stops at the ends of the scale.
                x = InstrumentUtils.ToControlX(-range, range, ref temp, Math.Min(range, Math.Max(-range, crosstrackError)));
                rc.PushTranslation(x, temp.Center.Y);
                rc.PushRotation(MathHelper.ToRadians(45));
                rc.DrawRectangle(new Rectangle(-3, -3, 6, 6), Color.LightGreen, Color.Transparent, 1.0f, 0.0f);
                rc.Pop();
                rc.Pop();
            }
        }

        /// <summary>
        /// Draws the fixed aircraft reference: two wing bars and a chevron, each built from a
        /// bright yellow upper part and a darker lower part with black outlines. The whole symbol
        /// is shifted down 7 px, so the chevron tip lands on (160, 127), the point the horizon
        /// rotates about.
        /// </summary>
        private static void AttituReference(RenderingContext rc)
        {
            rc.PushTranslation(0.0f, 7.0f);
            Color darkyellow = new Color(127, 128, 51);
            rc.BeginPath();
            // Left bar from x 77 to 101, pointed at x 104 toward the centre.
            rc.AddRectangle(320 * 0.5f - 83, 115.0f, 24, 5);
            rc.AddTriangle(320 * 0.5f - 59, 115.0f, 320 * 0.5f - 56, 115.0f + 5, 320 * 0.5f - 59, 115.0f + 5);
            rc.Fill(Color.Yellow);
            rc.ClosePath();
            rc.BeginPath();
            rc.AddRectangle(320 * 0.5f - 83, 115.0f + 5, 24, 5);
            rc.AddTriangle(320 * 0.5f - 59, 115.0f + 5, 320 * 0.5f - 56, 115.0f + 5, 320 * 0.5f - 59, 115.0f + 5 + 5);
            rc.Fill(darkyellow);
            rc.ClosePath();
            rc.BeginPath();
            rc.MoveTo(320 * 0.5f - 83, 115.0f);
            rc.LineTo(320 * 0.5f - 59, 115.0f);
            rc.LineTo(320 * 0.5f - 56, 115.0f + 5);
            rc.LineTo(320 * 0.5f - 59, 115.0f + 5 + 5);
            rc.LineTo(320 * 0.5f - 83, 115.0f + 5 + 5);
            rc.LineTo(320 * 0.5f - 83, 115.0f);
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();

            rc.BeginPath();
            // Right bar from x 218 to 242, pointed at x 215 toward the centre.
            rc.AddRectangle(320 * 0.5f + 58, 115.0f, 24, 5);
            rc.AddTriangle(320 * 0.5f + 58, 115.0f, 320 * 0.5f + 58, 115.0f + 5, 320 * 0.5f + 55, 115.0f + 5);
            rc.Fill(Color.Yellow);
            rc.ClosePath();
            rc.BeginPath();
            rc.AddRectangle(320 * 0.5f + 58, 115.0f + 5, 24, 5);
            rc.AddTriangle(320 * 0.5f + 58, 115.0f + 5, 320 * 0.5f + 58, 115.0f + 5 + 5, 320 * 0.5f + 55, 115.0f + 5);
            rc.Fill(darkyellow);
            rc.ClosePath();
            rc.BeginPath();
            rc.MoveTo(320 * 0.5f + 58, 115.0f);
            rc.LineTo(320 * 0.5f + 58 + 27, 115.0f);
            rc.LineTo(320 * 0.5f + 58 + 27, 115.0f + 10.0f);
            rc.LineTo(320 * 0.5f + 58, 115.0f + 10.0f);
            rc.LineTo(320 * 0.5f + 58 - 3, 115.0f + 5.0f);
            rc.LineTo(320 * 0.5f + 58, 115.0f);
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();


            rc.BeginPath();
            // Left half of the chevron: a bright outer triangle and a darker inner one that share
            // the tip at (160, 120).
            rc.AddTriangle(320 * 0.5f - 51, 145.0f, 320 * 0.5f, 120.0f, 320 * 0.5f - 35, 145.0f);
            rc.Fill(Color.Yellow);
            rc.Stroke(Color.Black, 1.0f);
            rc.BeginPath();
            rc.AddTriangle(320 * 0.5f - 35, 145.0f, 320 * 0.5f, 120.0f, 320 * 0.5f - 22, 145.0f);
            rc.Fill(new Color(127, 128, 51));
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();

            rc.BeginPath();
            // Right half of the chevron, mirrored.
            rc.AddTriangle(320 * 0.5f + 35, 145.0f, 320 * 0.5f, 120.0f, 320 * 0.5f + 49, 145.0f);
            rc.Fill(Color.Yellow);
            rc.Stroke(Color.Black, 1.0f);
            rc.BeginPath();
            rc.AddTriangle(320 * 0.5f + 20, 145.0f, 320 * 0.5f, 120.0f, 320 * 0.5f + 35, 145.0f);
            rc.Fill(new Color(127, 128, 51));
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();

            // Pops the 7 px shift.
            rc.Pop();
        }

        /// <summary>
        /// Draws the altitude tape along the right column: ticks, labels and the target bug. It
        /// also draws a rolling readout in a boxed window, made of a 20 ft reel and separate
        /// hundreds, thousands and ten-thousands reels.
        /// </summary>
        private static void RenderAltimeter(RenderingContext rc, float altitudeMSL)
        {
            var recAltitude = new Rectangle(234, 14, 86, 226);
            rc.PushOpacity(0.3f);
            rc.FillRectangle(recAltitude.X, recAltitude.Y, recAltitude.Width, recAltitude.Height, Color.Black, 0);
            rc.Pop();

            const int searchWindowSize = 400;

            var centerH = altitudeMSL;
            var rangeMinH = centerH - searchWindowSize * 0.5f;
            var rangeMaxH = centerH + searchWindowSize * 0.5f;
            const int step = 20;
            // The altitude tape spans ±200 around the current altitude, with ticks every 20 and
            // longer, labelled ticks every 100.
            var start = Math.Floor(rangeMinH / step) * step;

            var temp0 = Vector2.Zero;
            var temp1 = Vector2.Zero;

            rc.BeginPath();


            for (var t = start; t <= rangeMaxH; t += step)
            {
                var len = 8.0f;
                var drawTitle = false;
                // As on the heading tape, exact negative multiples give −0 from %, which still
                // compares equal to 0.
                if ((t % 100) == 0)
                {
                    len = 12.0f;
                    drawTitle = true;
                }
                if (t >= rangeMinH && t <= rangeMaxH)
                {
                    // ToControl places the tick's value on the vertical span of the tape.
                    float y = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAltitude, t);
                    temp0.X = recAltitude.Left + len;
                    temp0.Y = y;
                    temp1.X = recAltitude.Left;
                    temp1.Y = y;
                    rc.MoveTo(temp0.X, temp0.Y);
                    rc.LineTo(temp1.X, temp1.Y);
                    if (drawTitle)
                    {
                        // The label begins 8 px right of the tick and is left-aligned.
                        var rec4 = new Rectangle((int)(recAltitude.X + len + 8), (int)(temp0.Y - 10), recAltitude.Width, 20);
                        stringBuilder.Clear();
                        stringBuilder.AppendDecimal((int)t, 0);
                        rc.DrawString(stringBuilder, ref rec4, fontDejaVuSansCondensedBold12, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Left);
                    }
                }
            }

            
            rc.Stroke(Color.White, 1f);
            rc.ClosePath();


            float targetAltitude = 0f;
            if (autopilotAltitudeTargetState != StateHandle.Invalid)
            {
                StateManager.GetValue(autopilotAltitudeTargetState, out targetAltitude);
            }
            // The target is converted from meters to feet before it is placed on the tape. The bug
            // is drawn even when the target falls outside the window.
            targetAltitude = FlightSimUtils.ConvertMetersToFeet(targetAltitude);
            float target = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAltitude, targetAltitude);
            int bugX = recAltitude.X;
            float bugY = target;
            var bugAngle = MathHelper.ToRadians(90.0f);
            var bugScale = 1.25f;

            // The bug sits on the tape's left edge at the target's y, rotated 90° and drawn at
            // 125% scale.
            InstrumentUtils.RenderBug(rc, bugX, bugY, bugAngle, bugScale, true);

            // The readout box is shifted down 8 px. Its left window then covers y 114 to 140 and
            // its reel window y 103 to 152, close to rec2 and rec3, which clip the digits.
            rc.PushTranslation(0, 8f);
            rc.FillRectangle(245, 106, 41, 26, Color.Black, 0.0f);
            rc.FillRectangle(245 + 41, 95, 27, 49, Color.Black, 0.0f);
            rc.BeginPath();
            // The arrow on the left edge points at the tape, with its tip at (238, 118.5) before
            // the shift.
            rc.AddTriangle(245, 112.5f, 245, 124.5f, 245 - 7, 118.5f);
            rc.Fill(Color.Black);
            rc.ClosePath();
            rc.BeginPath();
            rc.MoveTo(245, 105);
            rc.LineTo(245 + 41, 105);
            rc.LineTo(245 + 41, 95);
            rc.LineTo(245 + 41 + 27, 95);
            rc.LineTo(245 + 41 + 27, 95 + 49);
            rc.LineTo(245 + 41, 95 + 49);
            rc.LineTo(245 + 41, 95 + 37);
            rc.LineTo(245, 95 + 37);
            rc.LineTo(245, 124.5f);
            rc.LineTo(245 - 7, 118.5f);
            rc.LineTo(245, 112.5f);
            rc.LineTo(245, 105);
            rc.Stroke(Color.White, 1.0f);
            rc.ClosePath();
            rc.Pop();

            Rectangle rec2 = new Rectangle(245, 113, 42, 26);
            Rectangle rec3 = new Rectangle(245 + 41, 102, 27, 51);
            // The width and height of a "0" glyph set the reel row height and the column spacing.
            var dimensions = rc.MeasureString(fontDejaVuSansCondensedBold14, "0");

            // bounceFunc is passed as the reelStart flag of the higher reels. It hides their
            // leading zeros below 100, 1000 and 10000.
            var bounceFunc = false;
            rc.PushClip(rec3);
            {
                // The lowest reel counts in 20 ft units. At 1250 ft, f is 62 and floating is 0.5,
                // so the reel is halfway between 1240 and 1260.
                var f = (float)Math.Floor(altitudeMSL / 20.0);
                var floating = altitudeMSL / 20.0f - f;
                var y = rec2.Center.Y - dimensions.Y * 0.5f;
                // The 20 ft reel fills the reel window at x 286 and draws rows of the last two
                // digits.
                var numberBounds = new Rectangle((int)(rec3.X - 0 * dimensions.X), (int)y, rec3.Width, (int)dimensions.Y);
                // f * 20 passes the 20 ft step at or below the altitude, so 1250 ft passes 1240.
                RenderReelAltitudeNumber(rc, f * 20, floating, dimensions, numberBounds, bounceFunc);
            }
            rc.Pop();

            rc.PushClip(rec2);
            {
                var f = (float)Math.Floor(altitudeMSL / 100.0);
                var floating = altitudeMSL / 100.0f - f;

                // The hundreds reel stays still for the first 80% of each 100 ft and rolls only in
                // the last 20 ft. At 190 ft the fraction is 0.9, which maps to 1 - 0.1/0.2 = 0.5,
                // half rolled.
                if (floating >= 0.80)
                {
                    floating = 1.0f - (1.0f - floating) / (0.2f);
                }
                else
                {
                    floating = 0.0f;
                }

                // bounceFunc is never cleared once set, so the higher reels inherit it. This is
                // consistent, because any altitude below 100 is also below 1000 and 10000.
                if (altitudeMSL < 100.0f)
                {
                    bounceFunc = true;
                }
                var y = rec2.Center.Y - dimensions.Y * 0.5f;
                // The hundreds reel sits one glyph width left of the 20 ft reel, in the 12 pt
                // font. The thousands and ten-thousands reels follow at two and three widths left,
                // in 14 pt.
                var numberBounds = new Rectangle((int)(rec3.X - 1 * dimensions.X), (int)y, 16, (int)dimensions.Y);
                RenderReelNumber(rc, f, floating, dimensions, numberBounds, bounceFunc, fontDejaVuSansCondensedBold12);
            }
            rc.Pop();

            rc.PushClip(rec2);
            {
                var f = (float)Math.Floor(altitudeMSL / 1000.0);
                var floating = (altitudeMSL / 1000.0f - f);
                if (altitudeMSL < 1000.0f)
                {
                    bounceFunc = true;
                }

                // The thousands reel rolls only in the last 2% (20 ft) of each 1000 ft, and the
                // ten-thousands reel only in the last 0.2%. This keeps each reel in step with the
                // 20 ft reel below it.
                if (floating >= 0.98)
                {
                    floating = 1.0f - (1.0f - floating) / (0.02f);
                }
                else
                {
                    floating = 0.0f;
                }

                var y = rec2.Center.Y - dimensions.Y * 0.5f;
                var numberBounds = new Rectangle((int)(rec3.X - 2 * dimensions.X), (int)y, 16, (int)dimensions.Y);
                RenderReelNumber(rc, f, floating, dimensions, numberBounds, bounceFunc, fontDejaVuSansCondensedBold14);
            }
            rc.Pop();

            rc.PushClip(rec2);
            {
                var f = (float)Math.Floor(altitudeMSL / 10000.0);
                var floating = (altitudeMSL / 10000.0f - f);
                if (floating >= 0.998)
                {
                    floating = 1.0f - (1.0f - floating) / (0.002f);
                }
                else
                {
                    floating = 0.0f;
                }

                if (altitudeMSL < 10000.0f)
                {
                    bounceFunc = true;
                }

                var y = rec2.Center.Y - dimensions.Y * 0.5f;
                var numberBounds = new Rectangle((int)(rec3.X - 3 * dimensions.X), (int)y, 16, (int)dimensions.Y);
                RenderReelNumber(rc, f, floating, dimensions, numberBounds, bounceFunc, fontDejaVuSansCondensedBold14);
            }
            rc.Pop();
        }

        /// <summary>
        /// Only miles per hour converts anything. It goes knots → m/s → mph, and knots are returned
        /// unchanged.
        /// </summary>
        private static void ConvertToCurrentSpeedUnits(ref float speed, SpeedUnits speedUnits)
        {
            if (speedUnits == SpeedUnits.MilesPerHour)
            {
                speed = FlightSimUtils.ConvertMetersPerSecondToMPH(FlightSimUtils.ConvertKnotsToMetersPerSecond(speed));
            }
        }

        /// <summary>
        /// Draws the airspeed tape on the left column: V-speed colour bands, ticks and labels, and
        /// a pointer box. It also draws a rolling readout made of a ones reel and tens, hundreds
        /// and thousands reels.
        /// </summary>
        private static void RenderAirspeed(ref State state, RenderingContext rc, float airspeed)
        {
            Rectangle recAirspeed = new Rectangle(0, 14, 65, 226);
            rc.PushOpacity(0.3f);
            rc.FillRectangle(recAirspeed.X, recAirspeed.Y, recAirspeed.Width, recAirspeed.Height, Color.Black, 0.0f);
            rc.Pop();


            const int searchWindowSize = 50;

            int limit = 20;

            // Airspeed arrives in m/s and is converted to knots. The tape centre never goes below
            // 20 kt, and the window is ±25 kt around it.
            var centerH = Math.Max((float)limit, FlightSimUtils.ConvertMetersPerSecToKnots(airspeed));
            var rangeMinH = centerH - searchWindowSize * 0.5f;
            var rangeMaxH = centerH + searchWindowSize * 0.5f;
            const int step = 5;
            // Rounds the window's lower edge down to a multiple of 5. A centre of 65.3 kt gives a
            // window from 40.3 to 90.3, and the first tick is at 40.
            var start = Math.Floor(rangeMinH / step);
            start *= step;

            // All bands depend only on the mmo handle. When it is invalid, the tape shows ticks
            // and numbers with no colour.
            if (mmoState != StateHandle.Invalid)
            {
                float mmo = 0.0f;
                float vso = 0.0f;
                float vso0 = 0.0f;
                float vno = 0.0f;
                float vne = 0.0f;
                float bestglide = 0.0f;
                float vfe = 0.0f;
                float vx = 0.0f;
                float vy = 0.0f;

                StateManager.GetValue(mmoState, out mmo);
                StateManager.GetValue(vmoState, out vne);
                StateManager.GetValue(vsState, out vso);
                StateManager.GetValue(vs0State, out vso0);
                StateManager.GetValue(vnoState, out vno);
                StateManager.GetValue(bestglideState, out bestglide);
                StateManager.GetValue(vfeState, out vfe);
                StateManager.GetValue(vxState, out vx);
                StateManager.GetValue(vyState, out vy);

                ConvertToCurrentSpeedUnits(ref mmo, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vne, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vso, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vso0, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vno, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref bestglide, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vfe, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vx, state.SpeedUnits);
                ConvertToCurrentSpeedUnits(ref vy, state.SpeedUnits);

                var airspeedGreen = InstrumentUtils.GarminSpeedTapeGreen;
                var airspeedYellow = InstrumentUtils.GarminYellow;


                // The bands run red from 20 kt to vs0, green from vs to vno, yellow from vno to
                // vne, red from vne up to 500, and white on a narrower strip from vs0 to vfe.
                float lowRedBandBottom = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, 20);
                float lowRedBandTop = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, vso0);


                rc.BeginPath();
                // Bands are 7 px strips on the tape's right edge, each sized from two mapped
                // speeds.
                rc.AddRectangle(recAirspeed.Right - 7, lowRedBandTop, 7, lowRedBandBottom - lowRedBandTop);
                rc.Fill(Color.Red);
                rc.ClosePath();

                float greenBandBottom = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, vso);
                float greenBandTop = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, vno);
                rc.BeginPath();
                rc.AddRectangle(recAirspeed.Right - 7, greenBandTop, 7, greenBandBottom - greenBandTop);
                rc.Fill(airspeedGreen);
                rc.ClosePath();


                {
                    float yellowBandBottom = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, vno);
                    float yellowBandTop = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, vne);
                    rc.BeginPath();
                    rc.AddRectangle(recAirspeed.Right - 7, yellowBandTop, 7, yellowBandBottom - yellowBandTop);
                    rc.Fill(airspeedYellow);
                    rc.ClosePath();
                }


                {
                    float vneTop = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, vne);
                    float highRedBandTop = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, 500);
                    rc.BeginPath();
                    rc.AddRectangle(recAirspeed.Right - 7, highRedBandTop, 7, vneTop - highRedBandTop);
                    rc.Fill(Color.Red);
                    rc.ClosePath();
                }

                float whiteBandTop = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, vfe);
                float whiteBandBottom = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, vso0);
                rc.BeginPath();
                // The white band is a narrower 3 px strip painted last, over the outer edge of the
                // others.
                rc.AddRectangle(recAirspeed.Right - 3, whiteBandTop, 3, whiteBandBottom - whiteBandTop);
                rc.Fill(Color.White);
                rc.ClosePath();
            }

            var temp0 = Vector2.Zero;
            var temp1 = Vector2.Zero;

            rc.BeginPath();
            // Ticks start at the 5 kt step at or below the window's lower edge, never below 0.
            // Nothing under 20 kt is drawn.
            for (double t = Math.Max(0, start); t <= rangeMaxH; t += step)
            {
                // Ticks below the 20 kt limit are skipped, so the lower end of the tape is blank
                // at low speed.
                if (t >= limit)
                {
                    var len = 8.0f;
                    var drawTitle = false;
                    // Every 10 kt gets a 12 px tick and a label, and the 5 kt ticks between them
                    // are 8 px.
                    if ((t % 10) == 0)
                    {
                        len = 12.0f;
                        drawTitle = true;
                    }
                    if (t >= rangeMinH && t <= rangeMaxH)
                    {
                        float y = InstrumentUtils.ToControl(rangeMinH, rangeMaxH, ref recAirspeed, t);
                        temp0.X = recAirspeed.Right - len;
                        temp0.Y = y;
                        temp1.X = recAirspeed.Right;
                        temp1.Y = y;
                        rc.MoveTo(temp0.X, temp0.Y);
                        rc.LineTo(temp1.X, temp1.Y);
                        if (drawTitle)
                        {
                            stringBuilder.Clear();
                            stringBuilder.AppendDecimal((int)t, 0);
                            // Labels are right-aligned 8 px left of the tick.
                            Rectangle rect = new Rectangle((int)recAirspeed.X, (int)(temp0.Y - 10), (int)(recAirspeed.Width - len - 8.0f), 20);
                            rc.DrawString(stringBuilder, ref rect, fontDejaVuSansCondensedBold12, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Right);
                        }
                    }
                }
            }

            rc.Stroke(Color.White, 1f);
            rc.ClosePath();

            rc.BeginPath();
            // Outline of the readout box. btop is 120 because the tape's centre is y 127, and the
            // right part rises to y 92 and drops to 141 to hold the ones reel.
            var btop = recAirspeed.Center.Y - 7;
            rc.MoveTo(recAirspeed.X + 5, btop);
            rc.LineTo(recAirspeed.X + 40, btop);
            rc.LineTo(recAirspeed.X + 40, btop - 17);
            rc.LineTo(recAirspeed.X + 51, btop - 28);
            rc.LineTo(recAirspeed.X + 62, btop - 17);
            rc.LineTo(recAirspeed.X + 62, btop + 21);
            rc.LineTo(recAirspeed.X + 51, btop + 10);
            rc.LineTo(recAirspeed.X + 40, btop + 20);
            rc.LineTo(recAirspeed.X + 40, btop + 38);
            rc.LineTo(recAirspeed.X + 5, btop + 38);
            rc.LineTo(recAirspeed.X + 5, btop);
            rc.Stroke(Color.White, 1.0f);
            rc.ClosePath();

            var recAirspeedNumber = new Rectangle(recAirspeed.X + 5, recAirspeed.Center.Y - 7, 50, 25);
            // The ones reel window is 20 by 59 px at (40, 120).
            var recAirspeedReel = new Rectangle(recAirspeed.X + 40, recAirspeed.Center.Y - 7, 20, 59);
            var dimensions = rc.MeasureString(fontDejaVuSansCondensedBold14, "0");
            // reelStart starts false. Once the tens, hundreds or thousands check sets it, it stays
            // set for the reels after that one.
            bool reelStart = false;
            rc.PushClip(recAirspeedReel);
            {
                // For example, at 87.3 kt f is 87 and floating is 0.3, so the ones reel shows 7
                // slid 0.3 of a row toward 8.
                var f = (float)Math.Floor(centerH / 1.0);
                var floating = centerH / 1.0f - f;
                var numberBounds = new Rectangle(recAirspeedReel.X - 0 * (int)dimensions.X, (int)(recAirspeedNumber.Center.Y - dimensions.Y * 0.5f), 16, (int)dimensions.Y);
                // At or below the 20 kt floor, the ones and tens reels show a dash instead of
                // digits.
                if (centerH <= limit)
                {
                    rc.DrawString("-", numberBounds.X, numberBounds.Y, numberBounds.Width, numberBounds.Height, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
                }
                else
                {
                    RenderReelNumber(rc, f, floating, dimensions, numberBounds, reelStart, fontDejaVuSansCondensedBold14);
                }
            }
            rc.Pop();

            rc.PushClip(recAirspeedNumber);
            {
                var f = (float)Math.Floor(centerH / 10.0);
                var floating = centerH / 10.0f - f;

                // The tens reel rolls only through the last tenth of each 10 kt. At 19.5 kt the
                // fraction 0.95 maps to 0.5.
                if (floating >= 0.90)
                {
                    floating = 1.0f - (1.0f - floating) / (0.10f);
                }
                else
                {
                    floating = 0.0f;
                }

                // reelStart stays set for the hundreds and thousands reels too, which hides their
                // leading zeros.
                if (centerH < 10.0f)
                {
                    reelStart = true;
                }

                var numberBounds = new Rectangle(recAirspeedReel.X - 1 * (int)dimensions.X, (int)(recAirspeedNumber.Center.Y - dimensions.Y * 0.5f), 16, (int)dimensions.Y);
                if (centerH <= limit)
                {
                    rc.DrawString("-", numberBounds.X, numberBounds.Y, numberBounds.Width, numberBounds.Height, fontDejaVuSansCondensedBold14, Color.White, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
                }
                else
                {
                    RenderReelNumber(rc, f, floating, dimensions, numberBounds, reelStart, fontDejaVuSansCondensedBold14);
                }
            }
            rc.Pop();

            rc.PushClip(recAirspeedNumber);
            {
                var f = (float)Math.Floor(centerH / 100.0);
                var floating = centerH / 100.0f - f;

                // The hundreds reel rolls only over the last 1% of each 100 kt, and the thousands
                // reel over the last 0.1%, which is the last knot before the carry.
                if (floating >= 0.99)
                {
                    floating = 1.0f - (1.0f - floating) / (0.01f);
                }
                else
                {
                    floating = 0.0f;
                }

                if (centerH < 100.0f)
                {
                    reelStart = true;
                }

                // The hundreds reel sits two glyph widths left of the ones reel.
                var numberBounds = new Rectangle(recAirspeedReel.X - 2 * (int)dimensions.X, (int)(recAirspeedNumber.Center.Y - dimensions.Y * 0.5f), 16, (int)dimensions.Y);
                RenderReelNumber(rc, f, floating, dimensions, numberBounds, reelStart, fontDejaVuSansCondensedBold14);
            }
            rc.Pop();

            rc.PushClip(recAirspeedNumber);
            {
                var f = (float)Math.Floor(centerH / 1000.0);
                var floating = centerH / 1000.0f - f;
                if (floating >= 0.999)
                {
                    floating = 1.0f - (1.0f - floating) / (0.001f);
                }
                else
                {
                    floating = 0.0f;
                }
                if (centerH < 1000.0f)
                {
                    reelStart = true;
                }

                var numberBounds = new Rectangle(recAirspeedReel.X - 3 * (int)dimensions.X, (int)(recAirspeedNumber.Center.Y - dimensions.Y * 0.5f), 16, (int)dimensions.Y);
                RenderReelNumber(rc, f, floating, dimensions, numberBounds, reelStart, fontDejaVuSansCondensedBold14);
            }
            rc.Pop();
        }

        /// <summary>
        /// Draws one digit column of a rolling readout. unit is the whole count for this column,
        /// and only its last digit is shown. Rows are stacked one glyph height apart around the
        /// centre of numberBounds, and the caller's clip hides the rows outside the window.
        /// </summary>
        private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
            var start = -3;
            // With reelStart only rows i = 1 and 2 are drawn. The current (zero) digit and the
            // rows below it are left blank, so no leading zero shows, but the next digit can still
            // roll in from above.
            if (reelStart)
            {
                start = 1;
            }
            // Without reelStart, six rows from −3 to 2 are drawn. At unit 87 they read 4, 5, 6, 7,
            // 8 and 9, with 7 at the centre and 8 just above it.
            for (var i = start; i < 3; ++i)
            {
                // unit comes from Math.Floor, so c is a whole number and the interpolated string
                // prints a single digit.
                var c = unit + i;
                // C# % keeps the sign of the dividend, so -1 % 10 is -1. The next line folds it to
                // 9 so the reel wraps 0→9 when scrolling down.
                c = c % 10.0;
                if (c < 0.0) c = 10.0 + c;
                // Row i sits i glyph heights above centre. It then slides down by the fractional
                // part, so floating 0.5 puts the digits halfway between two positions.
                rc.DrawString($"{c}", numberBounds.X, numberBounds.Center.Y - size.Y * 0.5f - i * size.Y + size.Y * floating, numberBounds.Width, size.Y, font, Color.White, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
            }
        }

        /// <summary>
        /// Draws the 20 ft reel of the altimeter: six two-digit rows at 20 ft spacing that slide
        /// with the fractional part.
        /// </summary>
        private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
            var start = 0;
            if (reelStart)
            {
                start = 0;
            }
            // Snaps the reel to the nearest 20 ft and starts three rows below it. For unit 1240
            // the loop draws 1180…1280, shown as 80, 00, 20, 40, 60, 80, with the 1240 row at the
            // centre slot.
            start = (int)(Math.Round(unit / 20.0, MidpointRounding.AwayFromZero) * 20) - 60;

            // floatStart counts rows from −3 to 2 and gives each row its slot relative to the
            // centre, as in RenderReelNumber.
            var floatStart = -3;
            // Six rows, covering 120 ft.
            for (var i = start; i < (start + 120); i += 20)
            {
                var c = i;
                // Only the last two digits are shown. The hundreds and higher digits come from the
                // separate RenderReelNumber reels.
                c = c % 100;
                // The row position follows RenderReelNumber: the centre, minus floatStart rows,
                // plus the sliding fraction.
                Rectangle test = new Rectangle(numberBounds.X, (int)(numberBounds.Center.Y - size.Y * 0.5f - floatStart * size.Y + size.Y * floating), numberBounds.Width, (int)size.Y);
                stringBuilder.Clear();
                stringBuilder.AppendDecimal(c, 2);
                rc.DrawString(stringBuilder, test.X, test.Y, test.Width, test.Height, fontDejaVuSansCondensedBold12, Color.White, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
                ++floatStart;
            }
        }
    }
}
