/*
 * Drives a display unit that shows a GPS monitor page. Update does the power bookkeeping: it
 * resolves the aircraft and simulator-time handles once into static fields, loads the stored on
 * and booted flags, runs CheckPowerStatus, writes the on flag back and advances BootTime. Render
 * draws nothing unless the latest Update left the unit on; otherwise it fills the background and,
 * once BootTime reaches 5 seconds, loads its fonts and calls ShowGPSPage. ShowGPSPage reads the
 * cached handles and writes the same values into two GPS blocks. Update must run before Render
 * each frame, because Render never checks power itself.
 */
using System;
using System.Globalization;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using static Alvatec.InfiniteRunway.InstrumentUtils;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingFMS
    {
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Shared by all instances. Invalid means not yet looked up, and ShowGPSPage skips any
        /// handle still Invalid, so that value shows as zero.
        /// </summary>
        private static StateHandle latitudeState = StateHandle.Invalid;
        private static StateHandle longitudeState = StateHandle.Invalid;
        private static StateHandle courseState = StateHandle.Invalid;
        private static StateHandle groundspeedState = StateHandle.Invalid;
        private static StateHandle altitudeState = StateHandle.Invalid;
        private static StateHandle zuluTimeState = StateHandle.Invalid;

        private static State[] states = new State[2048];

        private struct State
        {
            public string Name;
            public bool IsOn;
            public bool IsBooted;
            public double BootTime;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }

        private static int font9;
        private static int font14;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                var inputname = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(inputname + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(inputname + "/amp_draw");
            }
        }

        /// <summary>
        /// groundspeedState is not reset here. Update re-resolves all five aircraft handles
        /// together whenever courseState is Invalid, so it is fetched again anyway.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");
            latitudeState = StateHandle.Invalid;
            longitudeState = StateHandle.Invalid;
            courseState = StateHandle.Invalid;
            zuluTimeState = StateHandle.Invalid;
            altitudeState = StateHandle.Invalid;
        }

        ///<summary>
        /// Determines if an item has power, and whether it is on or off.
        ///</summary>
        private static void CheckPowerStatus(ref State state)
        {
            var powered = false;

            var voltage = 0f;
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float inputvoltage);
                voltage = Math.Max(inputvoltage, voltage);
            }

            state.Voltage = voltage;

            // Strictly greater than 23, so a best input of exactly 23 turns the unit off and
            // clears IsBooted.
            if (state.Voltage > 23)
            {
                powered = true;
            }

            if (powered == false)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                if (state.IsOn == false)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2f;
            }

            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // courseState alone gates this block; the other four aircraft handles are fetched
            // along with it.
            if (courseState == StateHandle.Invalid)
            {
                courseState = StateManager.GetHandle("aircraft/0/course");
                latitudeState = StateManager.GetHandle("aircraft/0/latitude");
                longitudeState = StateManager.GetHandle("aircraft/0/longitude");
                groundspeedState = StateManager.GetHandle("aircraft/0/groundspeed");
                altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
            }

            // Simulator time is checked on its own, so a missing time state is retried every frame
            // without fetching the aircraft handles again.
            if (zuluTimeState == StateHandle.Invalid)
            {
                zuluTimeState = StateManager.GetHandle("simulator/time_utc");
            }

            ref var state = ref states[(int)handle];

            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);
            StateManager.SetValue(state.IsOnState, state.IsOn);

            if (states[(int)handle].IsOn == false)
            {
                state.IsBooted = false;
                state.BootTime = 0f;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            // Counting starts from the 0 set at power-up, so this is seconds since the unit came
            // on.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

            // This reads whatever IsOn the latest Update stored in the slot; Render reads no
            // voltages.
            if (states[(int)handle].IsOn == false)
            {
                return;
            }

            rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor, 0f);

            // For the first 5 seconds of BootTime only the background is visible.
            if (state.BootTime < 5f)
            {
                return;
            }
            else if (font9 == 0)
            {
                // Fonts are fetched once after boot and retried while font9 is still 0.
                // ShowGPSPage depends on both font9 and font14 being set.
                font9 = rc.GetFont("B612-Regular", 9);
                font14 = rc.GetFont("B612-Regular", 14);
            }

            ShowGPSPage(rc, width, height);
        }

        private static void ShowGPSPage(RenderingContext rc, int width, int height)
        {
            var title = new Rectangle(0, 0, 320, 37);

            var altitude = 0f;
            var latitude = 0d;
            var longitude = 0d;
            var course = 0.0f;
            var groundspeed = 0.0f;
            var zuluTime = (long)0;
            // The size-12 font is fetched on every call rather than cached.
            var font = rc.GetFont("B612-Regular", 12);

            if (latitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(latitudeState, out latitude);
            }

            if (longitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(longitudeState, out longitude);
            }

            if (courseState != StateHandle.Invalid)
            {
                StateManager.GetValue(courseState, out course);
                // The state holds radians and MathHelper.ToDegrees turns them into degrees, so
                // 1.5708 is shown as 90.0.
                course = MathHelper.ToDegrees(course);
            }

            if (groundspeedState != StateHandle.Invalid)
            {
                StateManager.GetValue(groundspeedState, out groundspeed);
            }

            if (altitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(altitudeState, out altitude);
            }

            if (zuluTimeState != StateHandle.Invalid)
            {
                StateManager.GetValue(zuluTimeState, out zuluTime);
            }

            // A zero time value falls back to the host clock. Otherwise the value is read as a
            // Windows file time, counted in 100-nanosecond ticks from the file-time epoch.
            var time = DateTime.UtcNow;
            if (zuluTime != 0)
            {
                time = DateTime.FromFileTimeUtc(zuluTime);
            }

            rc.DrawString("GPS MONITOR", ref title, font14, Color.White, VerticalAlignment.Top, HorizontalAlignment.Center);

            var gps1 = new Rectangle(14, 41, 292, 92);
            var gps2 = new Rectangle(14, 133, 292, 92);

            // The single shared builder is cleared before each value, and the same text is drawn
            // into both blocks, so GPS1 and GPS2 always show identical numbers.
            stringBuilder.Clear();
            // Latitude and longitude are joined by a slash, each formatted through
            // AppendFixedPoint with 3 as the digit count.
            stringBuilder.AppendFixedPoint(latitude, 3);
            stringBuilder.Append("/");
            stringBuilder.AppendFixedPoint(longitude, 3);
            rc.DrawString("GPS1 POSITION", gps1.X, gps1.Y, 320, 9, font9, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString(stringBuilder, gps1.X, gps1.Y + 11, 320, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString("GPS2 POSITION", gps2.X, gps2.Y, 320, 9, font9, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString(stringBuilder, gps2.X, gps2.Y + 11, 320, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint((double)course, 1);
            // TTRK, UTC and GS share one row inside the 292-pixel box and are kept apart only by
            // center, right and left alignment.
            rc.DrawString("TTRK", gps1.X, gps1.Y + 31, 292, 9, font9, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString(stringBuilder, gps1.X, gps1.Y + 44, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString("TTRK", gps2.X, gps2.Y + 31, 292, 9, font9, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString(stringBuilder, gps2.X, gps2.Y + 44, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);

            stringBuilder.Clear();
            // Hours and minutes are shown in 24-hour form, and the seconds are appended with two
            // digits. For example, "14:05" becomes "14:05:07".
            stringBuilder.Append(time.ToString("HH:mm", CultureInfo.InvariantCulture));
            stringBuilder.Append(":");
            stringBuilder.AppendDecimal(time.Second, 2);
            rc.DrawString("UTC", gps1.X, gps1.Y + 31, 292, 9, font9, Color.White, TextFormatFlags.Top | TextFormatFlags.Right);
            rc.DrawString(stringBuilder, gps1.X, gps1.Y + 44, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.Top | TextFormatFlags.Right);
            rc.DrawString("UTC", gps2.X, gps2.Y + 31, 292, 9, font9, Color.White, TextFormatFlags.Top | TextFormatFlags.Right);
            rc.DrawString(stringBuilder, gps2.X, gps2.Y + 44, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.Top | TextFormatFlags.Right);

            stringBuilder.Clear();
            // The cast to long drops the fraction instead of rounding, so a converted speed of
            // 245.9 is shown as 245.
            stringBuilder.AppendDecimal((long)FlightSimUtils.ConvertMetersPerSecToKnots(groundspeed), 0);
            rc.DrawString("GS", gps1.X, gps1.Y + 31, 292, 9, font9, Color.White, TextFormatFlags.Left | TextFormatFlags.Top);
            rc.DrawString(stringBuilder, gps1.X, gps1.Y + 44, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.Left | TextFormatFlags.Top);
            rc.DrawString("GS", gps2.X, gps2.Y + 31, 292, 9, font9, Color.White, TextFormatFlags.Left | TextFormatFlags.Top);
            rc.DrawString(stringBuilder, gps2.X, gps2.Y + 44, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.Left | TextFormatFlags.Top);

            // The MERIT and MODE/SAT values are fixed strings, not read from any state.
            rc.DrawString("MERIT", gps1.X, gps1.Y + 62, 292, 9, font9, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString("1FT", gps1.X, gps1.Y + 76, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString("MERIT", gps2.X, gps2.Y + 62, 292, 9, font9, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
            rc.DrawString("1FT", gps2.X, gps2.Y + 76, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);

            stringBuilder.Clear();
            // Altitude is shown in whatever unit the altitude_msl state holds, cut to a whole
            // number by the cast, with no conversion.
            stringBuilder.AppendDecimal((long)altitude, 0);
            rc.DrawString("GPS ALT", gps1.X, gps1.Y + 62, 292, 9, font9, Color.White, TextFormatFlags.Top | TextFormatFlags.Right);
            rc.DrawString(stringBuilder, gps1.X, gps1.Y + 76, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.Top | TextFormatFlags.Right);
            rc.DrawString("GPS ALT", gps2.X, gps2.Y + 62, 292, 9, font9, Color.White, TextFormatFlags.Top | TextFormatFlags.Right);
            rc.DrawString(stringBuilder, gps2.X, gps2.Y + 76, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.Top | TextFormatFlags.Right);

            rc.DrawString("MODE/SAT", gps1.X, gps1.Y + 62, 292, 9, font9, Color.White, TextFormatFlags.Left | TextFormatFlags.Top);
            rc.DrawString("NAV/9", gps1.X, gps1.Y + 76, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.Left | TextFormatFlags.Top);
            rc.DrawString("MODE/SAT", gps2.X, gps2.Y + 62, 292, 9, font9, Color.White, TextFormatFlags.Left | TextFormatFlags.Top);
            rc.DrawString("NAV/9", gps2.X, gps2.Y + 76, 292, 15, font, InstrumentUtils.GarminGreen, TextFormatFlags.Left | TextFormatFlags.Top);
        }
    }
}
