/*
 * Renders an annunciator panel face. The static constructor starts with an empty states array and
 * one Stopwatch shared by every instrument of this type. Create grows the array to fit the handle
 * and stores a State holding the name and the power, IsOn, IsBooted and Mode bindings. It also
 * rebinds static day, fuel, vacuum and oil-pressure handles and reloads the fonts. Update syncs
 * IsOn, runs CheckPowerStatus and, when booted, reads Mode: Test clears the surface white and
 * returns. Any other mode draws a black face with a two-line caption and a white border, then
 * times FlashTime with the stopwatch before the slot is stored.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec;

namespace Alvatec.InfiniteRunway {
    public static class Cessna172AnnunciatorPanel {
        private static StateHandle isDayState, fuelLevelLeftState, fuelLevelRightState, oilPressureState, vacuumState;

        private static Stopwatch stopwatch;

        /// <summary>
        /// Compared against the integer in the Mode binding: Bright 0, Dim 1, Test 2.
        /// </summary>
        public enum Mode {
            Bright,
            Dim,
            Test
        }

        private struct State {
            public string Name;
            public bool IsOn, IsBooted;
            public double BootTime;
            /// <summary>
            /// Total game seconds at the last moment the stopwatch saw a gap over 500 ms.
            /// </summary>
            public double FlashTime { get; internal set; }

            public StateHandle ModeState { get; internal set; }
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }

        private enum Status {
            Off,
            Booting,
            On
        }

        private static State[] states;

        private static System.Text.StringBuilder stringBuilder;
        private static int fontLcd28;
        private static int font;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs) {
            // Array.Resize keeps existing entries and grows the array to handle+1, so handle 3 on
            // an empty array gives length 4. Smaller handles leave it unchanged.
            if ((int)handle >= states.Length) System.Array.Resize(ref states, (int)handle + 1);
            var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

            state.Name = name;

            state.InputVoltageHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];
            state.InputAmpDrawHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];

            stringBuilder = new System.Text.StringBuilder();

            fontLcd28 = IFace.LoadFont("LCD");
            font = IFace.LoadFont("DejaVuSans");

            for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
                state.InputVoltageHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/Voltage", name, i, inputs[i]));
                state.InputAmpDrawHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/AmpDraw", name, i, inputs[i]));
            }

            state.IsOnState = StateManager.Bind<bool>(name + "/IsOn");
            state.IsBootedState = StateManager.Bind<bool>(name + "/IsBooted");
            state.ModeState = StateManager.Bind<int>(name + "/Mode");
            isDayState = StateManager.Bind<bool>("Model/IsDay");
            fuelLevelLeftState = StateManager.Bind<double>("Aircraft/Fuel/Level/Left");
            fuelLevelRightState = StateManager.Bind<double>("Aircraft/Fuel/Level/Right");
            vacuumState = StateManager.Bind<bool>("Annunciators/Vacuum");
            oilPressureState = StateManager.Bind<float>("Engine/1/OilPressure");

            states[(int)handle] = state;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state) {
            float voltage = 0.0f;
            float ampDraw = 0.0f;
            for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
                float v = state.InputVoltageHandle[i].GetSingle();

                if (v > 0.0f) {
                    voltage = v;
                    ampDraw += state.InputAmpDrawHandle[i].GetSingle();
                }
            }
            // One live 14 V input drawing 2 A stores 4 when on and 0.3 when off. The boot test
            // uses the 2 A sum, and 14 V gives power only when airborne after 30 s.
            state.AmpDraw = ampDraw * (state.IsOn ? 2.0f : 0.15f);
            state.Voltage = voltage;

            bool inApu = StateManager.Current.Time <= 30 && StateManager.Current.Time >= 0;
            bool powerAvailable = ampDraw > 0.0f && (voltage < 1.5f || voltage > 17.0f || (!StateManager.Current.OnGround && !inApu));

            if (!powerAvailable && state.IsBooted) state.IsBooted = false;

            if (state.IsOn) {
                if (powerAvailable && !state.IsBooted) {
                    state.BootTime = StateManager.Current.Time;
                    state.IsBooted = true;
                }
            } else {
                if (state.IsBooted) state.IsBooted = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height) {
            const int fullScreenWidth = 768, fullScreenHeight = 768;
            var scaleX = width / ((float)fullScreenWidth);
            var scaleY = height / ((float)fullScreenHeight);
            var fullScreenBounds = new Rectangle(0, 0, width, height);

            var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];
            var isOn = state.IsOnState.GetBoolean();
            var isBooted = state.IsBootedState.GetBoolean();

            if (isOn != state.IsOn) {
                state.IsOn = isOn;
            }
            CheckPowerStatus(ref state);

            if (state.IsBooted) {
                var mode = state.ModeState.GetInt32();
                // Test mode returns before the write-back at the end. Any IsOn, IsBooted or
                // BootTime change made this frame is then not stored, and the stopwatch block is
                // skipped.
                if (mode == (int)Mode.Test) {
                    rc.Clear(gameTime, Color.White, width, height);
                    return;
                }

                rc.FillRectangle(fullScreenBounds, Color.Black);

                stringBuilder.Clear();
                // Two lines split by CRLF, drawn centered on x 384 (half the design width) at y
                // 18, without scaling.
                stringBuilder.Append("PRESS TO TEST\r\nANNUNCIATOR  DIM");

                // Bright draws white; Dim and any other non-Test value draw DimGray.
                var color = mode == (int)Mode.Bright ? Color.White : Color.DimGray;

                rc.DrawString(font, stringBuilder, new Vector2(fullScreenWidth / 2, 18), color, HorizontalAlign.Center);
                // The border spans 7..761 at thickness 4, in raw pixels.
                rc.DrawRectangle(new Rectangle(7, 7, 754, 754), Color.White, 4);

            } else {
                rc.Clear(gameTime, Color.Black, width, height);
            }
            if (state.IsBooted) {
                var mode = state.ModeState.GetInt32();

                // isOff needs Test mode and more than 0.5 s since FlashTime. It adds an inner
                // white border at 10..758.
                var isOff = mode == (int)Mode.Test && gameTime.TotalGameTime.TotalSeconds - state.FlashTime > 0.5f;
                if (isOff) rc.DrawRectangle(new Rectangle(10, 10, 748, 748), Color.White, 4);

                // The shared stopwatch measures the gap since the previous booted Update of any
                // instance, and a gap over 500 ms stamps FlashTime with total game seconds. It is
                // then reset and restarted, so the first call, before any Start, sees 0 ms and
                // stamps nothing.
                stopwatch.Stop();
                if (stopwatch.ElapsedMilliseconds > 500) {
                    state.FlashTime = gameTime.TotalGameTime.TotalSeconds;
                }
                stopwatch.Reset();
                stopwatch.Start();
            }

            states[(int)handle] = state;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle) {
            states[(int)handle] = default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Cessna172AnnunciatorPanel() {
            // Starts empty so Create's resize sizes it to the largest handle seen.
            states = new State[0];
            stopwatch = new Stopwatch();
        }
    }
}
