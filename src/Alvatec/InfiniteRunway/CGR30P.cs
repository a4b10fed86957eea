/*
 * Draws a small engine-monitor display that runs a power-up intro screen and then an engine and
 * time page. Create registers per-instance on/isbooted/page states and finds handles to each power
 * input's voltage and amp draw. Destroy unregisters those states and clears the shared lookup
 * handles. Each frame, Update reads the instance's states, decides power from the highest input
 * voltage, writes the on and booted flags back, and draws the intro until seven seconds of powered
 * time have passed. After the intro it draws the upper page for page 0 and otherwise the lower
 * screen. The gauge helpers map values onto colored arcs and bars.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using System.Text;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class CGR30P
    {
        /// <summary>
        /// Per-instance data kept by value in the states array and edited in place through ref
        /// locals, so changes persist between frames.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            /// <summary>
            /// Seconds of powered time accumulated while the intro is shown; Update leaves the
            /// intro once this reaches 7.
            /// </summary>
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;


            /// <summary>
            /// One handle per power input, filled by Create in the same order as its inputs array.
            /// </summary>
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }

            /// <summary>
            /// Local copy of the page state read each frame; 0 selects the upper page and any other
            /// value selects the lower screen.
            /// </summary>
            public int Page;
            public StateHandle PageState { get; internal set; }
        }

        /// <summary>
        /// Describes an arc gauge whose colored slices are parallel arrays: slice i runs from
        /// StartValues[i] to EndValues[i] in Colors[i].
        /// </summary>
        struct CircularGaugeInfo
        {
            public Color[] Colors;
            public float[] StartValues;//the slice start of the scale - from which a start angle is determined
            public float[] EndValues; //the slice end of the scale - from which an end angle is determined
            public float MinValue;//the min value of the scale - from which the start angle is determined
            public float MaxValue;//the max value of the scale - from which the end angle is determined
            /// <summary>
            /// Angles are in degrees as passed to DrawCircle and cosine/sine; with screen Y growing
            /// downward, 270 points straight up, so 200 to 340 sweeps a 140-degree arc over the top
            /// of the dial.
            /// </summary>
            public float StartAngle;//the full scales angle (from start of scale slice) e.g. 300
            public float EndAngle;//the full scales angle (from end of scale slice) e.g. 60
            public string Name { get; internal set; }
            public string Units { get; internal set; }

            /// <summary>
            /// Digits after the decimal point when the value text is built with AppendFixedPoint.
            /// </summary>
            public int Precision;
            public float Value;
        }

        /// <summary>
        /// Describes a horizontal bar gauge whose slices are parallel arrays, mapped to x positions
        /// rather than angles.
        /// </summary>
        struct LinearGaugeInfo
        {
            public Color[] Colors;
            public float[] StartValues;//the slice start of the scale - from which a start position is determined
            public float[] EndValues; //the slice end of the scale - from which the end position is determined
            public float MinValue;//the min value of the scale - from which the start position is determined
            public float MaxValue;//the max value of the scale - from which the end position is determined
            public int Precision;
            public float Value;
            public string Units;
            public string Name;
        }


        /// <summary>
        /// Lookup handles shared by every instance of this display; Update fills them lazily and
        /// Destroy resets them so the next Update looks them up again.
        /// </summary>
        private static StateHandle localTimeState = StateHandle.Invalid;
        private static StateHandle zuluTimeState = StateHandle.Invalid;
        private static StateHandle flightTimeState = StateHandle.Invalid;
        private static StateHandle engine1N1State = StateHandle.Invalid;
        private static StateHandle engine2N1State = StateHandle.Invalid;
        private static StateHandle engine1ThrottleState = StateHandle.Invalid;
        private static StateHandle engine2ThrottleState = StateHandle.Invalid;

        private static StateHandle fuelLeftState = StateHandle.Invalid;
        private static StateHandle fuelRightState = StateHandle.Invalid;
        private static StateHandle fuelCapacityLeftState = StateHandle.Invalid;
        private static StateHandle fuelCapacityRightState = StateHandle.Invalid;
        private static StateHandle fuelLevelLeftState = StateHandle.Invalid;
        private static StateHandle fuelLevelRightState = StateHandle.Invalid;

        /// <summary>
        /// Instance state indexed by the integer value of an InstrumentHandle, so a handle must be
        /// below 2048.
        /// </summary>
        private static State[] states = new State[2048];


        private static Texture2D logo;

        /// <summary>
        /// Single builder reused for every formatted number and time; each use clears it first, so
        /// drawing must finish with its text before the next use.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Font ids from the rendering context, loaded together on the first Update; the default 0
        /// of the 6-point field marks them as not yet loaded.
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

        /// <summary>
        /// Green from 0 to 2550 and red from 2550 to 2700; DrawUpperPage overwrites Value with
        /// engine 0 RPM every frame.
        /// </summary>
        static CircularGaugeInfo rpmGaugeInfo = new CircularGaugeInfo()
        {
            Colors = new Color[] { InstrumentUtils.GarminGreen, Color.Red },
            StartValues = new float[] { 0, 2550 },
            EndValues = new float[] { 2550, 2700 },
            Name = "RPM",
            Units = string.Empty,
            MinValue = 0,
            MaxValue = 2700,
            StartAngle = 200,
            EndAngle = 340,
            Precision = 0,

        };

        /// <summary>
        /// Value stays at 29.92 because DrawUpperPage never assigns it, so the dial always shows
        /// that reading.
        /// </summary>
        static CircularGaugeInfo manifoldPressureGaugeInfo = new CircularGaugeInfo()
        {
            Colors = new Color[] { InstrumentUtils.GarminGreen },
            StartValues = new float[] { 0 },
            EndValues = new float[] { 40 },
            Name = "MP",
            Units = "InHg",
            MinValue = 0,
            MaxValue = 40,
            StartAngle = 200,
            EndAngle = 340,
            Precision = 1,
            Value = 29.92f
        };

        /// <summary>
        /// Value is replaced each frame with engine 0 fuel flow converted by FlightSimUtils, when a
        /// user aircraft exists.
        /// </summary>
        static LinearGaugeInfo fuelFlowGaugeInfo = new LinearGaugeInfo()
        {
            Colors = new Color[] { InstrumentUtils.GarminGreen },
            StartValues = new float[] { 0 },
            EndValues = new float[] { 20 },
            MinValue = 0,
            MaxValue = 20,
            Precision = 1,
            Name = "F FLOW",
            Units = "GPH",
            Value = 0
        };

        /// <summary>
        /// Five bands from red through yellow and green back to red across 0 to 130.
        /// </summary>
        static LinearGaugeInfo oilPressureGaugeInfo = new LinearGaugeInfo()
        {
            Colors = new Color[] { Color.Red, InstrumentUtils.GarminYellow, InstrumentUtils.GarminGreen, InstrumentUtils.GarminYellow, Color.Red },
            StartValues = new float[] { 0, 24, 55, 95, 116 },
            EndValues = new float[] { 25, 55, 96, 116, 130 },
            MinValue = 0,
            MaxValue = 130,
            Precision = 1,
            Name = "OIL P",
            Units = "PSI",
            Value = 0
        };

        /// <summary>
        /// Value is derived from engine RPM in DrawUpperPage, with yellow below 100, green to 245
        /// and red above.
        /// </summary>
        static LinearGaugeInfo oilTempratureGaugeInfo = new LinearGaugeInfo()
        {
            Colors = new Color[] { InstrumentUtils.GarminYellow, InstrumentUtils.GarminGreen, Color.Red },
            StartValues = new float[] { 0, 100, 246 },
            EndValues = new float[] { 100, 245, 275 },
            MinValue = 0,
            MaxValue = 275,
            Precision = 1,
            Name = "OIL T",
            Units = "°F",
            Value = 0
        };


        /// <summary>
        /// Unregisters the three states created under this instance's name and resets all shared
        /// lookup handles, which also affects other live instances until their next Update looks
        /// them up again.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;

            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");
            StateManager.Unregister(name + "/page");

            localTimeState = StateHandle.Invalid;
            zuluTimeState = StateHandle.Invalid;
            flightTimeState = StateHandle.Invalid;
            engine1N1State = StateHandle.Invalid;
            engine2N1State = StateHandle.Invalid;
            engine1ThrottleState = StateHandle.Invalid;
            engine2ThrottleState = StateHandle.Invalid;

            fuelLeftState = StateHandle.Invalid;
            fuelRightState = StateHandle.Invalid;
            fuelCapacityLeftState = StateHandle.Invalid;
            fuelCapacityRightState = StateHandle.Invalid;
            fuelLevelLeftState = StateHandle.Invalid;
            fuelLevelRightState = StateHandle.Invalid;
        }

        /// <summary>
        /// Registers on/isbooted/page states under the given name with off, not booted and page 0
        /// defaults, then resolves each input's voltage and amp_draw handles. An empty inputs array
        /// leaves the instance with no power source, so CheckPowerStatus keeps it off.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].PageState = StateManager.Register(name + "/page", 0);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (var i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }

        }

        /// <summary>
        /// Per-frame entry point: resolves shared handles and fonts if needed, syncs power state
        /// with the state manager, then draws either the intro or a page.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Runs whenever the local-time handle is still invalid, which happens on the first
            // frame and again after any Destroy.
            if (localTimeState == StateHandle.Invalid || localTimeState == StateHandle.Invalid)
            {
                localTimeState = StateManager.GetHandle("simulator/time_local");
                zuluTimeState = StateManager.GetHandle("simulator/time_utc");
                flightTimeState = StateManager.GetHandle("simulator/flight_time");

                engine1N1State = StateManager.GetHandle("aircraft/0/systems/engines/0/n1");
                engine2N1State = StateManager.GetHandle("aircraft/0/systems/engines/1/n1");
                engine1ThrottleState = StateManager.GetHandle("aircraft/0/systems/engines/0/throttle_lever");
                engine2ThrottleState = StateManager.GetHandle("aircraft/0/systems/engines/1/throttle_lever");

                fuelLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_remaining");
                fuelRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_remaining");
                fuelCapacityLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_capacity");
                fuelCapacityRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_capacity");
                fuelLevelLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_level");
                fuelLevelRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_level");
            }

            // All eleven sizes are fetched together the first time, so checking one field is
            // enough to know whether the others are loaded.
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
            }

            // A ref local so CheckPowerStatus and the draw methods change the stored struct rather
            // than a copy.
            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            StateManager.GetValue(state.PageState, out state.Page);


            // Needs the values just read above, because it compares the previous IsOn with the new
            // power reading to detect a power-up.
            CheckPowerStatus(ref state);

            // Writes the recomputed flags back so other readers of name/on and name/isbooted see
            // the current power state; the page state is only read.
            StateManager.SetValue(state.IsOnState, state.IsOn);
            StateManager.SetValue(state.IsBootedState, state.IsBooted);

            if (state.IsOn == false)
                return;

            // Copied before drawing; the increment below goes to the stored field, so this frame
            // uses the time from before it.
            var bootTime = state.BootTime;

            // Intro screen for the first 7 seconds after power-up; the elapsed frame time is added
            // only on this branch, so powered time stops counting once the pages appear.
            if (bootTime < 7)
            {
                if (logo == null)
                {
                    // Loaded from the game's content manager on first need and then kept in the
                    // static field for all instances.
                    logo = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Logo_Full");
                }

                //intro screen
                rc.FillRectangle(0, 0, width, height, new Color(16, 16, 16));

                // Opacity factor is (bootTime - 2) / 3 capped at 1: below zero before 2 s, 0.5 at
                // 3.5 s and 1 from 5 s on, so the logo fades in.
                rc.PushOpacity((float)Math.Min((bootTime - 2) / 3, 1));

                // Draws the logo at a quarter of its size, centered on (160, 120), the middle of
                // the 320 by 240 layout the upper page uses.
                rc.DrawImage(logo, new Rectangle(160 - (logo.Width / 8), 120 - (logo.Height / 8), logo.Width / 4, logo.Height / 4));

                rc.DrawString("CGR-30P", 0, 0, 1024, 768, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.HCenter | TextFormatFlags.Top);

                // Pops the opacity pushed above so the fade does not carry into later drawing.
                rc.Pop();

                state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (state.Page == 0)
            {
                DrawUpperPage(ref state, rc, gameTime, width, height);
            }
            else
            {
                DrawLowerScreen(ref state, rc, gameTime, width, height);
            }
        }

        /// <summary>
        /// Sets Voltage to the highest input voltage and treats the unit as on only above 23 V (24
        /// turns it on, exactly 23 does not). Losing power clears both IsOn and IsBooted.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            var isOn = false;

            //use simple "the highest voltage input wins" logic. Eventually, we should actually emulate the reverting from different power sources that a GTN750 actually does, but for now this is probably better than using the primitive "one input" approach of most airliners
            var voltage = 0f;
            // Starts from 0 so an empty input list, or inputs all reading zero or less, yields 0 V
            // and therefore off.
            for (var i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float inputVoltage);
                voltage = Math.Max(inputVoltage, voltage);
            }
            state.Voltage = voltage;

            if (state.Voltage > 23)
            {
                isOn = true;
            }

            if (isOn == false)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                // Only on the off-to-on transition is BootTime reset, so every fresh power-up
                // replays the full intro while staying on keeps accumulating.
                if (state.IsOn == false)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                //dummy values for logic ported from actual GA software and employed to show pages
                state.AmpDraw = 2;
            }

            // A booted flag read from the state manager moves BootTime far past the 7-second intro
            // limit, so Update goes straight to the pages.
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }


        private static void DrawLowerScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {

        }

        /// <summary>
        /// Draws the divider lines, the manifold pressure and RPM dials across the top, the flight,
        /// local and zulu times on the lower left, and three bar gauges on the lower right.
        /// </summary>
        private static void DrawUpperPage(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            // One path holds a full-width line at y 92, a vertical split at x 165 down to the
            // bottom, and a full-width line at y 220, stroked together.
            rc.BeginPath();
            rc.MoveTo(0, 92);
            rc.LineTo(320, 92);

            rc.MoveTo(165, 91);
            rc.LineTo(165, 240);

            rc.MoveTo(0, 220);
            rc.LineTo(320, 220);

            rc.Stroke(Color.LightGray, 2);
            rc.ClosePath(false);

            var engine1RPM = 0f;
            var engine1NormalizedRPM = 0f;
            // Defaults to 1 so the RPM ratios below give 0 instead of dividing by zero when there
            // is no user aircraft.
            var engine1MaxRPM = 1f;
            var engine1IdleRPM = 0f;
            if (UserAircraft.Instance != null)
            {
                engine1RPM = (float)UserAircraft.Instance.Systems.Engines[0].RPM;
                engine1NormalizedRPM = (float)UserAircraft.Instance.Systems.Engines[0].NormalizedRPM;
                engine1MaxRPM = (float)UserAircraft.Instance.Systems.Engines[0].MaxRPM;
                engine1IdleRPM = (float)UserAircraft.Instance.Systems.Engines[0].IdleRPM;
            }


            rpmGaugeInfo.Value = engine1RPM;
            // A 147-pixel square starting at x 166, so the dial center is about (239, 89) with
            // radius 73; the upper arc rises to y 16 above the divider at 92.
            var rpmGaugeBounds = new Rectangle(166, 16, 147, 147);
            DrawGauge(rc, gameTime, rpmGaugeBounds, rpmGaugeInfo);

            var manifoldPressureGaugeBounds = new Rectangle(19, 16, 147, 147);
            DrawGauge(rc, gameTime, manifoldPressureGaugeBounds, manifoldPressureGaugeInfo);


            var textBounds = new Rectangle(15, 111, 145, 20);

            // Stays 0 when the flight-time handle is invalid, which shows as 00:00:00.
            double elapsedHours = 0;
            if (flightTimeState != StateHandle.Invalid)
            {
                StateManager.GetValue(flightTimeState, out elapsedHours);
            }

            // The line below appends the TimeSpan's Hours, Minutes and Seconds components as two
            // digits each, so whole days are not shown.
            TimeSpan elapsedTime = TimeSpan.FromMinutes(elapsedHours);
            stringBuilder.Clear();
            stringBuilder.AppendDecimal(elapsedTime.Hours, 2);
            stringBuilder.Append(":");
            stringBuilder.AppendDecimal(elapsedTime.Minutes, 2);
            stringBuilder.Append(":");
            stringBuilder.AppendDecimal(elapsedTime.Seconds, 2);

            rc.DrawString("FLT", textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height, fontDejaVuSansCondensedBold11, Color.White, TextFormatFlags.Left | TextFormatFlags.VCenter);
            rc.DrawString(stringBuilder, textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height, fontDejaVuSansCondensedBold13, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.VCenter);

            var tmpLocalTime = 0L;
            if (localTimeState != StateHandle.Invalid)
            {
                StateManager.GetValue(localTimeState, out tmpLocalTime);
            }
            // The stored value is read as a Windows file time; a zero value gives midnight and
            // displays as 00:00:00.
            DateTime localTime = DateTime.FromFileTimeUtc(tmpLocalTime);

            var zulu = 0L;
            if (zuluTimeState != StateHandle.Invalid)
            {
                StateManager.GetValue(zuluTimeState, out zulu);
            }
            var zuluTime = DateTime.FromFileTimeUtc(zulu);

            stringBuilder.Clear();
            stringBuilder.AppendDecimal(localTime.Hour, 2);
            stringBuilder.Append(":");
            stringBuilder.AppendDecimal(localTime.Minute, 2);
            stringBuilder.Append(":");
            stringBuilder.AppendDecimal(localTime.Second, 2);

            textBounds = new Rectangle(15, 149, 145, 20);
            rc.DrawString("LOCAL", textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height, fontDejaVuSansCondensedBold11, Color.White, TextFormatFlags.Left | TextFormatFlags.VCenter);
            rc.DrawString(stringBuilder, textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height, fontDejaVuSansCondensedBold13, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.VCenter);

            stringBuilder.Clear();
            stringBuilder.AppendDecimal(zuluTime.Hour, 2);
            stringBuilder.Append(":");
            stringBuilder.AppendDecimal(zuluTime.Minute, 2);
            stringBuilder.Append(":");
            stringBuilder.AppendDecimal(zuluTime.Second, 2);

            textBounds = new Rectangle(15, 186, 145, 20);
            rc.DrawString("ZULU", textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height, fontDejaVuSansCondensedBold11, Color.White, TextFormatFlags.Left | TextFormatFlags.VCenter);
            rc.DrawString(stringBuilder, textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height, fontDejaVuSansCondensedBold13, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.VCenter);

            // Bar gauge rows start at y 98 and sit 41 and 81 pixels lower, each 33 pixels tall
            // with the scale in the top half and the label in the bottom half.
            var linearGaugeBounaryRect2 = new Rectangle(173, 98, 141, 33);
            if (UserAircraft.Instance != null)
            {
                fuelFlowGaugeInfo.Value = (float)FlightSimUtils.Convert100LLKgsToGal(UserAircraft.Instance.Systems.Engines[0].FuelFlow);
            }
            DrawLinearGauge(rc, gameTime, linearGaugeBounaryRect2, fuelFlowGaugeInfo);

            var linearGaugeBounaryRect3 = new Rectangle(173, 98 + 41, 141, 33);
            // Oil pressure is derived from the RPM fraction: at 2700 of 2700 RPM it reads 80 PSI,
            // at half RPM 40, and 0 with no aircraft.
            var engineOilPressure = (engine1RPM / engine1MaxRPM) * 80;
            oilPressureGaugeInfo.Value = engineOilPressure;
            DrawLinearGauge(rc, gameTime, linearGaugeBounaryRect3, oilPressureGaugeInfo);

            var linearGaugeBounaryRect4 = new Rectangle(173, 98 + 81, 141, 33);
            // Oil temperature uses the same fraction scaled to 230 °F, so full RPM shows 230,
            // inside the green band.
            var engineOilTemprature = (engine1RPM / engine1MaxRPM) * 230;
            oilTempratureGaugeInfo.Value = engineOilTemprature;
            DrawLinearGauge(rc, gameTime, linearGaugeBounaryRect4, oilTempratureGaugeInfo);
        }


        /// <summary>
        /// Draws the colored scale along the top of the bounds, a downward pointer at the value,
        /// and a label row with name, value and units.
        /// </summary>
        static void DrawLinearGauge(RenderingContext rc, GameTime gameTime, Rectangle bounds, LinearGaugeInfo info)
        {
            var scaleBounds = new Rectangle((bounds.X), (bounds.Y), (bounds.Width), (bounds.Height / 2));

            var labelBounds = new Rectangle((bounds.X), (bounds.Y + (bounds.Height / 2)), (bounds.Width), (bounds.Height / 2));

            var scale = new Rectangle(bounds.X, bounds.Top + 5, bounds.Width, 6);
            DrawScale(rc, info, scale);

            // The pointer x is mapped across the full bounds, which share their X and width with
            // the scale, so it lines up with the slice positions.
            var indicatorX = InstrumentUtils.ToControlX(info.MinValue, info.MaxValue, ref bounds, info.Value);
            rc.PushTranslation(indicatorX, scale.Bottom);
            rc.BeginPath();
            // Tip at the bottom of the 6-pixel scale and base 11 pixels above it, which is the top
            // edge of the bounds since the scale starts 5 pixels down.
            rc.AddTriangle(0, 0, -7, -11, 7, -11);
            rc.Fill(InstrumentUtils.GarminBlue);
            rc.Stroke(Color.Black, 1);
            rc.ClosePath(false);
            rc.Pop();

            rc.DrawString(info.Name, labelBounds.X, labelBounds.Y, labelBounds.Width, labelBounds.Height, fontDejaVuSansCondensedBold10, Color.White, TextFormatFlags.Left | TextFormatFlags.Top);

            // Measured first so the value can be right-aligned in the width left over, ending just
            // before the units text at the right edge.
            var unitsSize = rc.MeasureString(fontDejaVuSansCondensedBold10, info.Units);

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(info.Value, info.Precision);
            rc.DrawString(stringBuilder, labelBounds.X, labelBounds.Y + 2, labelBounds.Width - unitsSize.X, labelBounds.Height, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.Top);
            rc.DrawString(info.Units, labelBounds.Right - unitsSize.X, labelBounds.Y, unitsSize.X, labelBounds.Height, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.Right | TextFormatFlags.Top);
        }

        /// <summary>
        /// Each slice becomes a filled rectangle from its start x to its end x; the variables named
        /// startAngle and endAngle here hold x positions from InstrumentUtils.ToControlX.
        /// </summary>
        static void DrawScale(RenderingContext rc, LinearGaugeInfo info, Rectangle scaleBounds)
        {
            for (int i = 0; i < info.StartValues.Length; ++i)
            {
                var startValue = info.StartValues[i];
                var endValue = info.EndValues[i];
                var color = info.Colors[i];
                var startAngle = InstrumentUtils.ToControlX(info.MinValue, info.MaxValue, ref scaleBounds, startValue);
                var endAngle = InstrumentUtils.ToControlX(info.MinValue, info.MaxValue, ref scaleBounds, endValue);
                rc.BeginPath();
                rc.AddRectangle(startAngle, scaleBounds.Y, endAngle - startAngle, scaleBounds.Height);
                rc.Fill(color);
                rc.ClosePath(false);
                // Darkens a 1-pixel line at the top and bottom of each slice at 30 percent
                // opacity, giving the bar an edge; the push is popped at the end of each pass.
                rc.PushOpacity(0.3f);
                rc.BeginPath();
                rc.AddRectangle(startAngle, scaleBounds.Y, endAngle - startAngle, 1);
                rc.AddRectangle(startAngle, scaleBounds.Bottom - 1, endAngle - startAngle, 1);
                rc.Fill(Color.Black);
                rc.ClosePath(false);
                rc.Pop();
            }

        }

        /// <summary>
        /// Draws the arc scale, a needle at the value, the name and value text in the middle, and
        /// the units near the top right corner.
        /// </summary>
        static void DrawGauge(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            var normalizedValue = info.Value / (info.MaxValue - info.MinValue);
            var angleSpan = info.EndAngle - info.StartAngle;

            RenderCircularScale(rc, gameTime, instrumentBounds, info);

            // One degree is subtracted from the mapped angle before the needle is placed. The
            // needle runs from 3 pixels outside the arc radius to 15 pixels inside it; for a
            // 147-wide dial that is 76 to 58 pixels from the center.
            var radians = MathHelper.ToRadians(ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, info.Value) - 1);
            var s = Math.Cos(radians);
            var t = Math.Sin(radians);
            var aircraftPointerStartX = (float)(instrumentBounds.Center.X + (s * ((instrumentBounds.Width / 2) + 3)));
            var aircraftPointerStartY = (float)(instrumentBounds.Center.Y + (t * ((instrumentBounds.Width / 2) + 3)));
            var aircraftPointerEndX = (float)(instrumentBounds.Center.X + (s * ((instrumentBounds.Width / 2) - 15)));
            var aircraftPointerEndY = (float)(instrumentBounds.Center.Y + (t * ((instrumentBounds.Width / 2) - 15)));

            rc.BeginPath();
            rc.MoveTo(aircraftPointerStartX, aircraftPointerStartY);
            rc.LineTo(aircraftPointerEndX, aircraftPointerEndY);
            // Stroking black at width 5 and then blue at width 3 on the same path gives the needle
            // a 1-pixel dark outline.
            rc.Stroke(Color.Black, 5);
            rc.Stroke(InstrumentUtils.GarminBlue, 3);
            rc.ClosePath(false);

            var valueBounds = new Rectangle(instrumentBounds.X, instrumentBounds.Y + 20, instrumentBounds.Width, 13);
            rc.DrawString(info.Name, instrumentBounds.X, instrumentBounds.Y + 20, instrumentBounds.Width, 13, fontDejaVuSansCondensedBold12, Color.White, TextFormatFlags.HCenter | TextFormatFlags.VCenter);

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(info.Value, info.Precision);
            var textBounds = new Rectangle(instrumentBounds.X, instrumentBounds.Y + 38, instrumentBounds.Width, 35);
            rc.DrawString(stringBuilder, textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height, fontDejaVuSansCondensedBold22, InstrumentUtils.GarminGreen, TextFormatFlags.HCenter | TextFormatFlags.VCenter);

            // A 30-pixel-wide box ending 5 pixels inside the right edge; the RPM dial's empty
            // units string draws nothing there.
            rc.DrawString(info.Units, instrumentBounds.Right - 35, instrumentBounds.Y, 30, (instrumentBounds.Height / 2) - 10, fontDejaVuSansCondensedBold8, Color.White, TextFormatFlags.HCenter | TextFormatFlags.Top);
        }



        /// <summary>
        /// Draws each slice as a 6-pixel-wide arc on the circle inscribed in the bounds.
        /// </summary>
        static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            var angleSpan = info.EndAngle - info.StartAngle;

            for (int i = 0; i < info.StartValues.Length; ++i)
            {
                var startValue = info.StartValues[i];
                var endValue = info.EndValues[i];
                var color = info.Colors[i];
                if (i != 0)
                {
                    // Every slice after the first starts 2 units later, leaving a small gap
                    // between neighboring colors; for RPM the red arc starts at 2552 rather than
                    // 2550.
                    startValue += 2;
                }
                var startAngle = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, startValue);
                var endAngle = ToControlAngle(info.MinValue, info.MaxValue, angleSpan, info.StartAngle, endValue);
                rc.DrawCircle(instrumentBounds.Center.X, instrumentBounds.Center.Y, instrumentBounds.Width / 2, color, 6, startAngle, endAngle);
            }
        }

        /// <summary>
        /// Clamps value into [min, max] and scales it onto the arc from startAngle. With min 0, max
        /// 2700, span 140 and start 200, 2550 RPM gives 200 + (2550 / 2700) * 140 ≈ 332.2, while
        /// 3000 is clamped to 340 and a negative value to 200.
        /// </summary>
        static float ToControlAngle(float min, float max, float angleSpan, float startAngle, float value)
        {
            value = Math.Max(min, Math.Min(max, value));
            return startAngle + ((min + (value / (max - min))) * angleSpan);
        }
    }
}
