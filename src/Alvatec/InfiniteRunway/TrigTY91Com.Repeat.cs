/*
 * Draws a faceplate for every registered TY91 instance through one static class, keeping
 * per-instance data in a dense array of State structs. The static constructor registers the
 * Create, Update and Destroy method names and binds the ports, texture and fonts all instances
 * share. Create appends a State and binds its power switch and per-source volts and amps ports.
 * Update pins that State, refreshes IsOn, takes the highest source voltage, then draws the
 * nameplate and, by power state, either the frequency port's Query text or the frequency with the
 * facility name. Destroy swap-removes a State so the array never has gaps.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Static renderer for every TY91 on screen. Per-instance data lives in states and is indexed
    /// by handle.Instance.
    /// </summary>
    public static class TrigTY91Com
    {
        /// <summary>
        /// A struct held in an array, so Update can pin it and write to it in place.
        /// </summary>
        struct State
        {
            /// <summary>
            /// The name given to Create; it is also passed to every Port.InputOnChange call made
            /// for this instance.
            /// </summary>
            public string Name;
            /// <summary>
            /// Copy of the handle whose Instance equals this element's index in states; Destroy
            /// rewrites it when the element moves.
            /// </summary>
            public InstrumentHandle Handle;
            /// <summary>
            /// Overwritten from IsOnState at the start of every Update, before the render switch
            /// reads it.
            /// </summary>
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            /// <summary>
            /// One handle per inputs entry after the first; the same index here and in
            /// inputAmpDrawHandle refers to the same source.
            /// </summary>
            private StateHandle[] inputVoltageHandle;
            private StateHandle[] inputAmpDrawHandle;
            /// <summary>
            /// Rewritten every Update with the highest source voltage, then compared with 10 when
            /// IsOn is false.
            /// </summary>
            private float voltage;
            private float ampDraw;

            public StateHandle[] InputVoltageHandle { get { return this.inputVoltageHandle; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.inputVoltageHandle = value; } }
            public StateHandle[] InputAmpDrawHandle { get { return this.inputAmpDrawHandle; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.inputAmpDrawHandle = value; } }
            public float AmpDraw { get { return this.ampDraw; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.ampDraw = value; } }
            public float Voltage { get { return this.voltage; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.voltage = value; } }
        }

        private enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// Shared by all instances; each Text.Render call reads it again and uses Text.Color when
        /// it is above 0, Text.ColorNVG otherwise.
        /// </summary>
        private static StateHandle isDayState;
        private static StateHandle com1FrequencyState;
        /// <summary>
        /// One State per live instance, indexed by Handle.Instance; indices run from 0 to Length -
        /// 1 without gaps, and an Instance outside that range throws in Update.
        /// </summary>
        private static State[] states;
        private static Texture2D logo;
        /// <summary>
        /// One buffer shared by every text draw, so each text is cleared, built and rendered before
        /// the next Clear.
        /// </summary>
        private static System.Text.StringBuilder stringBuilder;

        #region Font Indexes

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

        #endregion

        private static StateHandle com1NameState;

        /// <summary>
        /// Runs once for the class, so registration and the shared ports, texture and fonts are set
        /// up a single time however many instances exist.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static TrigTY91Com()
        {
            // These strings must match the public static method names below.
            Instruments.Select("Trig_TY91");
            Instruments.Create = "TrigTY91Com.Create";
            Instruments.Update = "TrigTY91Com.Update";
            Instruments.Destroy = "TrigTY91Com.Destroy";

            // Starts empty rather than null, so the first Create reads states.Length as 0.
            states = new State[0];

            // Shared ports use Port.Input with no instance name; Create binds per-instance ports
            // with Port.InputOnChange and the instance name.
            TrigTY91Com.isDayState = Port.Input("../Instances/ATC/State/GroundFacility/IsDay");
            TrigTY91Com.com1FrequencyState = Port.Input("../Instances/ATC/State/TowerFrequency/Frequency");
            TrigTY91Com.com1NameState = Port.Input("../Instances/ATC/State/TowerFrequency/FacilityName");

            TrigTY91Com.logo = Assets.Texture2D("InstrumentTY91Logo");
            TrigTY91Com.stringBuilder = new System.Text.StringBuilder();

            TrigTY91Com.fontDejaVuSansCondensedBold6 = Text.Font("DejaVu Sans Condensed Bold", 6);
            TrigTY91Com.fontDejaVuSansCondensedBold7 = Text.Font("DejaVu Sans Condensed Bold", 7);
            TrigTY91Com.fontDejaVuSansCondensedBold8 = Text.Font("DejaVu Sans Condensed Bold", 8);
            TrigTY91Com.fontDejaVuSansCondensedBold10 = Text.Font("DejaVu Sans Condensed Bold", 10);
            TrigTY91Com.fontDejaVuSansCondensedBold11 = Text.Font("DejaVu Sans Condensed Bold", 11);
            TrigTY91Com.fontDejaVuSansCondensedBold12 = Text.Font("DejaVu Sans Condensed Bold", 12);
            TrigTY91Com.fontDejaVuSansCondensedBold13 = Text.Font("DejaVu Sans Condensed Bold", 13);
            TrigTY91Com.fontDejaVuSansCondensedBold14 = Text.Font("DejaVu Sans Condensed Bold", 14);
            TrigTY91Com.fontDejaVuSansCondensedBold16 = Text.Font("DejaVu Sans Condensed Bold", 16);
            TrigTY91Com.fontDejaVuSansCondensedBold18 = Text.Font("DejaVu Sans Condensed Bold", 18);
            TrigTY91Com.fontDejaVuSansCondensedBold22 = Text.Font("DejaVu Sans Condensed Bold", 22);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            // Swap-remove. The last instance takes the freed index. An empty array throws.
            states[handle.Instance] = states[states.Length - 1];
            // Example: with three States and Instance 1, slot 1 receives slot 2's copy, this line
            // sets its Handle.Instance to 1, and the resize drops slot 2, so the moved copy never
            // keeps an index past the end.
            states[handle.Instance].Handle.Instance = handle.Instance;
            // Must follow the copy, because the resize discards the old last element.
            Array.Resize(ref states, states.Length - 1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static unsafe void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // Read before the resize, so it equals the new element's slot.
            handle.Instance = states.Length;

            Array.Resize(ref states, states.Length + 1);

            // Pins the new slot so writes through the pointer reach the array element; the pointer
            // must not outlive this block, since any later Resize moves every State.
            fixed (State* state = &states[states.Length - 1])
            {
                state->Name = name;
                state->Handle = handle;

                // inputs[0] is the power switch. Each later entry supplies "/Volts" and "/Amps"
                // ports. An empty inputs array throws.
                state->IsOnState = Port.InputOnChange(inputs[0], name);

                // Example: inputs "Switch", "BusA" give arrays of length 1 bound to "BusA/Volts"
                // and "BusA/Amps"; a one-entry inputs gives empty arrays.
                state->InputVoltageHandle = new StateHandle[inputs.Length - 1];
                state->InputAmpDrawHandle = new StateHandle[inputs.Length - 1];

                // Starts at 1 to skip the power switch; i - 1 keeps the handle arrays zero-based.
                for (int i = 1; i < inputs.Length; i++)
                {
                    state->InputVoltageHandle[i - 1] = Port.InputOnChange(inputs[i] + "/Volts", name);
                    state->InputAmpDrawHandle[i - 1] = Port.InputOnChange(inputs[i] + "/Amps", name);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {
            // The State comes by ref, so IsOn is written into the array slot itself.
            state.IsOn = state.IsOnState.Update().Bool;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static unsafe void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            fixed (State* state = &states[handle.Instance])
            {
                CheckPowerStatus(ref *state);

                // Starts at 0, so the result is never negative and an instance with no sources
                // reads 0.
                float voltage = 0f;
                for (int i = 0; i < state->InputVoltageHandle.Length; i++)
                {
                    // Keeps the highest reading. Example: sources at 12.5 and 0 give 12.5; sources
                    // at -3 and 8 give 8.
                    voltage = System.Math.Max(voltage, (float)state->InputVoltageHandle[i].Update().Double);
                }
                // Written before the switch below reads it, so the power state always reflects
                // this Update's readings.
                state->Voltage = voltage;

                // Render
                {
                    // Every text below is drawn between this Begin and the End at the bottom;
                    // additive blending adds the text color to what is already drawn.
                    rc.SpriteRenderer.Begin(blendState: BlendState.Additive);

                    // Uses the 768-unit design width when the viewport transform is invertible,
                    // and the viewport width otherwise.
                    var scale = width / (rc.SpriteRenderer.ViewportTransform.Determinant() != 0
                        ? 768f
                        : rc.SpriteRenderer.Viewport.Width);

                    // Example: width 768 and height 512 place the nameplate at x 92 and y 486
                    // after flooring; with an invertible transform the scale is 768 / 768 = 1.
                    float x = (float)System.Math.Floor(width * 0.12);
                    float y = (float)System.Math.Floor(height * 0.95);

                    stringBuilder.Clear();
                    stringBuilder.Append("TRIG TY91 COM");

                    Text.Render(
                        rc.SpriteRenderer,
                        TrigTY91Com.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                        fontDejaVuSansCondensedBold8,
                        stringBuilder,
                        new Vector2(
                            (float)System.Math.Floor(x),
                            (float)System.Math.Floor(y)),
                        new Vector2(scale),
                        HorizontalAlignment.Left,
                        VerticalAlignment.Bottom);

                    // 2 when IsOn is set. Otherwise 1 when the voltage is strictly above 10, else
                    // 0. State 0 shows only the nameplate.
                    switch (state->IsOn ? 2 : state->Voltage > 10 ? 1 : 0)
                    {
                        // Reached when IsOn is false but the highest voltage is above 10. Example:
                        // 12.5 with the switch off lands here, while 9 or exactly 10 lands in case
                        // 0 and draws nothing more.
                        case 1:
                            // Near the top: x at 46 percent of the width, y at 10 percent of the
                            // height.
                            x = (float)System.Math.Floor(width * 0.46);
                            y = (float)System.Math.Floor(height * 0.10);

                            stringBuilder.Clear();
                            // While powered but not switched on, the port's Query text is shown
                            // small near the top.
                            stringBuilder.Append(com1FrequencyState.Update().Query.ToString());

                            scale = width / (rc.SpriteRenderer.ViewportTransform.Determinant() != 0
                                ? 768f
                                : rc.SpriteRenderer.Viewport.Width);

                            Text.Render(
                                rc.SpriteRenderer,
                                TrigTY91Com.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                                fontDejaVuSansCondensedBold8,
                                stringBuilder,
                                new Vector2(
                                    (float)System.Math.Floor(x),
                                    (float)System.Math.Floor(y)),
                                new Vector2(scale),
                                HorizontalAlignment.Left,
                                VerticalAlignment.Bottom);
                            break;

                        // Reached whenever IsOn is set, whatever the voltage.
                        case 2:
                            // With width 768 and height 512 the frequency sits at x 92 and y 435
                            // (435.2 floored), left-aligned.
                            x = (float)System.Math.Floor(width * 0.12);
                            y = (float)System.Math.Floor(height * 0.85);

                            stringBuilder.Clear();
                            // Once on, the frequency is drawn large, with the facility name below
                            // it.
                            StringHelper.AppendDecimalFast(stringBuilder, com1FrequencyState.Update().Double, 3);

                            scale = width / (rc.SpriteRenderer.ViewportTransform.Determinant() != 0
                                ? 768f
                                : rc.SpriteRenderer.Viewport.Width);

                            Text.Render(
                                rc.SpriteRenderer,
                                TrigTY91Com.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                                fontDejaVuSansCondensedBold22,
                                stringBuilder,
                                new Vector2(
                                    (float)System.Math.Floor(x),
                                    (float)System.Math.Floor(y)),
                                new Vector2(scale),
                                HorizontalAlignment.Left,
                                VerticalAlignment.Bottom);

                            // Same x as the frequency and a lower y fraction, 0.79 instead of
                            // 0.85, so the name's bottom edge sits above the frequency's.
                            x = (float)System.Math.Floor(width * 0.12);
                            y = (float)System.Math.Floor(height * 0.79);

                            stringBuilder.Clear();
                            // Read as String from the shared facility-name port, so every instance
                            // that is on shows the same name.
                            stringBuilder.Append(com1NameState.Update().String);

                            scale = width / (rc.SpriteRenderer.ViewportTransform.Determinant() != 0
                                ? 768f
                                : rc.SpriteRenderer.Viewport.Width);

                            Text.Render(
                                rc.SpriteRenderer,
                                TrigTY91Com.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                                fontDejaVuSansCondensedBold18,
                                stringBuilder,
                                new Vector2(
                                    (float)System.Math.Floor(x),
                                    (float)System.Math.Floor(y)),
                                new Vector2(scale),
                                HorizontalAlignment.Left,
                                VerticalAlignment.Bottom);

                            // Case 0 has no branch, so an unpowered, switched-off instance shows
                            // only the nameplate.
                            break;
                    }

                    // Closes the batch opened by Begin; every path through the switch reaches it.
                    rc.SpriteRenderer.End();
                }
            }
        }
    }
}
