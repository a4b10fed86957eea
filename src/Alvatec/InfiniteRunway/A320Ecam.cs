/*
 * Keeps one simulated electrical unit and draws gauge pages for it while that unit is booted.
 * Create resolves the unit's switch, voltage and current sources, with aircraft-wide fallbacks,
 * binds a long list of flight-data handles to the instrument name, and loads the logo and fonts.
 * Update runs CheckPowerStatus every frame, which moves the unit between unpowered, waiting for
 * its boot deadline, and booted. Render checks only the stored IsBooted flag. DrawStatusPage then
 * refreshes the electrical readings and calls the upper and lower screen methods, which choose
 * their content from the page state. Page 6 or 7 sends a CircularGaugeInfo through DrawGauge to
 * RenderCircularScale, which lays out text labels around fixed centre coordinates.
 */
using System;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Engine and warning display. It has one power unit and draws pages chosen by the page state.
    /// </summary>
    public static class A320Ecam
    {
        enum Status
        {
            Off = 0,
            Booting = 1,
            On = 2
        }        

        /// <summary>
        /// Power and page state of the display. It is changed only through ref, because it is a
        /// struct.
        /// </summary>
        struct State
        {
            /// <summary>
            /// Create combines a fixed prefix with the instrument handle's name here, and the
            /// result is the owner key for the switch and source lookups.
            /// </summary>
            public string Name;
            public bool IsOn;
            /// <summary>
            /// Starts at 2 from Create. Once the unit is seen unpowered it holds an absolute
            /// game-time deadline in seconds, so a unit that is powered from the first frame boots
            /// once game time passes 2 seconds.
            /// </summary>
            public double BootTime;
            /// <summary>
            /// Added to the current game time to form the deadline. Unlike BootTime, it is never
            /// overwritten after Create.
            /// </summary>
            public double BootDuration;
            /// <summary>
            /// Render draws only while this is true.
            /// </summary>
            public bool IsBooted;

            /// <summary>
            /// Read as a boolean every frame. With no electrical sources, it alone decides power.
            /// </summary>
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            /// <summary>
            /// Bound to the instrument's page state in Create and read as an integer by both screen
            /// methods.
            /// </summary>
            public StateHandle PageState;


            StateHandle[] InputVoltageHandles;
            StateHandle[] InputAmpDrawHandles;
            /// <summary>
            /// These cache element 0 of each source array and are refreshed by CheckPowerStatus and
            /// DrawStatusPage. They stay 0 until a source is first read.
            /// </summary>
            float ampDraw, voltage;
            public int Page;

            /// <summary>
            /// Only element 0 of this array is read. If this array is empty, the power test ignores
            /// voltage and current.
            /// </summary>
            public StateHandle[] InputVoltageHandle
            {
                get { return InputVoltageHandles; }
                internal set { InputVoltageHandles = value; }
            }

            public StateHandle[] InputAmpDrawHandle
            {
                get { return InputAmpDrawHandles; }
                internal set { InputAmpDrawHandles = value; }
            }

            public float AmpDraw
            {
                get { return ampDraw; }
                internal set { ampDraw = value; }
            }

            public float Voltage
            {
                get { return voltage; }
                internal set { voltage = value; }
            }
        }

        /// <summary>
        /// Create binds every handle from here down against the instrument name passed to it.
        /// </summary>
        static StateHandle localTimeState;
        static StateHandle bankState;
        static StateHandle pitchState;
        static StateHandle airspeedState;
        static StateHandle courseState;
        static StateHandle groundspeedState;
        static StateHandle altitudeState;
        static StateHandle altitudeAGLState;
        static StateHandle verticalSpeedState;
        static StateHandle turnRateState;
        static StateHandle headingState;
        static StateHandle trueAirspeedState;
        static StateHandle oatState;
        static StateHandle machSpeedState;
        static StateHandle spoilersState;
        static StateHandle isOnGroundState;
        static StateHandle isOnRunwayState;
        static StateHandle seatbeltSignState;
        static StateHandle noSmokingSignState;
        static StateHandle strobeLightState;
        static StateHandle landingLightState;
        static StateHandle parkingBrakeState;

        static StateHandle airspeedChangeRateState;
        static StateHandle totalFuelRemainingState;
        /// <summary>
        /// Holds the array returned by the batched request in Create, so its length comes from that
        /// call.
        /// </summary>
        static StateHandle[] fuelFlowState;
        static StateHandle engine1N1State;
        static StateHandle engine2N1State;
        static StateHandle engine1TargetN1State;
        static StateHandle engine2TargetN1State;
        static StateHandle engine1EGTState;
        static StateHandle engine2EGTState;

        static StateHandle fuelLeftState;
        static StateHandle fuelRightState;
        static StateHandle fuelCapacityLeftState;
        static StateHandle fuelCapacityRightState;
        static StateHandle fuelLevelLeftState;
        static StateHandle fuelLevelRightState;

        static StateHandle autopilotAltitudeTargetState;
        static StateHandle autopilotHeadingTargetState;
        static StateHandle autopilotHeadingOnState;
        static StateHandle autopilotAltitudeOnState;
        static StateHandle autopilotOnState;
        static StateHandle autopilotSpeedTargetState;
        static StateHandle autopilotSpeedOnState;
        static StateHandle autopilotNavOnState;

        static StateHandle gpsDistanceToNextState;
        static StateHandle gpsDesiredTrackState;
        static StateHandle gpsCrossTrackDistanceState;
        static StateHandle gpsNameState;
        static StateHandle gpsBearingState;
        static StateHandle gpsLatitudeState;
        static StateHandle gpsLongitudeState;
        static StateHandle gpsAltitudeState;
        static StateHandle gpsETEToNextState;

        static StateHandle nav1NameState;
        static StateHandle nav1BearingState;
        static StateHandle nav1GlideslopeAngleState;
        static StateHandle nav1LocalizerAngleState;
        static StateHandle nav1CourseState;
        static StateHandle nav1LatitudeState;
        static StateHandle nav1LongitudeState;
        static StateHandle nav1AltitudeState;
        static StateHandle nav1DistanceState;
        static StateHandle nav1FrequencyState;

        static StateHandle windVelocityState;
        static StateHandle windDirectionState;

        /// <summary>
        /// Holds one entry after Create and is null until then.
        /// </summary>
        static State[] states;

        /// <summary>
        /// Loaded in Create from the content store.
        /// </summary>
        static Texture2D logo;
        /// <summary>
        /// Shared across calls. RenderCircularScale clears it before each use, and Create replaces
        /// it with a new instance.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// These are the ids that FontStore.Load returns in Create. RenderCircularScale draws with
        /// the 16-point id.
        /// </summary>
        static int fontDejaVuSansCondensedBold6, fontDejaVuSansCondensedBold7, fontDejaVuSansCondensedBold8, fontDejaVuSansCondensedBold10, fontDejaVuSansCondensedBold11, fontDejaVuSansCondensedBold12, fontDejaVuSansCondensedBold13, fontDejaVuSansCondensedBold14, fontDejaVuSansCondensedBold16, fontDejaVuSansCondensedBold18, fontDejaVuSansCondensedBold20, fontDejaVuSansCondensedBold22;

        /// <summary>
        /// These hold the gauge layout for the N1 and EGT scales used by pages 7 and 6.
        /// </summary>
        static CircularGaugeInfo n1Info = new CircularGaugeInfo(50.0f, 41.0f, 108, 58.5, 13.5, 4.0, null, 0.1f);
        static CircularGaugeInfo egtInfo = new CircularGaugeInfo(200.0f, 100.0f, 108, 57, 13, 4, null, 0.1f);

        /// <summary>
        /// Releases nothing. The static fields keep their values until the next Create overwrites
        /// them.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // Only one unit exists, so Render and Update loop over a single entry.
            states = new State[1];
            states[0].Name = "ECAM ELECTRICS" + " " + handle.Name;
            // BootDuration copies this first value, so both start at 2 seconds. Only BootTime is
            // later overwritten with an absolute deadline.
            states[0].BootTime = 2.0;
            states[0].BootDuration = states[0].BootTime;

            // inputs[0] is required, because it names the power switch state.
            states[0].IsOnState = StateStore.GetStateHandle(states[0].Name, inputs[0]);
            // The per-unit queries may return empty arrays, which the fallback checks below look
            // for.
            states[0].InputVoltageHandle = StateStore.GetStateHandles(StateStore.Query(states[0].Name, "voltage"));
            states[0].InputAmpDrawHandle = StateStore.GetStateHandles(StateStore.Query(states[0].Name, "de"));
            // The page number is read from the instrument's own state on every render.
            states[0].PageState = StateStore.GetStateHandle(name, "page");

            // The display falls back to aircraft-wide voltage and current when it has no sources
            // of its own.
            if (states[0].InputVoltageHandle.Length == 0)
                states[0].InputVoltageHandle = StateStore.GetStateHandles(StateStore.Query("ELEC VOLTAGE"));
            // If the aircraft-wide query is also empty, the array stays empty and CheckPowerStatus
            // decides power from the switch alone.
            if (states[0].InputAmpDrawHandle.Length == 0)
                states[0].InputAmpDrawHandle = StateStore.GetStateHandles(StateStore.Query("ELEC TOTAL AMPS DRAW"));

            // Render stays silent until an Update sets this to true.
            states[0].IsBooted = false;
            
            // Flight-data handles are keyed on the instrument name, not on the electrics unit
            // name.
            bankState = StateStore.GetStateHandle(name, "bank");
            pitchState = StateStore.GetStateHandle(name, "pitch");
            airspeedState = StateStore.GetStateHandle(name, "airspeed");
            courseState = StateStore.GetStateHandle(name, "course");
            groundspeedState = StateStore.GetStateHandle(name, "groundspeed");
            altitudeState = StateStore.GetStateHandle(name, "altitude");
            altitudeAGLState = StateStore.GetStateHandle(name, "altitudeAGL");
            verticalSpeedState = StateStore.GetStateHandle(name, "verticalspeed");
            turnRateState = StateStore.GetStateHandle(name, "turnrate");
            headingState = StateStore.GetStateHandle(name, "heading");
            trueAirspeedState = StateStore.GetStateHandle(name, "trueairspeed");
            oatState = StateStore.GetStateHandle(name, "oat");
            machSpeedState = StateStore.GetStateHandle(name, "machspeed");
            spoilersState = StateStore.GetStateHandle(name, "spoilers");
            isOnGroundState = StateStore.GetStateHandle(name, "isonground");
            airspeedChangeRateState = StateStore.GetStateHandle(name, "airspeedchangerate");
            totalFuelRemainingState = StateStore.GetStateHandle(name, "gallonsremaining");
            // Two fuel flow handles are requested, one per engine.
            fuelFlowState = StateStore.GetStateHandles("FUEL FLOW", 2, name);
            engine1N1State = StateStore.GetStateHandle(name, "eng1n1");
            engine2N1State = StateStore.GetStateHandle(name, "eng2n1");
            engine1EGTState = StateStore.GetStateHandle(name, "eng1egt");
            engine2EGTState = StateStore.GetStateHandle(name, "eng2egt");
            engine1TargetN1State = StateStore.GetStateHandle(name, "eng1targetn1");
            engine2TargetN1State = StateStore.GetStateHandle(name, "eng2targetn1");

            fuelLeftState = StateStore.GetStateHandle(name, "fuelleft");
            fuelRightState = StateStore.GetStateHandle(name, "fuelright");
            fuelCapacityLeftState = StateStore.GetStateHandle(name, "fuelcapacityleft");
            fuelCapacityRightState = StateStore.GetStateHandle(name, "fuelcapacityright");
            fuelLevelLeftState = StateStore.GetStateHandle(name, "fuellevelleft");
            fuelLevelRightState = StateStore.GetStateHandle(name, "fuellevelright");

            autopilotAltitudeTargetState = StateStore.GetStateHandle(name, "autopilot_altitude_target");
            autopilotHeadingTargetState = StateStore.GetStateHandle(name, "autopilot_heading_target");
            autopilotHeadingOnState = StateStore.GetStateHandle(name, "autopilot_heading_on");
            autopilotAltitudeOnState = StateStore.GetStateHandle(name, "autopilot_altitude_on");
            autopilotOnState = StateStore.GetStateHandle(name, "autopilot_on");
            autopilotSpeedTargetState = StateStore.GetStateHandle(name, "autopilot_airspeed_target");
            autopilotSpeedOnState = StateStore.GetStateHandle(name, "autopilot_speed_on");
            // Uses the same state key as the NAV lamp on the autopilot panel.
            autopilotNavOnState = StateStore.GetStateHandle(name, "gps_to_track");           

            strobeLightState = StateStore.GetStateHandle(name, "lightstrobe");
            landingLightState = StateStore.GetStateHandle(name, "lightlanding");
            parkingBrakeState = StateStore.GetStateHandle(name, "parkingbrake");

            // Content loads happen here, because rendering assumes the logo and font ids are
            // already set.
            logo = YapGame.Instance.ContentStore.Load<Texture2D>("airbus.logo.png");            

            // Discards the builder made by the field initialiser, together with any text it still
            // held.
            stringBuilder = new StringBuilder();            
            fontDejaVuSansCondensedBold6 = FontStore.Load("DejaVuSansCondensed-bold.6.font");
            fontDejaVuSansCondensedBold7 = FontStore.Load("DejaVuSansCondensed-bold.7.font");
            fontDejaVuSansCondensedBold8 = FontStore.Load("DejaVuSansCondensed-bold.8.font");
            fontDejaVuSansCondensedBold10 = FontStore.Load("DejaVuSansCondensed-bold.10.font");
            fontDejaVuSansCondensedBold11 = FontStore.Load("DejaVuSansCondensed-bold.11.font");
            fontDejaVuSansCondensedBold12 = FontStore.Load("DejaVuSansCondensed-bold.12.font");
            fontDejaVuSansCondensedBold13 = FontStore.Load("DejaVuSansCondensed-bold.13.font");
            fontDejaVuSansCondensedBold14 = FontStore.Load("DejaVuSansCondensed-bold.14.font");
            fontDejaVuSansCondensedBold16 = FontStore.Load("DejaVuSansCondensed-bold.16.font");
            fontDejaVuSansCondensedBold18 = FontStore.Load("DejaVuSansCondensed-bold.18.font");
            fontDejaVuSansCondensedBold20 = FontStore.Load("DejaVuSansCondensed-bold.20.font");
            fontDejaVuSansCondensedBold22 = FontStore.Load("DejaVuSansCondensed-bold.22.font");

            gpsDistanceToNextState = StateStore.GetStateHandle(name, "gps_distance_to_next");
            gpsDesiredTrackState = StateStore.GetStateHandle(name, "gps_desired_track");
            gpsCrossTrackDistanceState = StateStore.GetStateHandle(name, "gps_cross_track_distance");
            gpsNameState = StateStore.GetStateHandle(name, "gps_name");
            gpsBearingState = StateStore.GetStateHandle(name, "gps_bearing");
            gpsLatitudeState = StateStore.GetStateHandle(name, "gps_latitude");
            gpsLongitudeState = StateStore.GetStateHandle(name, "gps_longitude");
            gpsAltitudeState = StateStore.GetStateHandle(name, "gps_altitude");
            gpsETEToNextState = StateStore.GetStateHandle(name, "gps_ete_to_next");

            nav1NameState = StateStore.GetStateHandle(name, "nav1_name");
            nav1BearingState = StateStore.GetStateHandle(name, "nav1_bearing");
            nav1GlideslopeAngleState = StateStore.GetStateHandle(name, "nav1_glideslope_angle");
            nav1LocalizerAngleState = StateStore.GetStateHandle(name, "nav1_localizer_angle");
            nav1CourseState = StateStore.GetStateHandle(name, "nav1_course");
            nav1LatitudeState = StateStore.GetStateHandle(name, "nav1_latitude");
            nav1LongitudeState = StateStore.GetStateHandle(name, "nav1_longitude");
            nav1AltitudeState = StateStore.GetStateHandle(name, "nav1_altitude");
            nav1DistanceState = StateStore.GetStateHandle(name, "nav1_distance");
            nav1FrequencyState = StateStore.GetStateHandle(name, "nav1_frequency");

            windVelocityState = StateStore.GetStateHandle(name, "windvelocity");
            windDirectionState = StateStore.GetStateHandle(name, "winddirection");

            seatbeltSignState = StateStore.GetStateHandle(name, "seatbeltsign");
            noSmokingSignState = StateStore.GetStateHandle(name, "nosmokingsign");

            isOnRunwayState = StateStore.GetStateHandle(name, "isonrunway");
            localTimeState = StateStore.GetStateHandle(name, "localtime");
        }

        /// <summary>
        /// Advances the power and boot state every frame. Create must have run first.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            for (int i = 0; i < states.Length; i++)
            {
                // Passing the array slot by ref writes IsOn, BootTime and IsBooted back into the
                // stored struct rather than into a copy.
                CheckPowerStatus(ref states[i]);
            }
        }
        
        /// <summary>
        /// Pages are drawn only while the unit is booted. An unbooted display draws nothing.
        /// </summary>
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            for(int i = 0; i < states.Length; i++)
            {
                // The flag comes from the last CheckPowerStatus. Render does not test power
                // itself, so a unit that lost power since that check still draws.
                if (states[i].IsBooted)
                {
                    // The ref argument lets the voltage refresh in DrawStatusPage persist in the
                    // array.
                    DrawStatusPage(ref states[i], rc, gameTime, width, height);
                }
            }
        }

        /// <summary>
        /// Called only for a booted unit. The readings refreshed here do not change IsOn or
        /// IsBooted; that waits for the next CheckPowerStatus.
        /// </summary>
        private static void DrawStatusPage(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            // Voltage and current are also refreshed in CheckPowerStatus every frame.
            if (state.InputVoltageHandle.Length != 0 && state.InputAmpDrawHandle.Length != 0)
            {
                // Only element 0 of each source array is read.
                state.Voltage = state.InputVoltageHandle[0].AsFloat;
                state.AmpDraw = state.InputAmpDrawHandle[0].AsFloat;
            }
            //draws the page information
            DrawUpperScreen(ref state, rc, gameTime, width, height);
            // The lower screen draws after the upper screen, so its gauges appear on top.
            DrawLowerScreen(ref state, rc, gameTime, width, height);
        }

        /// <summary>
        /// IsOn is set inside the condition. With both sources present, it needs the switch on,
        /// more than 10 volts and a positive current draw.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            // The readings are refreshed before the power test, so the test uses this frame's
            // values rather than those cached by the last render.
            if (state.InputVoltageHandle.Length != 0 && state.InputAmpDrawHandle.Length != 0)
            {
                state.Voltage = state.InputVoltageHandle[0].AsFloat;
                state.AmpDraw = state.InputAmpDrawHandle[0].AsFloat;
            }
            // With either source array empty, the switch alone decides. For example, the switch on
            // with 28 volts and 5 amps gives IsOn true, while 9 volts gives false even with the
            // switch on.
            if (state.IsOn = ((state.InputVoltageHandle.Length > 0 && state.InputAmpDrawHandle.Length > 0) ? state.IsOnState.AsBoolean &&
                state.Voltage > 10 && state.AmpDraw > 0 : state.IsOnState.AsBoolean))
            {
                // BootTime starts at 2 and is otherwise game time plus BootDuration. With
                // non-negative game time this test therefore holds, and the deadline comparison
                // decides.
                if (state.BootTime > 0)
                {
                    // Booting completes when game time passes the stored deadline.
                    state.IsBooted = YapGame.GameTime.TotalGameTime.TotalSeconds > state.BootTime;
                }
                else
                {
                    // A non-positive deadline means the unit boots as soon as it has power.
                    state.IsBooted = true;
                }
            }
            else
            {
                // While unpowered, the deadline becomes now plus the boot duration. For example, 2
                // at t = 5 s gives 7.
                state.BootTime = YapGame.GameTime.TotalGameTime.TotalSeconds + state.BootDuration;
                // Clearing the flag here makes the next Render draw nothing.
                state.IsBooted = false;
            }
        }

        private static void DrawLowerScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            // Page 7 shows the N1 scale and page 6 shows EGT. Any other page leaves the lower
            // screen blank.
            switch (state.PageState.AsInt32)
            {
                // Both gauge pages share one bounds rectangle; only the CircularGaugeInfo differs.
                case 7:
                    DrawGauge(rc, gameTime, new Rectangle(58, 357, 219, 88), n1Info);
                    break;
                case 6:
                    DrawGauge(rc, gameTime, new Rectangle(58, 357, 219, 88), egtInfo);
                    break;
                default:
                    return;
            }
        }

        private static void DrawUpperScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            // Every page value returns at once, so the upper screen draws nothing.
            switch (state.PageState.AsInt32)
            {
                default:
                    return;
            }
        }

        /// <summary>
        /// Forwards its arguments unchanged to RenderCircularScale.
        /// </summary>
        private static void DrawGauge(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            RenderCircularScale(rc, gameTime, instrumentBounds, info);
        }
        
        /// <summary>
        /// Draws six major labels spread over AngleChange in five equal steps, each at two radii,
        /// 37 and 108 pixels.
        /// </summary>
        private static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            // The centre is in the display's local pixels. Each label offset is added to it before
            // the point is mapped through rc.TransformationMatrix.
            int gaugeCenterX = 143;//bigger = left, lower = right            
            int gaugeCenterY = 360;//bigger = up, lower = down
            // Six labels span five intervals, so the last one lands at StartAngle + AngleChange.
            // For example, a start of 200 and a change of 100 give 200, 220, 240, 260, 280 and
            // 300.
            for (int i = 0; i < 6; i++)
            {
                // The angle step is AngleChange / 5. For example, a change of 100 puts the labels
                // 20 degrees apart.
                var angle = info.StartAngle + (info.AngleChange / 5) * i;
                var nextAngle = info.StartAngle + (info.AngleChange / 5) * (i + 1);

                // The first label mirrors its vertical offset about the centre. All the others
                // keep its sign.
                var color = (i == 0 ? -1 : 1);
                // The fifth label (i == 4) is highlighted in magenta.
                var rgb = (i == 4 ? Colors.Magenta : Colors.White);

                // Clearing first is needed because the builder still holds the outer-radius text
                // built at the end of the previous label.
                stringBuilder.Clear();
                // The major values step by MajorChange from StartValue. For example, a start of 50
                // and a step of 10 give 50, 60, 70, 80, 90 and 100.
                double val = info.StartValue + info.MajorChange * i;
                // The value is rounded to one decimal before it is appended.
                stringBuilder.Concat(Math.Round(val,1));

                // j takes only 37 and then 108, because the next step gives 179. Each label is
                // therefore drawn once at the inner radius and once at the outer radius.
                for (int j = 37; j <= 108; j += 71)
                {
                    Vector2 v;
                    // The offsets are clamped to ±380 horizontally and ±69 vertically before the
                    // rendering transform is applied.
                    v = Vector2.Transform(new Vector2(gaugeCenterX + MathHelper.Clamp(((float)Math.Cos(MathUtilities.Deg2rad(angle)) * j), -380, 380), gaugeCenterY  + color * MathHelper.Clamp((float) Math.Sin(MathUtilities.Deg2rad(angle)) * j, -69, 69)), rc.TransformationMatrix);
                    // Positions are truncated to whole pixels after the transform.
                    rc.DrawText(fontDejaVuSansCondensedBold16, rgb, (int) v.X, (int) v.Y, stringBuilder.ToString());
                    stringBuilder.Clear();
                    // The outer-radius label shows the major value minus MinorChange.
                    val -= info.MinorChange;
                    stringBuilder.Concat(Math.Round(val,1));
                }
            }
        }

    }
}
