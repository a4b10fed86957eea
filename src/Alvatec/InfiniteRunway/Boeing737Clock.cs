/*
 * Draws a clock face with a 60-position dial and a digital UTC time for each instrument handle.
 * Update reads the stored on and booted flags, reapplies the power check from the input voltages
 * and writes the on flag back. While unpowered, it clears the booted flag, stores it and returns
 * before any drawing. When powered, it resolves the simulator time handles and fonts once, then
 * draws the background, the time text, and the dial ticks and labels under one translation to the
 * dial centre.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Boeing737Clock {
        /// <summary>
        /// Shared by all instances; resolved lazily on the first powered Update and reset by
        /// Destroy.
        /// </summary>
        private static StateHandle zuluTimeState = StateHandle.Invalid;
        private static StateHandle flightTimeState = StateHandle.Invalid;

        /// <summary>
        /// Indexed by instrument handle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        private static StringBuilder stringBuilder = new StringBuilder();

        private struct State {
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

        public static void Create(InstrumentHandle handle, string name, string[] inputs) {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (var i = 0; i < inputs.Length; i++) {
                var entityName = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(entityName + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(entityName + "/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle) {
            StateManager.Unregister(states[(int)handle].Name + "/on");
            zuluTimeState = StateHandle.Invalid;
            flightTimeState = StateHandle.Invalid;
        }
        /// <summary>
        /// Uses the highest input voltage: above 23 powers the clock, while 23 or less turns it off
        /// and clears booted. Only an off-to-on change resets BootTime, and a booted clock pins
        /// BootTime at float.MaxValue.
        /// </summary>
        private static void CheckPowerStatus(ref State state) {
            var haveMainPower = false;

            float newVoltage = 0;

            for (int i = 0; i < state.InputVoltageHandle.Length; i++) {
                StateManager.GetValue(state.InputVoltageHandle[i], out float voltage);
                newVoltage = Math.Max(voltage, newVoltage);
            }
            state.Voltage = newVoltage;

            if (state.Voltage > 23) {
                haveMainPower = true;
            }
            if (!haveMainPower) {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else {
                if (!state.IsOn) {
                    state.BootTime = 0;
                    state.IsOn = true;
                }
                state.AmpDraw = 2;
            }
            if (state.IsBooted) {
                state.BootTime = float.MaxValue;
            }
        }


        static int lcd;
        static int timeLabelFont;
        static int labelFont;
        public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, RenderingContext rc, int width, int height) {
            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // The early return keeps an unpowered clock from drawing anything. It also stores
            // IsBooted as false, so a later power-up starts unbooted.
            if (!states[(int)handle].IsOn) {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            if(zuluTimeState == StateHandle.Invalid) {
                zuluTimeState = StateManager.GetHandle("simulator/time_utc");
                flightTimeState = StateManager.GetHandle("simulator/flight_time");
            }

            if (lcd == 0) {
                lcd = rc.GetFont("LCD-BOLD.TTF", 20);
                labelFont = rc.GetFont("B612-Regular", 14);
                timeLabelFont = rc.GetFont("B612-Regular", 10);
            }

            rc.DrawRectangle(0, 0, width, height, new Microsoft.Xna.Framework.Color(16, 16, 16), Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);

            rc.DrawString("TIME", 0, 70, width, 12, timeLabelFont, Microsoft.Xna.Framework.Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);

            var col = new Microsoft.Xna.Framework.Color(221, 234, 255);

            // Stays 0 when the time handle is missing. FromFileTimeUtc reads the value as a file
            // time in 100-nanosecond intervals, so 0 maps to the start of that range and shows as
            // midnight.
            long zuluTime = 0;
            if(zuluTimeState != StateHandle.Invalid) {
                StateManager.GetValue(zuluTimeState, out zuluTime);
            }
            var dateTime = DateTime.FromFileTimeUtc(zuluTime);
            stringBuilder.Clear();
            // ToShortTimeString formats with the current culture, so the text pattern follows that
            // culture.
            stringBuilder.Append(dateTime.ToShortTimeString());
            rc.DrawString(stringBuilder, 0, 35, width, height / 2, lcd, col, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);

            // Inner Ticks
            var outerClipRect = new Rectangle(0, 0, width, height);
            // Shrinks the rectangle by 15 on each side. A 200 by 200 instrument gives a 170-wide
            // rectangle, so outerDiameter is 85 and serves as the dial's outer radius for every
            // tick and label below.
            outerClipRect.Inflate(-15, -15);
            var outerDiameter = outerClipRect.Width / 2;
            // Every later draw is relative to the dial centre; the final Pop at the end of Update
            // removes this translation.
            rc.PushTranslation(outerClipRect.Center.X, outerClipRect.Center.Y);
            rc.BeginPath();
            // Each of the 60 steps rotates by i*6 degrees, converted to radians as angle*2π/360.
            // Every step draws a thin tick from outerDiameter-20 to outerDiameter-7.5 (65 to 77.5
            // for a radius of 85), and the rotation is popped before the next step.
            for (double i = 0; i < 60; i++) {
                var angle = i * 360 / 60;
                rc.PushRotation(((float)angle * (float)Math.PI * 2) / 360);
                if (i % 1 == 0) {
                    rc.MoveTo(outerDiameter - 20, 0);
                    rc.LineTo(outerDiameter - 7.5f, 0);
                }
                rc.Pop();
            }
            rc.Stroke(Color.White, 1.5f);
            rc.ClosePath();

            // Outer ticks
            rc.BeginPath();
            // Every fifth step, 12 in all, adds a thicker tick reaching the full radius: 65 to 85
            // for a radius of 85.
            for (double i = 0; i < 60; i++) {
                var angle = i * 360 / 60;
                rc.PushRotation(((float)angle * (float)Math.PI * 2) / 360);
                if (i % 5 == 0) {
                    rc.MoveTo(outerDiameter - 20, 0);
                    rc.LineTo(outerDiameter, 0);
                }
                rc.Pop();
            }
            rc.Stroke(Color.White, 3);
            rc.ClosePath();

            // Tick Labels
            for (double i = 0; i < 60; i++) {
                var angle = i * 360 / 60;
                stringBuilder.Clear();
                if (i % 10 == 0) {
                    stringBuilder.AppendDecimal((int)i, 0);
                }
                var stringSize = rc.MeasureString(labelFont, stringBuilder);
                // Five pushes are undone by five pops. They snap to the grid, rotate to the step
                // angle, move outward along negative Y by the radius less 1.65 text heights,
                // rotate back so the text stays upright, then shift by half the text size to
                // centre it there.
                rc.PushSnapImageToGrid();
                rc.PushRotation(((float)angle * (float)Math.PI * 2) / 360);
                rc.PushTranslation(0, -(outerDiameter - stringSize.Y * 1.65f));
                rc.PushRotation(-((float)angle * (float)Math.PI * 2) / 360);
                rc.PushTranslation(-stringSize.X * 0.5f, -stringSize.Y * 0.5f);
                rc.DrawString(stringBuilder, 0, 0, labelFont, Color.White);
                rc.Pop();
                rc.Pop();
                rc.Pop();
                rc.Pop();
                rc.Pop();
            }
            rc.Pop();
        }
    }
}
