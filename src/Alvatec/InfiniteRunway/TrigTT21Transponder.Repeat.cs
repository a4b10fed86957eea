/*
 * Draws a faceplate for every registered TT21 instance through one static class, keeping
 * per-instance data in a dense array of State structs. The static constructor registers the
 * Create, Update and Destroy method names and binds the ports, texture and fonts that all
 * instances share. Create appends a State and binds its power switch and its per-source volts and
 * amps ports. Update pins that State, refreshes IsOn, then draws the nameplate, an altitude
 * readout divided by 100 and, when on, the frequency, a fixed identifier and the undivided
 * altitude. Destroy swap-removes a State so the array never has gaps.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Static renderer for every TT21 on screen. Per-instance data lives in states and is indexed
    /// by handle.Instance.
    /// </summary>
    public static class TrigTT21Transponder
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
            /// rewrites it when the element moves to a lower slot.
            /// </summary>
            public InstrumentHandle Handle;
            /// <summary>
            /// Overwritten from IsOnState at the start of every Update, before the render switch
            /// reads it.
            /// </summary>
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            /// <summary>
            /// Port bound from inputs[0] in Create; its Bool value becomes IsOn.
            /// </summary>
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            /// <summary>
            /// Filled in Create with one handle per inputs entry after the first; the same index in
            /// this array and in inputAmpDrawHandle refers to the same source.
            /// </summary>
            private StateHandle[] inputVoltageHandle;
            private StateHandle[] inputAmpDrawHandle;
            /// <summary>
            /// Update's switch compares this with 10 when IsOn is false.
            /// </summary>
            private float voltage;
            private float ampDraw;

            /// <summary>
            /// The setters are internal, so code outside the assembly can read these values through
            /// the properties but cannot replace them.
            /// </summary>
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
        /// Shared by all instances; every Text.Render call reads it again, using Text.Color when it
        /// is above 0 and Text.ColorNVG otherwise.
        /// </summary>
        private static StateHandle isDayState;
        private static StateHandle com1FrequencyState;
        /// <summary>
        /// Bound with "OuterLoop/Pressure_altitude" rather than a "../Instances" path; Update draws
        /// it twice, once divided by 100 and once unchanged.
        /// </summary>
        private static StateHandle pressureAltitudeState;
        /// <summary>
        /// One State per live instance, indexed by Handle.Instance. Create appends and Destroy
        /// swap-removes, so indices run from 0 to Length - 1 without gaps, and an Instance outside
        /// that range throws in Update.
        /// </summary>
        private static State[] states;
        private static Texture2D logo;
        /// <summary>
        /// One buffer shared by every text draw, so each text is cleared, built and handed to
        /// Text.Render before the next Clear.
        /// </summary>
        private static System.Text.StringBuilder stringBuilder;

        #region Font Indexes

        /// <summary>
        /// Indexes returned by Text.Font for one family at each point size, passed back to
        /// Text.Render to choose the font.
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

        #endregion

        private static StateHandle com1NameState;

        /// <summary>
        /// Runs once for the class, so the method-name registration and the shared ports, texture
        /// and fonts are set up a single time however many instances Create adds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static TrigTT21Transponder()
        {
            // These strings must match the public static method names below.
            Instruments.Select("Trig_TT21");
            Instruments.Create = "TrigTT21Transponder.Create";
            Instruments.Update = "TrigTT21Transponder.Update";
            Instruments.Destroy = "TrigTT21Transponder.Destroy";

            // Starts empty rather than null, so the first Create reads states.Length as 0 and
            // grows the array to 1.
            states = new State[0];

            // Shared ports are bound with Port.Input and no instance name, while Create binds each
            // instance's own ports with Port.InputOnChange and that instance's name.
            TrigTT21Transponder.isDayState = Port.Input("../Instances/ATC/State/GroundFacility/IsDay");
            TrigTT21Transponder.com1FrequencyState = Port.Input("../Instances/ATC/State/TowerFrequency/Frequency");
            TrigTT21Transponder.pressureAltitudeState = Port.Input("OuterLoop/Pressure_altitude");
            TrigTT21Transponder.com1NameState = Port.Input("../Instances/ATC/State/TowerFrequency/FacilityName");

            TrigTT21Transponder.logo = Assets.Texture2D("InstrumentTT21Logo");
            TrigTT21Transponder.stringBuilder = new System.Text.StringBuilder();

            // Each call yields its own index for the same family; sizes 6, 7, 8, 10 to 14, 16, 18
            // and 22 are loaded.
            TrigTT21Transponder.fontDejaVuSansCondensedBold6 = Text.Font("DejaVu Sans Condensed Bold", 6);
            TrigTT21Transponder.fontDejaVuSansCondensedBold7 = Text.Font("DejaVu Sans Condensed Bold", 7);
            TrigTT21Transponder.fontDejaVuSansCondensedBold8 = Text.Font("DejaVu Sans Condensed Bold", 8);
            TrigTT21Transponder.fontDejaVuSansCondensedBold10 = Text.Font("DejaVu Sans Condensed Bold", 10);
            TrigTT21Transponder.fontDejaVuSansCondensedBold11 = Text.Font("DejaVu Sans Condensed Bold", 11);
            TrigTT21Transponder.fontDejaVuSansCondensedBold12 = Text.Font("DejaVu Sans Condensed Bold", 12);
            TrigTT21Transponder.fontDejaVuSansCondensedBold13 = Text.Font("DejaVu Sans Condensed Bold", 13);
            TrigTT21Transponder.fontDejaVuSansCondensedBold14 = Text.Font("DejaVu Sans Condensed Bold", 14);
            TrigTT21Transponder.fontDejaVuSansCondensedBold16 = Text.Font("DejaVu Sans Condensed Bold", 16);
            TrigTT21Transponder.fontDejaVuSansCondensedBold18 = Text.Font("DejaVu Sans Condensed Bold", 18);
            TrigTT21Transponder.fontDejaVuSansCondensedBold22 = Text.Font("DejaVu Sans Condensed Bold", 22);
        }

        /// <summary>
        /// Removes one instance without shifting the others; the order of instances in the array is
        /// not kept.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            // Swap-remove. The last instance takes the freed index. An empty array throws.
            states[handle.Instance] = states[states.Length - 1];
            // Example: with three States and Instance 0, slot 0 receives a copy of slot 2, this
            // line sets its Handle.Instance to 0, and the resize drops slot 2. Without it the
            // moved copy would still hold 2, past the end of the shorter array. When Instance is
            // already the last index, the element is copied onto itself and then dropped.
            states[handle.Instance].Handle.Instance = handle.Instance;
            // Must come after the copy, because Array.Resize builds a new, shorter array and the
            // old last element is gone once it runs.
            Array.Resize(ref states, states.Length - 1);
        }

        /// <summary>
        /// Adds one State at the end of states and binds its ports; each call copies the whole
        /// array once through Array.Resize.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static unsafe void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // Read before the resize, so it equals the new element's slot.
            handle.Instance = states.Length;

            // After this the new element sits at index handle.Instance. Example: with two
            // instances the new one gets Instance 2 and the array grows to length 3.
            Array.Resize(ref states, states.Length + 1);

            // Pins the new slot so writes through the pointer land in the array element itself;
            // the pointer is valid only inside this block, since a later Resize moves every State
            // into a new array.
            fixed (State* state = &states[states.Length - 1])
            {
                state->Name = name;
                state->Handle = handle;

                // inputs[0] is the power switch. Each later entry supplies "/Volts" and "/Amps"
                // ports. An empty inputs array throws.
                state->IsOnState = Port.InputOnChange(inputs[0], name);

                // Both arrays get one slot per source. Example: inputs "Switch", "BusA", "BusB"
                // give length 2, with slot 0 bound to "BusA/Volts" and "BusA/Amps" and slot 1 to
                // "BusB/Volts" and "BusB/Amps"; a one-entry inputs gives empty arrays.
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

        /// <summary>
        /// Takes the State by ref, so the new IsOn is written into the array slot and not into a
        /// copy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {
            state.IsOn = state.IsOnState.Update().Bool;
        }

        /// <summary>
        /// Draws one instance into an area of width by height. Every position is a fraction of that
        /// area floored to a whole number, and every text is scaled by the same factor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static unsafe void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            fixed (State* state = &states[handle.Instance])
            {
                // Must run before the switch below, which reads IsOn.
                CheckPowerStatus(ref *state);

                // Render
                {
                    // Every text below is drawn between this Begin and the End at the bottom;
                    // additive blending adds the text color to whatever is already drawn there.
                    rc.SpriteRenderer.Begin(blendState: BlendState.Additive);

                    // Uses the 768-unit design width when the viewport transform is invertible,
                    // and the viewport width otherwise.
                    var scale = width / (rc.SpriteRenderer.ViewportTransform.Determinant() != 0
                        ? 768f
                        : rc.SpriteRenderer.Viewport.Width);

                    // Example: width 768 and height 512 put the nameplate at x 92 (92.16 floored)
                    // and y 486 (486.4 floored). With an invertible transform the scale is width /
                    // 768, so width 384 gives 0.5 and width 768 gives 1.
                    float x = (float)System.Math.Floor(width * 0.12);
                    float y = (float)System.Math.Floor(height * 0.95);

                    // Cleared before each text because the buffer still holds the one drawn
                    // before.
                    stringBuilder.Clear();
                    stringBuilder.Append("TRIG TT21 TRANSPONDER");

                    // The day color is used when IsDay is above 0.
                    Text.Render(
                        rc.SpriteRenderer,
                        TrigTT21Transponder.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                        fontDejaVuSansCondensedBold8,
                        stringBuilder,
                        new Vector2(
                            (float)System.Math.Floor(x),
                            (float)System.Math.Floor(y)),
                        new Vector2(scale),
                        HorizontalAlignment.Left,
                        VerticalAlignment.Bottom);

                    // This readout is right-aligned, so its right edge, not its left, sits at this
                    // x.
                    x = (float)System.Math.Floor(width * 0.14);
                    y = (float)System.Math.Floor(height * 0.78);

                    stringBuilder.Clear();
                    // Pressure altitude divided by 100. Example: 3500 becomes 35.
                    StringHelper.AppendDecimalFast(stringBuilder, TrigTT21Transponder.pressureAltitudeState.Update().Double / 100, 3);

                    // Recomputes the same value as above, because nothing between the two changes
                    // the viewport.
                    scale = width / (rc.SpriteRenderer.ViewportTransform.Determinant() != 0
                        ? 768f
                        : rc.SpriteRenderer.Viewport.Width);

                    // Drawn at size 22, the largest loaded font, with its bottom edge at 78
                    // percent of the height.
                    Text.Render(
                        rc.SpriteRenderer,
                        TrigTT21Transponder.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                        fontDejaVuSansCondensedBold22,
                        stringBuilder,
                        new Vector2(
                            (float)System.Math.Floor(x),
                            (float)System.Math.Floor(y)),
                        new Vector2(scale),
                        HorizontalAlignment.Right,
                        VerticalAlignment.Bottom);

                    // 2 when IsOn is set. Otherwise 1 when the voltage is strictly above 10, else
                    // 0. Only state 2 draws anything here.
                    switch (state->IsOn ? 2 : state->Voltage > 10 ? 1 : 0)
                    {
                        case 2:
                            // Case 2 draws three more texts, all at the scale computed above.
                            x = (float)System.Math.Floor(width * 0.18);
                            y = (float)System.Math.Floor(height * 0.85);

                            stringBuilder.Clear();
                            // Read from one shared port, so every instance that is on shows the
                            // same frequency.
                            StringHelper.AppendDecimalFast(stringBuilder, TrigTT21Transponder.com1FrequencyState.Update().Double, 3);

                            Text.Render(
                                rc.SpriteRenderer,
                                TrigTT21Transponder.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                                fontDejaVuSansCondensedBold22,
                                stringBuilder,
                                new Vector2(
                                    (float)System.Math.Floor(x),
                                    (float)System.Math.Floor(y)),
                                new Vector2(scale),
                                HorizontalAlignment.Right,
                                VerticalAlignment.Bottom);

                            // Left-aligned at 0.110 of the width, just left of the right-aligned
                            // altitude that ends at 0.158; with width 768 these are x 84 and x
                            // 121.
                            x = (float)System.Math.Floor(width * 0.110);
                            y = (float)System.Math.Floor(height * 0.78);

                            stringBuilder.Clear();
                            // A fixed identifier, drawn whatever the frequency port reports.
                            stringBuilder.Append("KASF");
                            Text.Render(
                                rc.SpriteRenderer,
                                TrigTT21Transponder.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                                fontDejaVuSansCondensedBold12,
                                stringBuilder,
                                new Vector2(
                                    (float)System.Math.Floor(x),
                                    (float)System.Math.Floor(y)),
                                new Vector2(scale),
                                HorizontalAlignment.Left,
                                VerticalAlignment.Bottom);

                            x = (float)System.Math.Floor(width * 0.158);
                            y = (float)System.Math.Floor(height * 0.78);

                            stringBuilder.Clear();
                            // This reading is not divided by 100, unlike the one drawn near the
                            // top.
                            StringHelper.AppendDecimalFast(stringBuilder, pressureAltitudeState.Update().Double, 3);

                            scale = width / (rc.SpriteRenderer.ViewportTransform.Determinant() != 0
                                ? 768f
                                : rc.SpriteRenderer.Viewport.Width);

                            Text.Render(
                                rc.SpriteRenderer,
                                TrigTT21Transponder.isDayState.Update().Int > 0 ? Text.Color : Text.ColorNVG,
                                fontDejaVuSansCondensedBold22,
                                stringBuilder,
                                new Vector2(
                                    (float)System.Math.Floor(x),
                                    (float)System.Math.Floor(y)),
                                new Vector2(scale),
                                HorizontalAlignment.Right,
                                VerticalAlignment.Bottom);

                            // Cases 0 and 1 have no branch, so when IsOn is false nothing is drawn
                            // beyond the nameplate and the divided altitude.
                            break;
                    }

                    // Closes the batch opened by Begin; every path through the switch reaches it.
                    rc.SpriteRenderer.End();
                }
            }
        }
    }
}
