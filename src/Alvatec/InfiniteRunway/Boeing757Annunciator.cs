/*
 * Draws a configurable warning or status light for each instrument handle. Its text, colours,
 * style and driving value come from string states registered under the instrument's name. Create
 * registers these states and resolves the power inputs. The first Update after Create, or after
 * Destroy clears Initialized, reads type, text and colours once into the record, so later changes
 * to those states are not picked up. Each frame, power comes from the highest input voltage. While
 * powered, the light is lit when its bound aircraft value is true or non-zero, or unconditionally
 * during a random startup period of 4 to 11 seconds. A lit light fills its background colour and
 * draws the text, adding a circle for the CircleOn style.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing757Annunciator
    {
        /// <summary>
        /// Annunciator draws centred text over the filled panel; CircleOn uses smaller text plus a
        /// circle at the centre.
        /// </summary>
        public enum LightType
        {
            Annunciator,
            CircleOn
        }

        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            /// <summary>
            /// Random startup duration, picked each time the instrument switches on.
            /// </summary>
            public double StartupLength { get; set; }

            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle BindingPropertyNameState;
            public StateHandle BindingState;
            public StateHandle TextState;
            /// <summary>
            /// Read once at initialisation, with escaped \n sequences turned into line breaks.
            /// </summary>
            internal string Text;
            public StateHandle ForegroundColorState;
            public StateHandle BackgroundColorState;
            internal StateHandle TypeState { get; set; }
            public StateHandle[] InputVoltageHandle { get; set; }
            public StateHandle[] InputAmpDrawHandle { get; set; }

            public float AmpDraw { get; set; }
            public float Voltage { get; set; }
            public Microsoft.Xna.Framework.Color Foreground { get; set; }
            public Microsoft.Xna.Framework.Color Background { get; set; }

            public LightType LightType { get; set; }
            /// <summary>
            /// False until Update has read the configuration states; Destroy clears it.
            /// </summary>
            public bool Initialized { get; set; }
            /// <summary>
            /// Runtime type of the bound state, which decides whether it is read as a bool or as an
            /// int.
            /// </summary>
            public Type BindingType { get; set; }
            public bool BindingFound { get; set; }
        }

        static StringBuilder stringBuilder = new StringBuilder();

        private static int font;
        private static int fontSmall;
        private static State[] states = new State[2048];
        /// <summary>
        /// Shared by every instance and replaced on each Create with a new instance seeded from the
        /// tick count.
        /// </summary>
        private static Random random;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            // Invalid marks the binding as not yet resolved, so Update looks it up lazily.
            // TextState and TypeState are overwritten by the registrations below.
            states[(int)handle].BindingState = StateHandle.Invalid;
            states[(int)handle].TextState = StateHandle.Invalid;
            states[(int)handle].TypeState = StateHandle.Invalid;
            states[(int)handle].LightType = LightType.Annunciator;
            states[(int)handle].Initialized = false;
            states[(int)handle].BindingFound = false;

            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false); ;
            states[(int)handle].TextState = StateManager.Register(name + "/text", string.Empty);
            states[(int)handle].ForegroundColorState = StateManager.Register(name + "/foreground", string.Empty);
            states[(int)handle].BackgroundColorState = StateManager.Register(name + "/background", string.Empty);
            states[(int)handle].TypeState = StateManager.Register(name + "/type", string.Empty);

            // Holds the name of the aircraft state that drives the light, looked up under
            // aircraft/0/.
            states[(int)handle].BindingPropertyNameState = StateManager.Register(name + "/binding", string.Empty);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (int inputIndex = 0; inputIndex < inputs.Length; inputIndex++)
            {
                var input = inputs[inputIndex];

                states[(int)handle].InputVoltageHandle[inputIndex] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[inputIndex] = StateManager.GetHandle(input + "/amp_draw");
            }

            random = new Random(Environment.TickCount);
        }

        public static void Destroy(InstrumentHandle handle)
        {
            string name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");
            StateManager.Unregister(name + "/text");
            StateManager.Unregister(name + "/foreground");
            StateManager.Unregister(name + "/background");
            StateManager.Unregister(name + "/binding");

            // Clearing Initialized makes the next Update after a new Create re-read the
            // configuration.
            states[(int)handle].Text = null;
            states[(int)handle].Initialized = false;
        }

        /// <summary>
        /// Uses the same voltage rule as the other instruments: a maximum input above 23 turns it
        /// on. On each off-to-on transition the startup length is random.NextDouble() in [0,1)
        /// scaled by 7 and offset by 4. A draw of 0.5, for example, gives 7.5 seconds, and the
        /// range is 4 up to but not including 11.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool isbooted = false;

            float maxVoltage = 0;
            for (int voltageIndex = 0; voltageIndex < state.InputVoltageHandle.Length; ++voltageIndex)
            {
                StateManager.GetValue(state.InputVoltageHandle[voltageIndex], out float voltage);
                maxVoltage = Math.Max(voltage, maxVoltage);
            }

            state.Voltage = maxVoltage;

            if (state.Voltage > 23f)
            {
                isbooted = true;
            }

            if (!isbooted)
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
                    state.StartupLength = random.NextDouble() * 7.0 + 4.0;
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
            // Both fonts are shared by all annunciators; font at 0 means neither has been loaded.
            if (font == 0)
            {
                font = rc.GetFont("Consolas", 10);
                fontSmall = rc.GetFont("Consolas", 8);
            }

            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            // Configuration is read only once per Create, so it must already be set in
            // StateManager before the first Update.
            if (!state.Initialized)
            {
                if (state.TypeState != StateHandle.Invalid)
                {
                    StateManager.GetValue(state.TypeState, out string type);
                    // Only the exact string CircleOn changes the style; any other value keeps
                    // Annunciator.
                    if (type == "CircleOn")
                        state.LightType = LightType.CircleOn;
                }

                StateManager.GetValue(state.TextState, out state.Text);
                state.Text = state.Text.Replace("\\n", "\n");

                // Orange is the default when the foreground state is invalid or holds an unknown
                // name. Note that the name Green maps to LightGreen.
                state.Foreground = Microsoft.Xna.Framework.Color.Orange;
                if (state.ForegroundColorState != StateHandle.Invalid)
                {
                    StateManager.GetValue(state.ForegroundColorState, out string foreground);
                    if (string.Compare(foreground, "Red") == 0)
                        state.Foreground = Microsoft.Xna.Framework.Color.Red;
                    else if (string.Compare(foreground, "Orange") == 0)
                        state.Foreground = Microsoft.Xna.Framework.Color.Orange;
                    else if (string.Compare(foreground, "White") == 0)
                        state.Foreground = Microsoft.Xna.Framework.Color.White;
                    else if (string.Compare(foreground, "Green") == 0)
                        state.Foreground = Microsoft.Xna.Framework.Color.LightGreen;
                    else if (string.Compare(foreground, "Black") == 0)
                        state.Foreground = Microsoft.Xna.Framework.Color.Black;
                    else
                        state.Foreground = Microsoft.Xna.Framework.Color.Orange;
                }

                // Background names differ from foreground ones: LightGreen gives the custom green
                // 94,181,74, and anything unrecognised, including an empty string, gives black.
                if (state.BackgroundColorState != StateHandle.Invalid)
                {
                    StateManager.GetValue(state.BackgroundColorState, out string background);
                    if (string.Compare(background, "Red") == 0)
                        state.Background = Microsoft.Xna.Framework.Color.Red;
                    else if (string.Compare(background, "Orange") == 0)
                        state.Background = Microsoft.Xna.Framework.Color.Orange;
                    else if (string.Compare(background, "White") == 0)
                        state.Background = Microsoft.Xna.Framework.Color.White;
                    else if (string.Compare(background, "LightGreen") == 0)
                        state.Background = new Microsoft.Xna.Framework.Color(94, 181, 74);
                    else
                        state.Background = Microsoft.Xna.Framework.Color.Black;
                }

                state.Initialized = true;
            }

            CheckPowerStatus(ref state);

            // BootTime advances before the power check. The off branch below resets it to 0, so
            // only powered frames accumulate.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

            bool showLight = false;

            StateManager.SetValue(state.IsOnState, state.IsOn);
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;

                StateManager.SetValue(state.IsBootedState, state.IsBooted);

                return;
            }

            // Cleared to black while powered; the light is drawn over this only when lit.
            rc.DrawRectangle(0, 0, width, height, Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);

            // The binding is resolved on the first powered frame with a non-empty binding name and
            // then kept. While the name is empty, the lookup repeats every frame.
            if (state.BindingState == StateHandle.Invalid)
            {
                StateManager.GetValue(state.BindingPropertyNameState, out string binding);
                if (!string.IsNullOrEmpty(binding))
                {
                    state.BindingState = StateManager.GetHandle("aircraft/0/" + binding);
                    // Marked found as soon as it is looked up, so from then on the value is read
                    // from the returned handle every frame.
                    state.BindingFound = true;
                    state.BindingType = StateManager.GetStateType(state.BindingState);
                }
            }

            if (state.BindingFound)
            {
                // Bool bindings light on true. Every other type is read as an int and lights on
                // any non-zero value, so 2 lights it and 0 does not.
                if (state.BindingType == typeof(bool))
                {
                    StateManager.GetValue(state.BindingState, out bool value);
                    showLight = value;
                }
                else
                {
                    StateManager.GetValue(state.BindingState, out int value);
                    showLight = value != 0;
                }
            }

            // During startup the light shows regardless of the binding, so every annunciator is
            // lit for its first 4 to 11 seconds after power-on.
            if (state.BootTime < state.StartupLength)
                showLight = true;

            if (showLight)
            {
                rc.DrawRectangle(0, 0, width, height, state.Background, Microsoft.Xna.Framework.Color.Transparent, 0, 0, 0, 0, 0);
                if (state.LightType == LightType.Annunciator)
                {
                    rc.DrawString(state.Text, 0, 0, width, height, font, state.Foreground, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                }
                else
                {
                    // CircleOn text is offset 2 pixels down in the smaller font, with a circle
                    // drawn at the panel centre in the foreground colour.
                    rc.DrawString(state.Text, 0, 2, width, height, fontSmall, state.Foreground, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                    rc.DrawCircle(width / 2, height / 2, 16, state.Foreground, 2, 0, 360);
                }
            }
        }
    }
}
