/*
 * Drives a clock and voltmeter instrument: each frame it works out power from the highest input
 * voltage, runs an elapsed-time timer and draws a two-line display. Per-instance data lives in a
 * struct array indexed by the instrument handle. The global time, day and temperature handles, the
 * fonts, the string buffer and the timer stopwatch are static and shared by every instance. Update
 * needs the handles that Create registers and resolves, and Destroy clears the shared lookups so
 * the next Update resolves them again. Display modes and the timer switch are read from the state
 * manager each frame, so other code changes them by writing those values.
 */
using System;
using System.Diagnostics;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class DavtronM803
    {
        /// <summary>
        /// Per-instance slot; Update takes it by ref so its writes land in the array rather than in
        /// a copy.
        /// </summary>
        private struct State
        {
            public string Name;

            public bool IsOn;

            /// <summary>
            /// Reset to 0 when power appears and set to float.MaxValue once IsBooted is true.
            /// </summary>
            public double BootTime;

            public bool IsBooted;

            public StateHandle IsOnState;

            public StateHandle IsBootedState;

            /// <summary>
            /// One handle per input name given to Create, in the same order, pointing at that
            /// input's voltage value.
            /// </summary>
            public StateHandle[] InputVoltageHandle {
                get; internal set;
            }

            /// <summary>
            /// Handles to each input's amp_draw value, parallel to InputVoltageHandle.
            /// </summary>
            public StateHandle[] InputAmpDrawHandle
            {
                get; internal set;
            }

            /// <summary>
            /// Set to 2.0 whenever the instrument has power.
            /// </summary>
            public float AmpDraw {
                get; internal set;
            }

            /// <summary>
            /// Highest voltage among the inputs, taken in CheckPowerStatus; also the value shown in
            /// Voltage display mode.
            /// </summary>
            public float Voltage {
                get; internal set;
            }

            public StateHandle TimerState;

            public StateHandle TimerElapsedTimeState;

            /// <summary>
            /// Copy of the timer state: 0 stops and resets the stopwatch, 1 runs it, and other
            /// values leave it as it is.
            /// </summary>
            public int TimerEnabled;

            /// <summary>
            /// Elapsed timer time in minutes, read back from the timer_elapsed_time state for the
            /// ET display.
            /// </summary>
            public double ElapsedTime;

            /// <summary>
            /// Outside air temperature in Celsius, converted for the Fahrenheit mode; keeps its
            /// last value when the OAT handle is invalid.
            /// </summary>
            public float Oat;

            public StateHandle TopDisplayModeState;

            public StateHandle BottomDisplayModeState;

            /// <summary>
            /// Int copies of the display-mode states, compared against the enum values below.
            /// </summary>
            public int TopDisplayMode;

            public int BottomDisplayMode;
        }

        private enum Status
        {
            Off,
            Booting,
            On,
        }

        /// <summary>
        /// Global state handles resolved on the first Update and reset by Destroy.
        /// </summary>
        private static StateHandle isDayState = StateHandle.Invalid;

        private static StateHandle localTimeState = StateHandle.Invalid;

        private static StateHandle utcTimeState = StateHandle.Invalid;

        private static StateHandle flightTimeState = StateHandle.Invalid;

        private static StateHandle oatState = StateHandle.Invalid;

        /// <summary>
        /// One stopwatch for all instances; it measures real elapsed time, not game time.
        /// </summary>
        private static Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Values stored as ints in the top_display_mode state.
        /// </summary>
        private enum TopDisplayMode
        {
            Voltage,
            OatFahrenheit,
            OatCentigrade,
        }

        /// <summary>
        /// Values stored in bottom_display_mode; their order also fixes the label grid: UT
        /// top-left, LT top-right, FT bottom-left, ET bottom-right.
        /// </summary>
        private enum BottomDisplayMode
        {
            UniversalTime,
            LocalTime,
            FlightTime,
            ElapsedTime,
        }

        /// <summary>
        /// Indexed by the cast InstrumentHandle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        /// <summary>
        /// Shared buffer, cleared before each display line is composed.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Font ids from the rendering context; 0 means not yet loaded.
        /// </summary>
        private static int fontLcd28 = 0;

        private static int fontDejaVuSansCondensedBold10 = 0;

        /// <summary>
        /// Registers six state values under name with their defaults (off, not booted, Voltage top
        /// mode, UT bottom mode, timer stopped at zero) and resolves each input's voltage and
        /// amp_draw handles. inputs must not be null, and an empty array leaves the instrument
        /// unpowered.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].TopDisplayModeState = StateManager.Register(name + "/top_display_mode", (int)TopDisplayMode.Voltage);
            states[(int)handle].BottomDisplayModeState = StateManager.Register(name + "/bottom_display_mode", (int)BottomDisplayMode.UniversalTime);
            states[(int)handle].TimerState = StateManager.Register(name + "/timer", (int)0);
            states[(int)handle].TimerElapsedTimeState = StateManager.Register(name + "/timer_elapsed_time", (double)0);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                string input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        /// <summary>
        /// Power counts only when the highest input voltage is strictly above 23. Inputs of 24.5
        /// and 0 give Voltage 24.5 and IsOn true, while exactly 23.0 or no inputs at all turn it
        /// off and clear IsBooted. Going from off to on restarts BootTime at 0.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            var hasPower = false;

            var maxVoltage = 0.0f;
            for (var i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float voltage);
                maxVoltage = Math.Max(voltage, maxVoltage);
            }
            state.Voltage = maxVoltage;

            if (state.Voltage > 23)
            {
                hasPower = true;
            }

            if (!hasPower)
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
                state.AmpDraw = 2.0f;
            }

            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Order matters: the on and booted flags are loaded from the state manager, recomputed
        /// from power, and the on flag is written back before anything reads IsOn. That way the
        /// timer and the drawing below see this frame's power state.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // The shared lookups run on the first call and again after Destroy resets isDayState.
            if (isDayState == StateHandle.Invalid)
            {
                isDayState = StateManager.GetHandle("atmosphere/isday");
                localTimeState = StateManager.GetHandle("simulator/time_local");
                utcTimeState = StateManager.GetHandle("simulator/time_utc");
                flightTimeState = StateManager.GetHandle("simulator/flight_time");
                oatState = StateManager.GetHandle("aircraft/0/oat");
            }

            // Fonts load on the first Update, while fontLcd28 is still 0.
            if (fontLcd28 == 0)
            {
                fontLcd28 = rc.GetFont("alarm clock", 28);
                fontDejaVuSansCondensedBold10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
            }

            // Losing power while the stopwatch runs stops and zeroes it, sets the timer state back
            // to 0 and publishes zero elapsed minutes.
            if (state.TimerState != StateHandle.Invalid)
            {
                StateManager.GetValue(state.TimerState, out state.TimerEnabled);
                if (!state.IsOn)
                {
                    if (stopwatch.IsRunning)
                    {
                        stopwatch.Stop();
                        stopwatch.Reset();

                        StateManager.SetValue(state.TimerState, (int)0);
                        StateManager.SetValue(state.TimerElapsedTimeState, stopwatch.Elapsed.TotalMinutes);
                    }
                }
                else if (state.TimerEnabled == 0)
                {
                    // Switched off: the stopwatch resets, but the elapsed state keeps its last
                    // value, so ET mode still shows it.
                    if (stopwatch.IsRunning)
                    {
                        stopwatch.Stop();
                        stopwatch.Reset();
                    }
                }
                else if (state.TimerEnabled == 1)
                {
                    // Switched on: each frame republishes the total elapsed minutes, so 90 seconds
                    // gives 1.5.
                    if (!stopwatch.IsRunning)
                    {
                        stopwatch.Start();
                    }

                    StateManager.SetValue(state.TimerElapsedTimeState, stopwatch.Elapsed.TotalMinutes);
                }
            }

            // Falls back to day colours when the day handle can't be resolved.
            var isDay = true;
            if (isDayState != StateHandle.Invalid)
            {
                StateManager.GetValue(isDayState, out isDay);
            }

            // Day gives a dark grey background; night gives black when off and orange when on.
            // Text is black in every case.
            var backgroundColor = new Color(48, 45, 49);
            if (!isDay)
            {
                backgroundColor = new Color(0, 0, 0);
            }

            var textColor = new Color(0, 0, 0);
            if (!isDay && state.IsOn)
            {
                backgroundColor = new Color(246, 138, 65);
            }

            var bounds = new Rectangle(0, 0, width, height);
            rc.DrawRectangle(bounds, backgroundColor);

            // Unpowered: only the background and the divider line are drawn.
            if (!states[(int)handle].IsOn)
            {
                rc.DrawLine(new Vector2(0, height / 2), new Vector2(width, height / 2), textColor, 2);
                return;
            }

            // The top line shows the voltage with an E suffix or the OAT in F or C. The (long)
            // casts truncate, so 21.8 °C shows as 21C.
            if (state.TopDisplayModeState != StateHandle.Invalid)
            {
                stringBuilder.Clear();

                StateManager.GetValue(state.TopDisplayModeState, out state.TopDisplayMode);
                if (state.TopDisplayMode == (int)TopDisplayMode.Voltage)
                {
                    stringBuilder.AppendFixedPoint(state.Voltage, 1);
                    stringBuilder.Append("E");
                }
                else if (state.TopDisplayMode == (int)TopDisplayMode.OatFahrenheit)
                {
                    if (oatState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(oatState, out state.Oat);
                    }
                    stringBuilder.AppendDecimal((long)FlightSimUtils.CelciusToFahrenheit(state.Oat), 0, false);
                    stringBuilder.Append("F");
                }
                else if (state.TopDisplayMode == (int)TopDisplayMode.OatCentigrade)
                {
                    if (oatState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(oatState, out state.Oat);
                    }
                    stringBuilder.AppendDecimal((long)state.Oat, 0, false);
                    stringBuilder.Append("C");
                }
            }
            // Right-aligned and vertically centred in the upper half, shifted down 5 pixels.
            rc.DrawString(stringBuilder, bounds.X, bounds.Y + 5, bounds.Width, bounds.Height / 2, fontLcd28, textColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

            rc.DrawLine(new Vector2(0, height / 2), new Vector2(width, height / 2), textColor, 2);

            // UT and LT both decode their state as file times through FromFileTimeUtc and show
            // only the hours and minutes of the time of day.
            if (state.BottomDisplayModeState != StateHandle.Invalid)
            {
                stringBuilder.Clear();

                StateManager.GetValue(state.BottomDisplayModeState, out state.BottomDisplayMode);
                if (state.BottomDisplayMode == (int)BottomDisplayMode.UniversalTime)
                {
                    if (utcTimeState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(utcTimeState, out long utcTime);
                        var t = DateTime.FromFileTimeUtc(utcTime).TimeOfDay;
                        stringBuilder.AppendDecimal(t.Hours, 2, false).Append(":").AppendDecimal(t.Minutes, 2, false);
                    }
                }

                else if (state.BottomDisplayMode == (int)BottomDisplayMode.LocalTime)
                {
                    if (localTimeState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(localTimeState, out long localTime);
                        var t = DateTime.FromFileTimeUtc(localTime).TimeOfDay;
                        stringBuilder.AppendDecimal(t.Hours, 2, false).Append(":").AppendDecimal(t.Minutes, 2, false);
                    }
                }

                else if (state.BottomDisplayMode == (int)BottomDisplayMode.FlightTime)
                {
                    // Flight time is in minutes. Under an hour it shows minutes:seconds, otherwise
                    // hours:minutes, so 12.25 gives 12:15 and 75.5 shows 1 hour 15 minutes.
                    if (flightTimeState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(flightTimeState, out double flightTime);
                        var t = TimeSpan.FromMinutes(flightTime);
                        if (t.Hours < 1)
                        {
                            stringBuilder.AppendDecimal(t.Minutes, 2, false).Append(":").AppendDecimal(t.Seconds, 2, false);
                        }
                        else
                        {
                            stringBuilder.AppendDecimal(t.Hours, 2, false).Append(":").AppendDecimal(t.Minutes, 2, false);
                        }
                    }
                }
                else if (state.BottomDisplayMode == (int)BottomDisplayMode.ElapsedTime)
                {
                    if (state.TimerElapsedTimeState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(state.TimerElapsedTimeState, out state.ElapsedTime);
                    }

                    // Same minutes-to-text rule as flight time, using the timer's published
                    // minutes.
                    var t = TimeSpan.FromMinutes(state.ElapsedTime);
                    if (t.Hours < 1)
                    {
                        stringBuilder.AppendDecimal(t.Minutes, 2, false).Append(":").AppendDecimal(t.Seconds, 2, false);
                    }
                    else
                    {
                        stringBuilder.AppendDecimal(t.Hours, 2, false).Append(":").AppendDecimal(t.Minutes, 2, false);
                    }
                }

                const float SMALL_FONT_SCALE = 1.5f;

                // The mode labels sit in an 18x15 cell at (10, mid-height + 5), and the others
                // step 27 px right and 22.5 px down. With height 80, UT is at (10,45), LT at
                // (37,45), FT at (10,67.5) and ET at (37,67.5).
                var smallTextBounds = new Rectangle(bounds.X + 10, bounds.Y + bounds.Height / 2 + 5, 18, 15);
                rc.DrawString("UT", smallTextBounds.X, smallTextBounds.Y, smallTextBounds.Width, smallTextBounds.Height, fontDejaVuSansCondensedBold10, textColor, TextFormatFlags.VerticalCenter);
                rc.DrawString("LT", smallTextBounds.X + smallTextBounds.Width * SMALL_FONT_SCALE, smallTextBounds.Y, smallTextBounds.Width, smallTextBounds.Height, fontDejaVuSansCondensedBold10, textColor, TextFormatFlags.VerticalCenter);
                rc.DrawString("FT", smallTextBounds.X, smallTextBounds.Y + smallTextBounds.Height * SMALL_FONT_SCALE, smallTextBounds.Width, smallTextBounds.Height, fontDejaVuSansCondensedBold10, textColor, TextFormatFlags.VerticalCenter);
                rc.DrawString("ET", smallTextBounds.X + smallTextBounds.Width * SMALL_FONT_SCALE, smallTextBounds.Y + smallTextBounds.Height * SMALL_FONT_SCALE, smallTextBounds.Width, smallTextBounds.Height, fontDejaVuSansCondensedBold10, textColor, TextFormatFlags.VerticalCenter);

                var triangleLength = 5;
                // Moves the cell to the selected label; the offsets are cast to int, so the
                // vertical step here is 22 rather than 22.5.
                switch (state.BottomDisplayMode)
                {
                    case (int)BottomDisplayMode.LocalTime:
                        smallTextBounds.X += (int)(smallTextBounds.Width * SMALL_FONT_SCALE);
                        break;
                    case (int)BottomDisplayMode.FlightTime:
                        smallTextBounds.Y += (int)(smallTextBounds.Height * SMALL_FONT_SCALE);
                        break;
                    case (int)BottomDisplayMode.ElapsedTime:
                        smallTextBounds.X += (int)(smallTextBounds.Width * SMALL_FONT_SCALE);
                        smallTextBounds.Y += (int)(smallTextBounds.Height * SMALL_FONT_SCALE);
                        break;
                }

                // An upward triangle with its apex at the cell's bottom centre and its base 5/1.5
                // ≈ 3.3 px below, 10 px wide. For UT at height 80 the apex is (19,60) and the base
                // corners are (14,63.3) and (24,63.3).
                rc.BeginPath();
                rc.AddTriangle(
                    smallTextBounds.Center.X - triangleLength, smallTextBounds.Bottom + triangleLength / SMALL_FONT_SCALE,
                    smallTextBounds.Center.X, smallTextBounds.Bottom,
                    smallTextBounds.Center.X + triangleLength, smallTextBounds.Bottom + triangleLength / SMALL_FONT_SCALE);
                rc.Fill(textColor);
                rc.ClosePath(false);
            }
            // Right-aligned in the lower half with a 5 px right margin. If the selected mode's
            // source handle is invalid, the cleared buffer leaves this line blank.
            rc.DrawString(stringBuilder, bounds.X, bounds.Y + bounds.Height / 2 + 5, bounds.Width - 5, bounds.Height / 2, fontLcd28, textColor, TextFormatFlags.Right | TextFormatFlags.Top);
        }

        /// <summary>
        /// Resets the shared global handles so the next Update on any instance looks them up again.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            isDayState = StateHandle.Invalid;
            localTimeState = StateHandle.Invalid;
            utcTimeState = StateHandle.Invalid;
            flightTimeState = StateHandle.Invalid;
            oatState = StateHandle.Invalid;
        }
    }
}
