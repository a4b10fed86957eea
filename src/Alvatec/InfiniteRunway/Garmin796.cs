/*
 * Draws a cockpit flight display made of attitude, heading, airspeed and altitude readouts, and
 * models its power and boot state. Per-instance data lives in a static State array indexed by the
 * instrument handle. The simulator state handles, fonts and string builders are static and shared
 * by every instance. Create registers an instance's on/booted states and looks up its power
 * inputs, and Update refreshes power and boot time. Render then draws either the boot screen or
 * the full display from values read out of StateManager. Destroy unregisters the instance's states
 * and clears the shared handles so the next Update resolves them again.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class Garmin796
    {
        /// <summary>
        /// Shared by every method that formats text; each use clears it first, so no text carries
        /// over between labels.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Every sensor handle starts as Invalid so that Update knows it must resolve it by name;
        /// the readers below fall back to 0 while a handle stays Invalid.
        /// </summary>
        static StateHandle bankState = StateHandle.Invalid;
        static StateHandle pitchState = StateHandle.Invalid;
        static StateHandle airspeedState = StateHandle.Invalid;
        static StateHandle courseState = StateHandle.Invalid;
        static StateHandle groundspeedState = StateHandle.Invalid;
        static StateHandle altitudeState = StateHandle.Invalid;
        static StateHandle verticalSpeedState = StateHandle.Invalid;
        static StateHandle turnRateState = StateHandle.Invalid;
        static StateHandle headingState = StateHandle.Invalid;
        static StateHandle latitudeState = StateHandle.Invalid;
        static StateHandle longitudeState = StateHandle.Invalid;
        static StateHandle zuluTimeState = StateHandle.Invalid;
        /// <summary>
        /// Indexed by the cast InstrumentHandle, so any handle must be below 2048.
        /// </summary>
        static State[] states = new State[2048];
        /// <summary>
        /// Bank-scale tick angles relative to straight up; Render adds 270 so that 0 would point up
        /// on a y-down screen, which puts the marks between 210 and 330 degrees.
        /// </summary>
        static float[] degrees = new float[] { -60f, -45f, -30f, -20f, -10f, 10f, 20f, 30f, 45f, 60f };

        /// <summary>
        /// A value of 0 means fonts are not loaded yet; Update tests font8 alone and loads all six
        /// sizes together.
        /// </summary>
        static int font8;
        static int font10;
        static int font11;
        static int font12;
        static int font13;
        static int font14;

        #region service methods
        /// <summary>
        /// Initializes the handle's slot: it registers "&lt;name&gt;/on" and
        /// "&lt;name&gt;/isbooted" with a starting value of false, and resolves a voltage and an
        /// amp-draw handle for each input name. The two arrays have the same length and order as
        /// inputs, and CheckPowerStatus reads the voltage array on every update.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        /// <summary>
        /// Takes the instance name from its slot to unregister the states that Create registered.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");

            // These handles are static and shared by all instances, so resetting them makes the
            // next Update on any instance look them up again.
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
            zuluTimeState = StateHandle.Invalid;
        }

        /// <summary>
        /// Decides power from the highest voltage over all inputs. A unit with no inputs reads 0 V
        /// and stays off.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool powerFound = false;

            float maxVoltage = 0;
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float voltage);
                maxVoltage = Math.Max(voltage, maxVoltage);
            }
            state.Voltage = maxVoltage;
            // Any input above 23 V powers the unit; for example, inputs of 12 V and 24.5 V give
            // 24.5 V, so the unit is on.
            if (state.Voltage > 23)
            {
                powerFound = true;
            }

            if (!powerFound)
            {
                // Losing power clears both flags, so the next power-up starts a fresh boot.
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                // BootTime is reset only on the off-to-on edge, so on later frames it keeps
                // counting up from Update.
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                // The draw is only assigned while power is present.
                state.AmpDraw = 2;
            }


            if (state.IsBooted)
            {
                // Pushing BootTime to float.MaxValue keeps Render past its 7-second boot-screen
                // check for a unit already flagged as booted.
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Runs before Render each frame. It resolves handles and fonts on first use, syncs the
        /// on/booted flags with StateManager, applies the power check, then advances the boot
        /// clock.
        /// </summary>
        public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Only bankState is tested, so all eleven aircraft handles are resolved together as
            // one group.
            if (bankState == StateHandle.Invalid)
            {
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
            }

            if (font8 == 0)
            {
                font8 = rc.GetFont("DejaVuSansCondensed-Bold", 8);
                font10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
                font11 = rc.GetFont("DejaVuSansCondensed-Bold", 11);
                font12 = rc.GetFont("DejaVuSansCondensed-Bold", 12);
                font13 = rc.GetFont("DejaVuSansCondensed-Bold", 13);
                font14 = rc.GetFont("DejaVuSansCondensed-Bold", 14);
            }

            // Taking a ref means the reads and CheckPowerStatus write straight into the array
            // slot, not into a copy of the struct.
            ref State state = ref states[(int)handle];

            // Loading the stored flags first lets CheckPowerStatus see the last published values
            // before it changes them.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            // Only IsOn is written back; IsBooted is read here but not published.
            StateManager.SetValue(state.IsOnState, state.IsOn);
            if (!state.IsOn) return;

            // The clock runs only while powered. With 60 frames per second it gains about 0.0167 s
            // per frame.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Draws nothing while off. During the first 7 s after power-up it shows only the boot
        /// screen; after that it draws the display layers in a fixed order, and later layers paint
        /// over earlier ones.
        /// </summary>
        public static void Render(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];
            if (!state.IsOn)
            {
                return;
            }

            rc.DrawRectangle(0, 0, width, height, new Color(8, 8, 8), Color.Transparent);
            var bootTime = state.BootTime;
            if (bootTime < 7)
            {
                rc.FillRectangle(0, 0, width, height, new Color(16, 16, 16));
                // The text fades in between 2 s and 5 s: at 3.5 s the opacity is (3.5−2)/3 = 0.5,
                // and from 5 s on it is capped at 1. Before 2 s the value is negative.
                rc.PushOpacity((float)Math.Min((bootTime - 2) / 3, 1));
                rc.DrawString("796 5.00\nCopyright 2016-2017", 0, 0, width, height, font8, Color.White, TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter);
                rc.Pop();

                return;
            }

            DrawAttitudeIndicator(rc, width, height);
            AttituReference(rc, width, height);
            RenderHeadingIndicator(rc, width, height);
            RenderAirspeed(rc, width, height);
            RenderAltimeter(rc, width, height);
            RenderHeader(rc, width, height);
        }

        /// <summary>
        /// Draws the fixed aircraft symbol: a wing bar on each side plus a V-shaped chevron whose
        /// apex is at the display center. It draws at 75% scale around the center of the region
        /// that starts at y 41. Each shape is a yellow upper half and an olive lower half with a
        /// black outline. The shapes do not move with attitude because no bank or pitch transform
        /// is applied.
        /// </summary>
        static void AttituReference(RenderingContext rc, int width, int height)
        {
            Rectangle bounds = new Rectangle(0, 41, width, height - 30);
            Vector2 center = new Vector2(bounds.Center.X, bounds.Center.Y);
            rc.PushTranslation(center.X, center.Y);
            rc.PushScale(0.75f, 0.75f);

            Color skyColor = new Color(127, 128, 51);
            int barLength = 33;

            // right side yellow bar fill
            rc.BeginPath();
            // The right bar spans x 132 to 165 with a point at x 128; the left bar mirrors these
            // with negated x.
            rc.AddRectangle(132, -5, barLength, 5);
            rc.AddTriangle(128, 0, 132, -5, 132, 0);
            rc.Fill(Color.Yellow);
            rc.ClosePath();

            // right side olive bar fill
            rc.BeginPath();
            rc.AddRectangle(132, 0, barLength, 5);
            rc.AddTriangle(128, 0, 132, 0, 132, 5);
            rc.Fill(skyColor);
            rc.ClosePath();

            rc.BeginPath();
            rc.MoveTo(128, 0);
            rc.LineTo(132, -5);
            rc.LineTo(132 + barLength, -5);
            rc.LineTo(132 + barLength, 5);
            rc.LineTo(132, 5);
            rc.LineTo(128, 0);
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();

            // left side yellow bar fill
            rc.BeginPath();
            rc.AddRectangle(-132 - barLength, -5, barLength, 5);
            rc.AddTriangle(-128, 0, -132, 0, -132, -5);
            rc.Fill(Color.Yellow);
            rc.ClosePath();

            // left side olive bar fill
            rc.BeginPath();
            rc.AddRectangle(-132 - barLength, 0, barLength, 5);
            rc.AddTriangle(-128, 0, -132, 5, -132, 0);
            rc.Fill(skyColor);
            rc.ClosePath();

            rc.BeginPath();
            rc.MoveTo(-128, 0);
            rc.LineTo(-132, -5);
            rc.LineTo(-132 - barLength, -5);
            rc.LineTo(-132 - barLength, 5);
            rc.LineTo(-132, 5);
            rc.LineTo(-128, 0);
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();



            // right yellow fill
            rc.BeginPath();
            // Each chevron arm is a thin triangle from the origin down to y 35. Its outer edge is
            // yellow (x 65–85) and its inner edge is olive (x 50–65).
            rc.AddTriangle(0, 0, 85, 35, 65, 35);
            rc.Fill(Color.Yellow);

            // right olive fill
            rc.BeginPath();
            rc.AddTriangle(0, 0, 65, 35, 50, 35);
            rc.Fill(skyColor);
            rc.ClosePath();

            rc.BeginPath();
            rc.MoveTo(0, 0);
            rc.LineTo(85, 35);
            rc.LineTo(50, 35);
            rc.LineTo(0, 0);
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();


            // left yellow fill
            rc.BeginPath();
            rc.AddTriangle(0, 0, -65, 35, -85, 35);
            rc.Fill(Color.Yellow);

            // left olive fill
            rc.BeginPath();
            rc.AddTriangle(0, 0, -50, 35, -65, 35);
            rc.Fill(skyColor);
            rc.ClosePath();

            rc.BeginPath();
            rc.MoveTo(0, 0);
            rc.LineTo(-85, 35);
            rc.LineTo(-50, 35);
            rc.LineTo(0, 0);
            rc.Stroke(Color.Black, 1.0f);
            rc.ClosePath();

            // Pops the scale, then the translation, in reverse order of the pushes.
            rc.Pop();
            rc.Pop();
        }
        #endregion

        /// <summary>
        /// Draws the 30-pixel top bar with a left-aligned title and the simulator UTC time centered
        /// as "HH:MMZ".
        /// </summary>
        static void RenderHeader(RenderingContext rc, int width, int height)
        {
            Rectangle bounds = new Rectangle(0, 0, width, 30);

            // The time handle is resolved lazily here, not in Update. Destroy resets it, so it is
            // looked up again after that.
            if (zuluTimeState == StateHandle.Invalid)
            {
                zuluTimeState = StateManager.GetHandle("simulator/time_utc");
            }

            // If the handle never resolves, the value stays 0 and the clock shows "00:00Z".
            long fileTimeUtc = 0;
            if (zuluTimeState != StateHandle.Invalid)
            {
                StateManager.GetValue(zuluTimeState, out fileTimeUtc);
            }

            var utcTime = DateTime.FromFileTimeUtc(fileTimeUtc);
            stringBuilder.Clear();
            // The two-digit padding turns 9:05 into "09:05Z".
            stringBuilder.AppendDecimal(utcTime.Hour, 2);
            stringBuilder.Append(":");
            stringBuilder.AppendDecimal(utcTime.Minute, 2);
            stringBuilder.Append("Z");
            
            rc.DrawRectangle(bounds, Color.Black, Color.Transparent);
            rc.DrawString("Attitude", bounds.X + 3, bounds.Y, bounds.Width, bounds.Height, font12, Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            rc.DrawString(stringBuilder, bounds.X, bounds.Y, bounds.Width, bounds.Height, font10, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        #region altimeter
        /// <summary>
        /// Draws the right-side altitude tape, which covers 400 ft centered on the current
        /// altitude, plus a rolling-digit readout box at its vertical middle. The readout is split
        /// into a tens reel in 20-ft steps, a hundreds digit, a thousands digit and a ten-thousands
        /// digit, each drawn in its own clip.
        /// </summary>
        private static void RenderAltimeter(RenderingContext rc, int width, int height)
        {
            float altitude = 0;
            if (altitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(altitudeState, out altitude);
            }

            Rectangle bounds = new Rectangle(width - 72, 53, 72, height - 30 - 23);
            // This clip stays pushed until the last Pop in the method, so the tape and all the
            // reels are limited to the tape column.
            rc.PushClip(bounds);
            rc.PushOpacity(0.3f);
            rc.FillRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, Color.Black);
            rc.Pop();

            int range = 400;
            float center = altitude;
            float lower = center - range * 0.5f;
            float upper = center + range * 0.5f;

            int minorTick = 20;
            // Rounds the first tick down to a multiple of 20. For example, at 1250 ft the window
            // is 1050–1450 and the loop starts at 1040. Ticks below the window are skipped by the
            // range check.
            double startTick = Math.Floor(lower / minorTick);
            startTick *= minorTick;

            rc.PushSnapImageToGrid(false);

            var point1 = Vector2.Zero;
            var point2 = Vector2.Zero;
            rc.BeginPath();
            for (double i = startTick; i <= upper; i += minorTick)
            {
                float tickSize = 8;
                bool majorTick = false;
                // Every multiple of 100 gets a longer 12-px tick and a label; at 1250 ft the
                // labels are 1100, 1200, 1300 and 1400.
                if (i % 100 == 0)
                {
                    tickSize = 12;
                    majorTick = true;
                }

                if (i >= lower && i <= upper)
                {
                    float y = InstrumentUtils.ToControl(lower, upper, ref bounds, i);
                    point1.X = bounds.Left + tickSize;
                    point1.Y = y;
                    point2.X = bounds.Left;
                    point2.Y = y;

                    rc.MoveTo(point1.X, point1.Y);
                    rc.LineTo(point2.X, point2.Y);

                    if (majorTick)
                    {
                        stringBuilder.Clear();
                        stringBuilder.AppendDecimal((long)i, 0);
                        rc.DrawString(stringBuilder, bounds.X + tickSize + 8, point1.Y - 10, bounds.Width, 20, font12, Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                    }
                }
            }
            rc.Stroke(Color.White, 1.0f);
            rc.ClosePath();
            // Pops the snap-to-grid setting pushed before the tick loop.
            rc.Pop();

            // The main readout box is centered on the tape with a left-pointing triangle. The
            // taller, narrower textBounds beside it holds the tens reel, so neighboring 20-ft
            // values show above and below.
            Rectangle verticalSpeedBounds = new Rectangle(width - 64, bounds.Y + (bounds.Height - 26) / 2, 42, 26);
            Rectangle textBounds = new Rectangle(width - 22, bounds.Y + (bounds.Height - 51) / 2, 19, 51);
            
            rc.BeginPath();
            rc.AddRectangle(verticalSpeedBounds.X, verticalSpeedBounds.Y, verticalSpeedBounds.Width, verticalSpeedBounds.Height);
            rc.AddRectangle(textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height);
            rc.AddTriangle(verticalSpeedBounds.X, verticalSpeedBounds.Center.Y - 4, verticalSpeedBounds.X, verticalSpeedBounds.Center.Y + 4, verticalSpeedBounds.X - 8, verticalSpeedBounds.Center.Y);
            rc.Stroke(Color.White, 1);
            rc.Fill(Color.Black);
            rc.ClosePath();
           

            // The width and height of "0" in the 14-pt font set both the spacing between reel rows
            // and the leftward step between digit columns.
            var size = rc.MeasureString(font14, "0");

            bool snapping = false;

            rc.PushClip(textBounds);
            // The tens reel moves smoothly. At 1290 ft, unit0 is 64, so the reel is given 1280,
            // and floating0 is 0.5, which shifts it half a row toward 1300.
            float unit0 = (float)Math.Floor(altitude / 20f);
            float floating0 = (altitude / 20f) - unit0;
            Rectangle numberBounds0 = new Rectangle(textBounds.X - (int)(0 * size.X), (int)(verticalSpeedBounds.Center.Y - size.Y * 0.5f), textBounds.Width, (int)size.Y);
            RenderReelAltitudeNumber(rc, unit0 * 20, floating0, size, numberBounds0, snapping);
            rc.Pop();

            rc.PushClip(verticalSpeedBounds);
            float unit1 = (float)Math.Floor(altitude / 100f);
            float floating1 = (altitude / 100f) - unit1;
            // The hundreds digit rolls only during the last 20 ft of each hundred. At 1290 ft the
            // fraction 0.9 becomes 1 − 0.1/0.2 = 0.5, so it is half-way to the next digit; at 1250
            // ft it stays at 0.
            if (floating1 >= 0.8)
                floating1 = 1 - (1 - floating1) / 0.2f;
            else
                floating1 = 0;

            // Once snapping is set it stays true for all higher reels, so each digit position the
            // altitude hasn't reached is left blank except for the next digit rolling in.
            if (altitude < 100)
                snapping = true;

            Rectangle numberBounds1 = new Rectangle(textBounds.X - (int)(1 * size.X), (int)(verticalSpeedBounds.Center.Y - size.Y * 0.5f), 16, (int)size.Y);
            RenderReelNumber(rc, unit1, floating1, size, numberBounds1, snapping, font11);
            rc.Pop();

            rc.PushClip(verticalSpeedBounds);
            float unit2 = (float)Math.Floor(altitude / 1000f);
            float floating2 = (altitude / 1000f) - unit2;
            // A window of 0.02 of 1000 ft is again the last 20 ft, which keeps the thousands roll
            // in step with the tens reel.
            if (floating2 >= 0.98)
                floating2 = 1 - (1 - floating2) / 0.02f;
            else
                floating2 = 0;

            if (altitude < 1000)
                snapping = true;

            Rectangle numberBounds2 = new Rectangle(textBounds.X - (int)(2 * size.X), (int)(verticalSpeedBounds.Center.Y - size.Y * 0.5f), 16, (int)size.Y);
            RenderReelNumber(rc, unit2, floating2, size, numberBounds2, snapping, font13);
            rc.Pop();

            rc.PushClip(verticalSpeedBounds);
            float unit3 = (float)Math.Floor(altitude / 10000f);
            float floating3 = (altitude / 10000f) - unit3;
            // A window of 0.002 of 10000 ft is also the last 20 ft before each ten-thousand.
            if (floating3 >= 0.998)
                floating3 = 1 - (1 - floating3) / 0.002f;
            else
                floating3 = 0;

            if (altitude < 10000)
                snapping = true;

            Rectangle numberBounds3 = new Rectangle(textBounds.X - (int)(3 * size.X), (int)(verticalSpeedBounds.Center.Y - size.Y * 0.5f), 16, (int)size.Y);
            RenderReelNumber(rc, unit3, floating3, size, numberBounds3, snapping, font13);
            rc.Pop();

            // Pops the tape clip pushed at the start.
            rc.Pop();

        }
        #endregion
        #region airspeed
        /// <summary>
        /// Draws the left-side speed tape, which covers 100 knots centered on groundspeed converted
        /// from m/s and clamped at 0, plus a boxed reel readout for ones, tens, hundreds and
        /// thousands.
        /// </summary>
        private static void RenderAirspeed(RenderingContext rc, int width, int height)
        {
            Rectangle bounds = new Rectangle(0, 53, 70, height - 30 - 23);
            rc.PushClip(bounds);
            rc.PushOpacity(0.3f);
            rc.FillRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, Color.Black);
            rc.Pop();

            float groundspeed = 0;
            if (groundspeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(groundspeedState, out groundspeed);
            }

            int range = 100;
            // Clamping means a negative reading displays as 0 knots.
            float center = Math.Max(0, (float)FlightSimUtils.ConvertMetersPerSecToKnots(groundspeed));
            float lower = center - range * 0.5f;
            float upper = center + range * 0.5f;


            int minorTick = 5;
            double startTick = Math.Floor(lower / minorTick);
            startTick *= minorTick;

            rc.PushSnapImageToGrid(false);
            var point1 = Vector2.Zero;
            var point2 = Vector2.Zero;
            rc.BeginPath();
            // The loop never starts below 0, so no negative ticks are drawn. For example, at 20 kt
            // the window is −30 to 70 and the ticks run from 0 to 70.
            for (double i = Math.Max(0, startTick); i <= upper; i += minorTick)
            {
                float tickSize = 8;
                bool majorTick = false;
                // Ticks every 5 kt are 8 px long; multiples of 10 are 12 px long and carry a
                // right-aligned label ending 8 px before the tick.
                if (i % 10 == 0)
                {
                    tickSize += 4;
                    majorTick = true;
                }

                if (i >= lower && i <= upper)
                {
                    float y = InstrumentUtils.ToControl(lower, upper, ref bounds, i);
                    point1.X = bounds.Right - tickSize;
                    point1.Y = y;
                    point2.X = bounds.Right;
                    point2.Y = y;

                    rc.MoveTo(point1.X, point1.Y);
                    rc.LineTo(point2.X, point2.Y);

                    if (majorTick)
                    {
                        stringBuilder.Clear();
                        stringBuilder.AppendDecimal((long)i, 0);
                        var numberBounds = new Rectangle(bounds.X, (int)point1.Y - 10, (int)(bounds.Width - tickSize - 8), 20);
                        rc.DrawString(stringBuilder, bounds.X, point1.Y - 10, bounds.Width - tickSize - 8, 20, font12, Color.White, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    }
                }
            }
            rc.Stroke(Color.White, 1.0f);
            rc.ClosePath();

            Rectangle boxBounds = new Rectangle(5, bounds.Y + (bounds.Height - 25) / 2, 50, 25);
            // textBounds is a taller column on the right of the box that holds the ones reel, so
            // neighboring values show above and below.
            Rectangle textBounds = new Rectangle(38, bounds.Y + (bounds.Height - 59) / 2 - 7, 18, 59);

            rc.BeginPath();
            rc.AddRectangle(boxBounds.X, boxBounds.Y, boxBounds.Width, boxBounds.Height);
            rc.AddRectangle(textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height);
            rc.AddTriangle(boxBounds.Right + 12, boxBounds.Center.Y, boxBounds.Right, boxBounds.Center.Y + 9, boxBounds.Right, boxBounds.Center.Y - 9);
            rc.Stroke(Color.White, 1);
            rc.Fill(Color.Black);
            rc.ClosePath();

            var size = rc.MeasureString(font14, "0");

            bool snapping = false;

            rc.PushClip(textBounds);
            // The ones reel moves continuously. At 49.5 kt it shows 9 moving half-way toward 0.
            float unit0 = (float)Math.Floor(center / 1f);
            float floating0 = (center / 1f) - unit0;
            Rectangle numberBounds0 = new Rectangle(textBounds.X - (int)(0 * size.X), (int)(boxBounds.Center.Y - size.Y * 0.5f), 16, (int)size.Y);
            RenderReelNumber(rc, unit0, floating0, size, numberBounds0, snapping, font14);
            rc.Pop();

            rc.PushClip(boxBounds);
            float unit1 = (float)Math.Floor(center / 10f);
            float floating1 = (center / 10f) - unit1;
            // The tens digit rolls only during the last knot of each ten. At 49.5 kt the fraction
            // 0.95 becomes 1 − 0.05/0.1 = 0.5.
            if (floating1 >= 0.9)
                floating1 = 1 - (1 - floating1) / 0.1f;
            else
                floating1 = 0;

            // Below 10 kt the tens column shows no current digit, only a 1 rolling in. The flag
            // stays set for the higher columns.
            if (center < 10)
                snapping = true;

            Rectangle numberBounds1 = new Rectangle(textBounds.X - (int)(1 * size.X), (int)(boxBounds.Center.Y - size.Y * 0.5f), 16, (int)size.Y);
            RenderReelNumber(rc, unit1, floating1, size, numberBounds1, snapping, font14);
            rc.Pop();

            rc.PushClip(boxBounds);
            float unit2 = (float)Math.Floor(center / 100f);
            float floating2 = (center / 100f) - unit2;
            // A window of 0.01 of a hundred is again the last knot, so the hundreds roll in step
            // with the ones reel.
            if (floating2 >= 0.99)
                floating2 = 1 - (1 - floating2) / 0.01f;
            else
                floating2 = 0;

            if (center < 100)
                snapping = true;

            Rectangle numberBounds2 = new Rectangle(textBounds.X - (int)(2 * size.X), (int)(boxBounds.Center.Y - size.Y * 0.5f), 16, (int)size.Y);
            RenderReelNumber(rc, unit2, floating2, size, numberBounds2, snapping, font14);
            rc.Pop();

            rc.PushClip(boxBounds);
            float unit3 = (float)Math.Floor(center / 1000f);
            float floating3 = (center / 1000f) - unit3;
            if (floating3 >= 0.999)
                floating3 = 1 - (1 - floating3) / 0.001f;
            else
                floating3 = 0;

            if (center < 1000)
                snapping = true;

            Rectangle numberBounds3 = new Rectangle(textBounds.X - (int)(3 * size.X), (int)(boxBounds.Center.Y - size.Y * 0.5f), 16, (int)size.Y);
            RenderReelNumber(rc, unit3, floating3, size, numberBounds3, snapping, font14);
            rc.Pop();

            // Pops the snap setting and then the tape clip.
            rc.Pop();
            rc.Pop();
        }
        #endregion

        /// <summary>
        /// Draws the artificial horizon and the bank scale. Pitch arrives as an angle in radians
        /// and is converted to degrees; 30 degrees of pitch moves the horizon by half of the area's
        /// height. For example, with a display height of 300 the area is 270 px tall, giving 4.5 px
        /// per degree, so 10 degrees nose-up lifts the horizon 45 px. Bank is passed unconverted to
        /// PushRotation.
        /// </summary>
        private static void DrawAttitudeIndicator(RenderingContext rc, int width, int height)
        {
            Rectangle bounds = new Rectangle(0, 30, width, height - 30);

            float bank = 0;
            if (bankState != StateHandle.Invalid)
            {
                StateManager.GetValue(bankState, out bank);
            }

            float pitch = 0;
            if (pitchState != StateHandle.Invalid)
            {
                StateManager.GetValue(pitchState, out pitch);
            }

            // draw artificial horizon
            float artificialHorizon = 0.0f;
            float pitchInDegrees = MathHelper.ToDegrees(pitch);

            float rotationCenterX = bounds.Width / 2;
            // The pivot is the middle of the area below the header and heading strip, which ends
            // at y 53.
            float rotationCenterY = (height + 30 + 23) / 2;

            artificialHorizon += (-pitchInDegrees * (bounds.Height * 0.5f) / 30.0f);

            // The horizon is shifted by the pitch offset, then shifted back around the rotation.
            // The bank rotation therefore pivots on the fixed screen center, not on the displaced
            // horizon line.
            rc.PushTranslation(rotationCenterX, rotationCenterY - artificialHorizon);

            rc.PushTranslation(0, artificialHorizon);
            rc.PushRotation(-bank);
            rc.PushTranslation(0, -artificialHorizon);

            // The blue sky fill covers the whole oversized square, and the brown ground is drawn
            // over its lower half from y 0 down.
            rc.FillRectangle(-750, -750, 1500, 1500, new Color(69, 96, 172));
            rc.FillRectangle(-750, 0, 1500, 1500, new Color(156, 86, 39));
            rc.DrawLine(new Vector2(-380, 0), new Vector2(380, 0), Color.White, 2);

            float y = 0;
            // Draws ladder rungs every 2.5 degrees, skipping 0 because the horizon line already
            // marks it. Multiples of 10 are 50 px wide with a label on each side, multiples of 5
            // are 34 px, and the rest are 18 px.
            for (float i = -90; i <= 90; i += 2.5f)
            {
                if (i == 0) continue;

                int lineWidth = 18;
                bool displayNumber = false;
                if (i % 10 == 0)
                {
                    lineWidth = 50;
                    displayNumber = true;
                }
                else if (i % 5 == 0)
                {
                    lineWidth = 34;
                }

                // Rungs fade with distance from the current pitch: a gap of 7.5 degrees gives 1.0,
                // 15 gives 0.5, and from 21 degrees on the value is 0.1 or less, so the rung is
                // skipped.
                float opacity = 0.5f + (1 - Math.Abs(i - pitchInDegrees) / 15);
                if (opacity <= 0.1f) continue;

                y = -(i * (bounds.Height * 0.5f / 30));
                rc.PushOpacity(opacity);
                rc.BeginPath();
                rc.MoveTo(0 - lineWidth / 2, y);
                rc.LineTo(lineWidth / 2, y);
                rc.Stroke(Color.White, 2.0f);
                rc.ClosePath();

                if (displayNumber == true)
                {
                    stringBuilder.Clear();
                    // Labels show the absolute angle, so both +10 and −10 read "10".
                    stringBuilder.AppendDecimal((long)Math.Abs((int)i), 0);
                    rc.DrawString(stringBuilder, -120, (int)y - 10, 120 - lineWidth / 2 - 8, 20, font10, Color.White, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    rc.DrawString(stringBuilder, lineWidth / 2 + 8, y - 10, 120, 20, font10, Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                }
                rc.Pop();
            }


            // Pops the three pitch/bank transforms, then the outer translation pushed before them.
            rc.Pop(); // Translation
            rc.Pop(); // Rotation
            rc.Pop(); // Translation

            rc.Pop(); // Translation


            // draw compas with rotation.
            rc.PushTranslation(bounds.Width / 2, 135);
            rc.PushRotation(-bank);
            rc.PushTranslation(0, 0);
            rc.DrawCircle(0, 0, 85, Color.White, 2, 210, 330);

            // draw slip and skid 
            rc.BeginPath();
            rc.AddTriangle(0, -85, -6, -96, 6, -96);
            rc.Fill(Color.White);
            rc.ClosePath();

            // draw reference lines
            float leftAngle = (float)MathHelperD.ToRadians(210);  // left bar is 210 degrees
            float rightAngle = (float)MathHelperD.ToRadians(330); // right bar is 330 degrees
            int radius = 85;
            float x = 0;
            float z = 0;

            rc.BeginPath();
            for (int i = 0; i < degrees.Length; i++)
            {
                float degree = degrees[i] + 270;
                int length = 5;
                // Indices 0, 2, 7 and 9 are the ±60 and ±30 marks, drawn 10 px long; the ±45, ±20
                // and ±10 marks are 5 px.
                if (i == 0 || i == 2 || i == 7 || i == 9)
                    length = 10;

                float angle = MathHelper.ToRadians(degree);
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);

                // Each mark runs from radius 85 outward by its length along the angle. For
                // example, the +30 mark at 300 degrees goes from about (42.5, −73.6) to (47.5,
                // −82.3).
                float outerX = (float)(x + cosAngle * (radius));
                float outerY = (float)(z + sinAngle * (radius));
                float innerX = (float)(x + cosAngle * (radius + length));
                float innerY = (float)(z + sinAngle * (radius + length));
                rc.MoveTo(outerX, outerY);
                rc.LineTo(innerX, innerY);
            }

            rc.Stroke(Color.White, 2);
            rc.ClosePath();
            rc.Pop(); // inner translation
            rc.Pop(); // bank rotation
            
            rc.Pop(); // bank translation
            // draw marker
            {
                // A fixed white triangle at y 50 in screen space is the reference point that the
                // rotating bank scale is read against.
                float markerY = 50; 
                rc.BeginPath();
                rc.AddTriangle(bounds.Width / 2, markerY, bounds.Width / 2 + 6, markerY + 11, bounds.Width / 2 - 6, markerY + 11);
                rc.Fill(Color.White);
                rc.ClosePath();
            }
  
        }

        #region heading
        /// <summary>
        /// Draws the heading strip below the header: 140 degrees of 1-degree ticks centered on the
        /// magnetic heading, which is converted from radians, with a boxed digital readout at its
        /// center.
        /// </summary>
        private static void RenderHeadingIndicator(RenderingContext rc, int width, int height)
        {

            float heading = 0;
            if (headingState != StateHandle.Invalid)
            {
                StateManager.GetValue(headingState, out heading);
            }

            Rectangle bounds = new Rectangle(0, 30, width, 23);

            rc.PushOpacity(0.3f);
            rc.FillRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, Color.Black);
            rc.Pop();

            // Draw heading
            int range = 140;
            float angle = (float)MathHelper.ToDegrees(heading);
            float lower = angle - range * 0.5f;
            float upper = angle + range * 0.5f;


            int minorTick = 1;
            double startTick = Math.Floor(lower / minorTick);
            startTick *= minorTick;


            rc.PushSnapImageToGrid(false);
            var point1 = Vector2.Zero;
            var point2 = Vector2.Zero;

            for (double i = startTick; i <= upper; i += minorTick)
            {
                rc.BeginPath();
                float tickSize = 3.0f;
                bool displayNumber = false;
                // Ticks every 5 degrees are 7 px tall, others 3 px; labels appear every 10
                // degrees.
                if (i % 5 == 0)
                    tickSize = 7;

                if (i % 10 == 0)
                    displayNumber = true;

                if (i >= lower && i <= upper)
                {
                    float x = InstrumentUtils.ToControlX(lower, upper, ref bounds, i);
                    point1.X = x;
                    point1.Y = bounds.Bottom - tickSize;
                    point2.X = x;
                    point2.Y = bounds.Bottom;
                    rc.MoveTo(point1.X, point1.Y);
                    rc.LineTo(point2.X, point2.Y);

                    if (displayNumber == true)
                    {
                        double value = i;
                        // Labels wrap into the 0–359 range with three digits: −10 becomes "350",
                        // 370 becomes "010", and 0 becomes 360 and then "000".
                        if (value == 0)
                        {
                            value = 360;
                        }
                        else if (value < 0)
                        {
                            value = 360 + value;
                        }

                        stringBuilder.Clear();
                        stringBuilder.AppendDecimal((int)(value % 360), 3);

                        rc.DrawString(stringBuilder, point1.X - 10, point1.Y - (int)tickSize - 4, 20, 10, font8, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    }
                }
                rc.Stroke(Color.White, 1.0f);
                rc.ClosePath();
                // The two translations together move local x 160 to width/2, so the 35-px box
                // (143–177) and its downward notch (apex at x 160, y 20) sit at the horizontal
                // center.
                rc.PushTranslation(-160f, 0);
                rc.PushTranslation(width / 2, 0);
                
                rc.FillRectangle(143, 0, 35, 15, Color.Black);
                rc.BeginPath();
                rc.AddTriangle(155, 15, 165, 15, 160, 20);
                rc.Fill(Color.Black);
                rc.ClosePath();
                rc.BeginPath();
                rc.MoveTo(143, 1);
                rc.LineTo(177, 1);
                rc.LineTo(177, 15);
                rc.LineTo(165, 15);
                rc.LineTo(160, 20);
                rc.LineTo(155, 15);
                rc.LineTo(143, 15);
                rc.LineTo(143, 1);
                rc.Stroke(Color.White, 1);
                rc.ClosePath();

                stringBuilder.Clear();
                // The readout truncates rather than rounds, so 89.9 degrees shows "089". A heading
                // of 360 or more would not wrap here, unlike the tick labels.
                stringBuilder.AppendDecimal((int)MathHelper.ToDegrees(heading), 3);
                rc.DrawString(stringBuilder, 143, 0, 35, 15, font10, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);


                rc.Pop();
                rc.Pop();
            }
            rc.Stroke(Color.White, 1.0f);
            rc.ClosePath();
            // Pops the snap-to-grid setting pushed before the loop.
            rc.Pop();
        }

        /// <summary>
        /// Draws a vertical column of digits around unit. Row i shows (unit + i) mod 10 kept
        /// non-negative, and higher i is drawn higher up. Adding floating × row height slides the
        /// whole column down, so the digit above moves toward the center. For example, with unit 12
        /// the rows from i = −3 to 2 show 9, 0, 1, 2, 3, 4. When reelStart is true only rows 1 and
        /// 2 are drawn, which leaves the current position blank.
        /// </summary>
        private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
            int i = -3;
            if (reelStart)
            {
                i = 1;
            }

            for (; i < 3; ++i)
            {
                double digit = unit + i;
                digit %= 10;
                // A negative unit makes % return a negative remainder, so adding 10 brings −3 back
                // to 7.
                if (digit < 0.0f)
                {
                    digit = 10.0f + digit;
                }

                reelNumberStringBuilder.Clear();
                reelNumberStringBuilder.AppendDecimal((long)digit, 0);
                rc.DrawString(reelNumberStringBuilder, numberBounds.X, numberBounds.Center.Y - (size.Y * 0.5f) - i * size.Y + (size.Y * floating), numberBounds.Width, size.Y, font, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// Kept apart from the shared stringBuilder because the reel is drawn while the tape code
        /// also formats text.
        /// </summary>
        private static StringBuilder reelNumberStringBuilder = new StringBuilder();

        /// <summary>
        /// Draws the altitude tens reel as six rows of 20-ft values, labeled by their last two
        /// digits, with the value nearest unit in the center row. At unit 1280 the start is 64 × 20
        /// − 60 = 1220. Rows i = −3 to 2 show 20, 40, 60, 80, 00, 20, so "80" sits centered when
        /// floating is 0.
        /// </summary>
        private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
            int start = 0;
            if (reelStart)
            {
                start = 0;
            }

            start = (int)Math.Round(unit / 20, MidpointRounding.AwayFromZero) * 20 - 60;

            float i = -3;
            for (int value = start; value < start + 120; value += 20)
            {
                int lastTwoDigits = value;

                lastTwoDigits %= 100;

                var rect = new Rectangle(numberBounds.X, (int)(numberBounds.Center.Y - (size.Y * 0.5f) - i * size.Y + (size.Y * floating)), numberBounds.Width, (int)(size.Y));
                // A negative altitude gives a negative remainder, and those rows are left blank.
                if (lastTwoDigits >= 0)
                {
                    stringBuilder.Clear();
                    stringBuilder.AppendDecimal(lastTwoDigits, 2);
                    rc.DrawString(stringBuilder, rect.X, rect.Y, rect.Width, rect.Height, font11, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }

                i += 1;
            }

        }
        #endregion

        /// <summary>
        /// Per-instance data stored by value in the states array. Callers take a ref to the slot so
        /// that changes persist.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }
    }
}
