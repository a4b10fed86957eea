/*
 * Renders an instrument with selectable pages for any number of instances, keeping per-instance
 * data in a static State array and shared inputs in static fields. The static constructor
 * registers Create, Update and Destroy with Instruments by name, binds the shared inputs through
 * Port.Input, and loads the logo and font indices. Create appends a State and stores its index in
 * the handle, and Destroy moves the last State into the freed slot. Update pins the instance's
 * State, sets power from voltage, draws the selected page, then draws a caption. Every drawing
 * method shares one StringBuilder and clears it before each use.
 */
using Alvatec.Framework;
using Alvatec.Mathematics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public static class MidContinent_MD302
    {
        #region States

        /// <summary>
        /// Data for one instrument instance, stored by value in states. Code that changes it works
        /// through a pinned pointer or a ref so writes land in the array element and not in a copy.
        /// Handle.Instance holds the element's own index.
        /// </summary>
        struct State
        {
            public string Name;
            public InstrumentHandle Handle;
            public bool IsOn;
            public bool IsBooted;
            public double BootTime;
            /// <summary>
            /// Selects what Update draws: 0 and 1 go to RenderAltimeter and RenderAirspeed, and 2
            /// goes to the attitude display. Any other value is reset to 0 by the next Update.
            /// </summary>
            public int Page;

            /// <summary>
            /// One entry for each Create input after the first; the "/Volts" and "/Amps" handles
            /// for the same input share an index across the two arrays.
            /// </summary>
            private StateHandle[] inputVoltageHandle;
            private StateHandle[] inputAmpDrawHandle;
            private float voltage;
            private float ampDraw;

            private StateHandle pageState;
            /// <summary>
            /// Bound in Create to inputs[0] with Port.InputOnChange; CheckPowerStatus reads it as a
            /// bool.
            /// </summary>
            internal StateHandle IsOnState;
            internal StateHandle IsBootedState;

            public StateHandle[] InputVoltageHandle { get { return this.inputVoltageHandle; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.inputVoltageHandle = value; } }
            public StateHandle[] InputAmpDrawHandle { get { return this.inputAmpDrawHandle; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.inputAmpDrawHandle = value; } }
            public float AmpDraw { get { return this.ampDraw; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.ampDraw = value; } }
            public float Voltage { get { return this.voltage; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.voltage = value; } }
            public StateHandle PageState { get { return this.pageState; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set { this.pageState = value; } }
        }

        /// <summary>
        /// Input handles shared by every instance and bound once in the static constructor;
        /// DrawAttitudeIndicator reads course, pitch and bank from them with Update() on every
        /// call.
        /// </summary>
        private static StateHandle bankState;
        private static StateHandle pitchState;
        private static StateHandle airspeedState;
        private static StateHandle courseState;
        private static StateHandle groundspeedState;
        private static StateHandle altitudeState;
        private static StateHandle verticalSpeedState;
        private static StateHandle turnRateState;
        private static StateHandle headingState;
        private static StateHandle trueAirspeedState;

        private static StateHandle mmoState;
        private static StateHandle vmoState;
        private static StateHandle vsState;
        private static StateHandle vs0State;
        private static StateHandle vnoState;
        private static StateHandle vneState;
        private static StateHandle bestglideState;
        private static StateHandle vfeState;
        private static StateHandle vxState;
        private static StateHandle vyState;

        #endregion

        /// <summary>
        /// Dense array of live instances, where an instance's position equals its Handle.Instance.
        /// Create grows it by one and Destroy shrinks it by one, so its length is the instance
        /// count.
        /// </summary>
        private static State[] states;
        private static Texture2D logo;
        /// <summary>
        /// A single builder shared by all methods and instances. Each use clears it first, so its
        /// text must be rendered or measured before the next Clear.
        /// </summary>
        private static System.Text.StringBuilder stringBuilder;

        #region Font Indexes

        /// <summary>
        /// Indices returned by Text.Font for one face at the listed point sizes; Text.Render takes
        /// these indices in place of font objects.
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
        private static int fontDejaVuSansCondensedBold26;

        #endregion

        private static float[] degrees;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static MidContinent_MD302()
        {
            Instruments.Select("Mid_Continent_MD302");
            Instruments.Create = "MidContinent_MD302.Create";
            Instruments.Update = "MidContinent_MD302.Update";
            Instruments.Destroy = "MidContinent_MD302.Destroy";

            // Starts empty so the first Create gets index 0.
            states = new State[0];

            MidContinent_MD302.bankState = Port.Input("OuterLoop/Rotation");
            MidContinent_MD302.pitchState = Port.Input("OuterLoop/Pitch_angle");
            MidContinent_MD302.airspeedState = Port.Input("OuterLoop/Airspeed");
            MidContinent_MD302.courseState = Port.Input("../Control/Course");
            MidContinent_MD302.groundspeedState = Port.Input("OuterLoop/Airspeed");
            MidContinent_MD302.altitudeState = Port.Input("MidLoop/Pressure_altitude");
            MidContinent_MD302.verticalSpeedState = Port.Input("OuterLoop/Vertical_speed");
            MidContinent_MD302.turnRateState = Port.Input("../Yaw_rate");
            MidContinent_MD302.headingState = Port.Input("OuterLoop/Heading");
            MidContinent_MD302.vsState = Port.Input("ESSystem/Vs");
            MidContinent_MD302.vs0State = Port.Input("ESSystem/Vs0");
            MidContinent_MD302.vmoState = Port.Input("ESSystem/Vmo");
            MidContinent_MD302.vnoState = Port.Input("ESSystem/Vno");
            MidContinent_MD302.vneState = Port.Input("ESSystem/Vne");
            MidContinent_MD302.vfeState = Port.Input("ESSystem/Vfe");
            MidContinent_MD302.bestglideState = Port.Input("ESSystem/BestGlide");
            MidContinent_MD302.trueAirspeedState = Port.Input("OuterLoop/True_airspeed");
            MidContinent_MD302.mmoState = Port.Input("ESSystem/Mmo");
            MidContinent_MD302.vxState = Port.Input("ESSystem/Vx");
            MidContinent_MD302.vyState = Port.Input("ESSystem/Vy");

            MidContinent_MD302.logo = Assets.Texture2D("InstrumentMD302Logo");
            MidContinent_MD302.stringBuilder = new System.Text.StringBuilder();

            MidContinent_MD302.fontDejaVuSansCondensedBold6 = Text.Font("DejaVu Sans Condensed Bold", 6);
            MidContinent_MD302.fontDejaVuSansCondensedBold7 = Text.Font("DejaVu Sans Condensed Bold", 7);
            MidContinent_MD302.fontDejaVuSansCondensedBold8 = Text.Font("DejaVu Sans Condensed Bold", 8);
            MidContinent_MD302.fontDejaVuSansCondensedBold10 = Text.Font("DejaVu Sans Condensed Bold", 10);
            MidContinent_MD302.fontDejaVuSansCondensedBold11 = Text.Font("DejaVu Sans Condensed Bold", 11);
            MidContinent_MD302.fontDejaVuSansCondensedBold12 = Text.Font("DejaVu Sans Condensed Bold", 12);
            MidContinent_MD302.fontDejaVuSansCondensedBold13 = Text.Font("DejaVu Sans Condensed Bold", 13);
            MidContinent_MD302.fontDejaVuSansCondensedBold14 = Text.Font("DejaVu Sans Condensed Bold", 14);
            MidContinent_MD302.fontDejaVuSansCondensedBold16 = Text.Font("DejaVu Sans Condensed Bold", 16);
            MidContinent_MD302.fontDejaVuSansCondensedBold18 = Text.Font("DejaVu Sans Condensed Bold", 18);
            MidContinent_MD302.fontDejaVuSansCondensedBold22 = Text.Font("DejaVu Sans Condensed Bold", 22);
            MidContinent_MD302.fontDejaVuSansCondensedBold26 = Text.Font("DejaVu Sans Condensed Bold", 26);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            states[handle.Instance] = states[states.Length - 1];
            states[handle.Instance].Handle.Instance = handle.Instance;
            // The resize must come after the copy, or the last State would be lost.
            System.Array.Resize(ref states, states.Length - 1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static unsafe void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // Read before the resize, so the index equals the old length, which is the slot about
            // to be added.
            handle.Instance = states.Length;

            System.Array.Resize(ref states, states.Length + 1);

            // State is a struct, so the writes go through a pointer into the array element; writes
            // to a local copy would be lost.
            fixed (State* state = &states[states.Length - 1])
            {
                state->Name = name;
                state->Handle = handle;

                state->IsOnState = Port.InputOnChange(inputs[0], name);

                // Sized inputs.Length − 1 because inputs[0] has no Volts or Amps handle; with one
                // input, both arrays are empty.
                state->InputVoltageHandle = new StateHandle[inputs.Length - 1];
                state->InputAmpDrawHandle = new StateHandle[inputs.Length - 1];

                for (int i = 1; i < inputs.Length; i++)
                {
                    state->InputVoltageHandle[i - 1] = Port.InputOnChange(inputs[i] + "/Volts", name);
                    state->InputAmpDrawHandle[i - 1] = Port.InputOnChange(inputs[i] + "/Amps", name);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static unsafe void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Pinned so the power flag, the Page reset and the attitude drawer write into the
            // stored State.
            fixed (State* state = &states[handle.Instance])
            {
                // Together these two tests leave IsOn equal to Voltage >= 10: a voltage of 9.5
                // turns it off and 10.0 turns it on.
                if (state->Voltage < 10 && state->IsOn)
                {
                    state->IsOn = false;
                }

                if (state->Voltage >= 10 && !state->IsOn)
                {
                    state->IsOn = true;
                }

                // Maps a 768-unit design width onto the instrument width. With a non-singular
                // viewport transform, width 384 gives 0.5; with a singular transform, the
                // viewport's own width is the divisor.
                var scale = width / (rc.SpriteRenderer.ViewportTransform.Determinant() != 0
                    ? 768f
                    : rc.SpriteRenderer.Viewport.Width);

                switch (state->Page)
                {
                    case 0:
                        RenderAltimeter(rc, gameTime);
                        break;

                    case 1:
                        RenderAirspeed(rc, gameTime);
                        break;

                    case 2:
                        // Page 2 renders into an offscreen target and then composites it
                        // additively. The current targets are saved first and restored afterwards,
                        // so later drawing goes back to them.
                        var device = rc.SpriteRenderer.GraphicsDevice;
                        var last = device.GetRenderTargets();
                        // Example: width 384, height 512 and scale 0.5 give top = 512 − 384 = 128
                        // and a height of 512 − (128 · −2) = 768, so bounds is (0, 128, 384, 768).
                        int top = height - (int)(768 * scale);
                        var bounds = new Rectangle(
                            0,
                            top,
                            width,
                            height - (top * -2));

                        device.SetRenderTarget(rc.InstrumentPool.GetRenderTarget(width, height - (top * -2)));
                        // Cleared to transparent black, which adds nothing to the screen under the
                        // additive blend used below.
                        device.Clear(new Color(0, 0, 0, 0));

                        DrawAttitudeIndicator(ref *state, rc, gameTime, ref bounds);

                        device.SetRenderTargets(last);

                        rc.SpriteRenderer.Begin(
                            blendState: BlendState.Additive);

                        // The pool is asked again with the same size that was used when the target
                        // was set.
                        rc.SpriteRenderer.Draw(
                            rc.InstrumentPool.GetRenderTarget(width, height - (top * -2)),
                            bounds,
                            Color.White,
                            depth: 0.1f);

                        rc.SpriteRenderer.End();

                        break;

                    // An out-of-range page draws no content this frame and becomes page 0.
                    default:
                        state->Page = 0;
                        break;
                }

                rc.SpriteRenderer.Begin(blendState: BlendState.Additive);

                // Example: width 384 and height 512 put the caption's bottom-left anchor at (46,
                // 486).
                float x = (float)System.Math.Floor(width * 0.12);
                float y = (float)System.Math.Floor(height * 0.95);

                stringBuilder.Clear();
                stringBuilder.Append("MID CONTINENTAL MD302");

                // Uses Text.Color when CurrentDayState is above 0 and Text.ColorNVG when it is 0
                // or below.
                Text.Render(
                    rc.SpriteRenderer,
                    Game1.Instance.Runway.CurrentDayState > 0 ? Text.Color : Text.ColorNVG,
                    fontDejaVuSansCondensedBold8,
                    stringBuilder,
                    new Vector2((float)Math.Floor(x), (float)Math.Floor(y)),
                    new Vector2(scale),
                    HorizontalAlignment.Left,
                    VerticalAlignment.Bottom);

                rc.SpriteRenderer.End();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {
            state.IsOn = state.IsOnState.Update().Bool;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RenderAltimeter(RenderingContext rc, GameTime gameTime)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RenderAirspeed(RenderingContext rc, GameTime gameTime)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            Quaternion rotation = Quaternion.CreateFromAxisAngle(
                new Vector3(0, -1, 0),
                MathHelper.ToRadians(MidContinent_MD302.courseState.Update().Float));

            float pitch = MidContinent_MD302.pitchState.Update().Float;
            float bank = MidContinent_MD302.bankState.Update().Float;

            // Cells are square: rows is fixed at 20.5 and columns follows the aspect ratio, so
            // boxSize works out to floor(Height / 20.5). Example: for 384 × 768, invAspectRatio is
            // 2, columns is 10.25 and boxSize is 37.
            float invAspectRatio = bounds.Height / (float)bounds.Width;
            float rows = 20.5f;
            float columns = rows / invAspectRatio;
            int boxSize = (int)Math.Floor(bounds.Width / columns);

            // Each band is 6 boxes tall, and the two meet at the vertical centre. With bounds (0,
            // 128, 384, 768) and boxSize 37, topBg spans y 290 to 512 and bottomBg spans 512 to
            // 734.
            var topBg = new Rectangle(
                bounds.X,
                bounds.Y + (bounds.Height / 2) - (boxSize * 6),
                bounds.Width,
                boxSize * 6);

            var bottomBg = new Rectangle(
                bounds.X,
                bounds.Y + (bounds.Height / 2),
                bounds.Width,
                boxSize * 6);

            // Separate Begin/End pairs draw, in order, the opaque black fill, the lower band and
            // the upper band.
            rc.SpriteRenderer.Begin();
            rc.SpriteRenderer.Draw(
                Assets.Texture2D(float.NaN),
                bounds,
                new Color(0, 0, 0, 255),
                depth: 1f);
            rc.SpriteRenderer.End();

            rc.SpriteRenderer.Begin();
            rc.SpriteRenderer.Draw(
                Assets.Texture2D(121, 125),
                bottomBg,
                new Color(41, 14, 41, 255),
                depth: 0.1f);
            rc.SpriteRenderer.End();

            rc.SpriteRenderer.Begin();
            rc.SpriteRenderer.Draw(
                Assets.Texture2D(0, 28),
                topBg,
                new Color(10, 36, 56, 255),
                depth: 0.1f);
            rc.SpriteRenderer.End();

            // markers holds the candidate scales. A scale that also appears in primary or
            // secondary gets a coloured row below.
            int[] markers = new[] { 10, 20, 30, 60, 80, 100, 200, 300, 600, 800 };
            int[] secondary = new[] { 60, 80, 100, 200, 300, 600, 800 };
            int[] primary = new[] { 100, 200, 300, 600, 800 };

            // The markers rise and the loop never breaks, so chosen ends at the largest marker
            // that passes. For positive pitch, a larger marker gives a smaller ratio, so once one
            // marker passes all later ones do. chosen is therefore 800 whenever pitch / 800 ≤
            // columns · 0.2, and 0 otherwise. With columns 10.25 the limit is 2.05, so any pitch
            // up to 1640, and any negative pitch, gives 800. A NaN pitch fails every test and
            // gives 0.
            int chosen = 0;
            for (int i = 0; i < markers.Length; i++)
            {
                if ((pitch / markers[i]) <= columns * 0.2f)
                {
                    chosen = markers[i];
                }
            }

            // u steps down from 1 by 0.1 in float, so it can carry rounding error and miss 0 or
            // 0.2 exactly; later tests compare against those values with a 0.0001 tolerance.
            for (float u = 1f; u >= -1.1f; u -= 0.1f)
            {
                // Example with columns 10.25: u = 1 gives row 15, u near 0 gives row 5, and u = −1
                // gives row −5.
                int row = (int)System.Math.Round((u * columns) + columns / 2);
                // Each row tilts by chosen · u degrees about −X; with chosen 800, u = 0.1 gives
                // 80°.
                Quaternion pitchRotation = Quaternion.CreateFromAxisAngle(
                    new Vector3(-1, 0, 0),
                    MathHelper.ToRadians(chosen * u));

                Quaternion bankRotation = Quaternion.CreateFromAxisAngle(
                    new Vector3(0, 0, -1),
                    MathHelper.ToRadians(bank));

                // column is an int compared against a float, so columns 10.25 gives columns 0 to
                // 10.
                for (int column = 0; column < columns; column++)
                {
                    var vec = new Vector3(25, 0, 24);

                    // Only the first seven columns shift in X, by 10 · u plus a part of 2.5 that
                    // grows with column; the division is in float because columns is a float.
                    // Example: u 0.5, column 4 and columns 10.25 give 5 + (4 / 5.125) · 2.5 ≈
                    // 6.95, so vec.X ≈ 31.95.
                    if (column <= 6)
                    {
                        vec.X += (10 * u) + ((column / (columns / 2)) * 2.5f);
                    }

                    // Pitch is applied before bank, so the bank rotation turns the already-tilted
                    // point.
                    Vector3 transVec = Vector3.Transform(vec, pitchRotation);
                    transVec = Vector3.Transform(transVec, bankRotation);

                    // x is offset by bounds.X, and y by half the bounds height using integer
                    // division.
                    float x = transVec.X + bounds.X;
                    float y = transVec.Y + (bounds.Height / 2);
                    var size = new Vector2(boxSize);

                    // Rows where u is not within 0.0001 of 0 keep only columns 0 to 6. Only the
                    // zero row draws the full width.
                    if (Math.Abs(u - 0) > 0.0001f && column >= 7)
                    {
                        continue;
                    }

                    // A primary line needs chosen in primary and u within 0.0001 of 0. A secondary line
                    // needs chosen in secondary and u within 0.0001 of 0.2. Both can hold for the
                    // same chosen, but not on the same row.
                    bool primaryLine = primary.Any(v => v == chosen) && Math.Abs(u) < 0.0001f;
                    bool secondaryLine = secondary.Any(v => v == chosen) && Math.Abs(u - 0.2f) < 0.0001f;

                    // The shader that Line returns for this box's diagonal, drawn white with
                    // thickness boxSize, is used for the square drawn next. boxSize / 2 is integer
                    // division: 37 gives 18.
                    var shader = rc.SpriteRenderer.Line(
                        new Vector2(x - (boxSize / 2), y - (boxSize / 2)),
                        new Vector2(x + (boxSize / 2), y + (boxSize / 2)),
                        Color.White,
                        boxSize);

                    rc.SpriteRenderer.Begin(shader: shader);
                    // The square is green for a primary row, amber for a secondary row, and white
                    // otherwise.
                    rc.SpriteRenderer.Draw(
                        Assets.Texture2D(
                            float.NaN),
                        new Microsoft.Xna.Framework.Rectangle((int)Math.Round(x - (boxSize / 2)), (int)Math.Round(y - (boxSize / 2)), boxSize, boxSize),
                        primaryLine ? new Color(129, 187, 49, 255) : (secondaryLine ? new Color(253, 180, 2, 255) : Color.White),
                        depth: 0.1f);
                    rc.SpriteRenderer.End();

                    // Text.Render fills stringBounds with the measured text size. Its Height feeds
                    // the position expressions below only on their reversed path.
                    var stringBounds = new Rectangle();
                    // The label is (0.2 − u) · chosen; with chosen 800 and u near 0, that is about
                    // 160.
                    string label = row == rows ? (-1 * chosen).ToString() : ((0.2f - u) * chosen).ToString();
                    bool reversed = chosen == 30;

                    // secondaryLine needs u near 0.2, which the second test rejects, so only
                    // primary rows (u near 0) enter this block.
                    if ((primaryLine || secondaryLine) && Math.Abs(u - 0.2f) > 0.0001f)
                    {
                        label = row == rows ? chosen.ToString() : ((0.2f - u) * chosen).ToString();

                        stringBuilder.Clear();
                        // The text is drawn at Vector2.Zero with scale 1, and the same call fills
                        // stringBounds.
                        Text.Render(
                            rc.SpriteRenderer,
                            new Color(240, 209, 96, 255),
                            fontDejaVuSansCondensedBold22,
                            stringBuilder.Append(label),
                            Vector2.Zero,
                            Vector2.One,
                            HorizontalAlignment.Center,
                            VerticalAlignment.Center,
                            ref stringBounds);

                        if (!reversed)
                        {
                            rc.SpriteRenderer.Begin();
                            // The marker is boxSize + 4 on a side and is rotated by bank about its
                            // centre. Its left edge sits boxSize − 4 past the box's left edge.
                            // Example: boxSize 37 gives x + 15, size 41 and origin (20, 20). In
                            // this branch reversed is false, so y − 2.5 is used; the else branch
                            // uses y − 5 and a different texture.
                            rc.SpriteRenderer.Draw(
                                Assets.Texture2D(137, 242),
                                new Microsoft.Xna.Framework.Rectangle(
                                    (int)Math.Round((x - (boxSize / 2)) - 6 + boxSize + 2),
                                    (int)Math.Round(reversed ? y - 5 : y + (reversed ? -(stringBounds.Height + 5) : -2.5)),
                                    boxSize + 4,
                                    boxSize + 4),
                                new Color(122, 255, 239, 255),
                                rotation: MathHelper.ToRadians(bank),
                                origin: new Vector2((boxSize + 4) / 2),
                                depth: 0.1f);
                            rc.SpriteRenderer.End();
                        }
                        else
                        {
                            rc.SpriteRenderer.Begin();
                            rc.SpriteRenderer.Draw(
                                Assets.Texture2D(125, 242),
                                new Microsoft.Xna.Framework.Rectangle(
                                    (int)Math.Round((x - (boxSize / 2)) - 6 + boxSize + 2),
                                    (int)Math.Round(reversed ? y - 5 : y + (reversed ? -(stringBounds.Height + 5) : -2.5)),
                                    boxSize + 4,
                                    boxSize + 4),
                                new Color(122, 255, 239, 255),
                                rotation: MathHelper.ToRadians(bank),
                                origin: new Vector2((boxSize + 4) / 2),
                                depth: 0.1f);
                            rc.SpriteRenderer.End();
                        }
                    }

                    // This is the same test as above, so this pass also runs only on primary rows.
                    // secondaryLine is false there, so the text colour is (30, 13, 22, 245).
                    if ((primaryLine || secondaryLine) && Math.Abs(u - 0.2f) > 0.0001f)
                    {
                        label = row == rows ? chosen.ToString() : ((0.2f - u) * chosen).ToString();

                        stringBuilder.Clear();
                        Text.Render(
                            rc.SpriteRenderer,
                            secondaryLine ? Color.White : new Color(30, 13, 22, 245),
                            fontDejaVuSansCondensedBold22,
                            stringBuilder.Append(label),
                            Vector2.Zero,
                            Vector2.One,
                            HorizontalAlignment.Center,
                            VerticalAlignment.Center,
                            ref stringBounds);
                    }
                }

                invAspectRatio = bounds.Height / (float)bounds.Width;
                rows = 20.5f;
                columns = rows / invAspectRatio;
                boxSize = (int)Math.Floor(bounds.Width / columns);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
            stringBuilder.Clear();
            // num1 is the digit count of (long)(unit · 10), less 1 with reelStart or 2 without.
            // Example: unit 12.5 gives "125", so num1 is 2 or 1.
            StringHelper.AppendIntegerFast(stringBuilder, (long)(unit * 10));
            int num1 = stringBuilder.Length - (reelStart ? 1 : 2);

            stringBuilder.Clear();
            stringBuilder.Append(unit * 10);
            int num2 = stringBuilder.Length - (reelStart ? 1 : 2);

            stringBuilder.Clear();
            StringHelper.AppendIntegerFast(stringBuilder, (long)unit);
            int num3 = stringBuilder.Length - 2;

            stringBuilder.Clear();
            // num4 is the length of unit as Append formats a double, less 2, so a fractional part
            // widens it. Example: 12.5 gives 2, and 12 gives 0.
            stringBuilder.Append(unit);
            int num4 = stringBuilder.Length - 2;

            var valueBounds = new Rectangle(
                numberBounds.X + (int)(numberBounds.Width * 0.8f),
                numberBounds.Y,
                (int)(size.X * 0.5f),
                numberBounds.Height);

            // The height works out to 2 · size.Y with reelStart and 3 · size.Y without. Only its X
            // and Width feed numBounds.
            var reelBounds = new Rectangle(
                numberBounds.X,
                Convert.ToInt32(numberBounds.Y + (reelStart ? 0 : size.Y * floating)),
                numberBounds.Width - (int)(numberBounds.Width * 0.2f),
                Convert.ToInt32(size.Y * ((reelStart ? 0 : 2) + (reelStart ? 2 : 1))));
            // The Y expression reduces to size.Y / 2 with reelStart and to −size.Y · floating
            // without. The height is 2 or 1.5 times size.Y.
            var numBounds = new Rectangle(
                reelBounds.X,
                Convert.ToInt32((reelStart
                    ? 0
                    : (-(size.Y * 0.5f)
                        + -(size.Y * floating))) + (size.Y * 0.5f)),
                reelBounds.Width,
                Convert.ToInt32(size.Y * (reelStart ? 2 : 1.5)));

            int fracOffset = (int)(size.X * 0.25f);
            // intOffset moves both passes 3.25 cells to the right of the centre of numBounds.
            int intOffset = (int)(size.X * 3.25f);

            // Both passes draw with the renderer's RasterizerClipped state.
            rc.SpriteRenderer.Begin(rasterizerState: rc.SpriteRenderer.RasterizerClipped);
            for (double i = -3.5; i <= 3.5; i += 1)
            {
                var lower = new Rectangle(
                    (int)System.Math.Floor(numBounds.X + (numBounds.Width * 0.5f) + (i * size.X) + intOffset - (reelStart ? size.X : 0) - (num1 * size.X)),
                    (int)System.Math.Floor(numBounds.Center.Y + (reelStart ? 0 : (size.Y * 0.5f)) + (floating * size.Y)),
                    (int)System.Math.Floor(size.X),
                    (int)System.Math.Floor(size.Y));

                // floor(i · 0.11) is −1 for the four negative values of i and 0 for the four
                // positive ones. So unit 12.5 gives 11, 11, 11, 11, 12, 12, 12, 12.
                int val = (int)System.Math.Floor(unit);
                val += (int)Math.Floor(i * 0.11f);

                stringBuilder.Clear();
                StringHelper.AppendIntegerFast(stringBuilder, val);
                Text.Render(
                    rc.SpriteRenderer,
                    Color.White,
                    font,
                    stringBuilder,
                    reelStart
                        ? new Vector2(lower.Right, lower.Center.Y)
                        : new Vector2(lower.Center.X, lower.Center.Y),
                    Vector2.One,
                    reelStart
                        ? HorizontalAlignment.Right
                        : HorizontalAlignment.Center,
                    VerticalAlignment.Center);
            }
            rc.SpriteRenderer.End();

            rc.SpriteRenderer.Begin(rasterizerState: rc.SpriteRenderer.RasterizerClipped);
            for (double i = -3.5; i <= 3.5; i += 1)
            {
                // This pass is placed using num4 instead of num1, so it shifts with the formatted
                // length of unit.
                var lower = new Rectangle(
                    (int)System.Math.Floor(numBounds.X + (numBounds.Width * 0.5f) + (i * size.X) + intOffset - (reelStart ? size.X : 0) - (num4 * size.X)),
                    (int)System.Math.Floor(numBounds.Center.Y + (reelStart ? 0 : (size.Y * 0.5f)) + (floating * size.Y)),
                    (int)System.Math.Floor(size.X),
                    (int)System.Math.Floor(size.Y));

                // The start value is the tenths digit of unit, and each cell subtracts floor(i ·
                // 1.1). Without reelStart, 10 is subtracted first; this changes nothing once
                // floor(unit · 10) ≥ 10, but unit 0.3 starts at 7 instead of 3. Example: unit 12.5
                // starts at 5, and the cells read 9, 8, 7, 6, 5, 4, 3, 2. Abs folds negative
                // values, so a start of 2 less 3 gives 1.
                long val = (long)System.Math.Abs((System.Math.Floor(unit * 10) - (reelStart ? 0 : 10)) % 10);
                val -= (long)Math.Floor(i * 1.1f);
                val = (long)Math.Abs(val % 10);

                stringBuilder.Clear();
                StringHelper.AppendIntegerFast(stringBuilder, val);
                Text.Render(
                    rc.SpriteRenderer,
                    Color.White,
                    font,
                    stringBuilder,
                    reelStart
                        ? new Vector2(lower.Right, lower.Center.Y)
                        : new Vector2(lower.Center.X, lower.Center.Y),
                    Vector2.One,
                    reelStart
                        ? HorizontalAlignment.Right
                        : HorizontalAlignment.Center,
                    VerticalAlignment.Center);
            }
            rc.SpriteRenderer.End();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
            stringBuilder.Clear();
            StringHelper.AppendIntegerFast(stringBuilder, (long)(unit * 10));
            int num1 = stringBuilder.Length - (reelStart ? 1 : 2);

            stringBuilder.Clear();
            stringBuilder.Append(unit * 10);
            int num2 = stringBuilder.Length - (reelStart ? 1 : 2);

            stringBuilder.Clear();
            StringHelper.AppendIntegerFast(stringBuilder, (long)unit);
            // num3 is the digit count of (long)unit less 2; for 12.5 it is 0.
            int num3 = stringBuilder.Length - 2;

            stringBuilder.Clear();
            stringBuilder.Append(unit);
            int num4 = stringBuilder.Length - 2;

            var valueBounds = new Rectangle(
                numberBounds.X + (int)(numberBounds.Width * 0.8f),
                numberBounds.Y,
                (int)(size.X * 0.5f),
                numberBounds.Height);

            var reelBounds = new Rectangle(
                numberBounds.X,
                Convert.ToInt32(numberBounds.Y + (reelStart ? 0 : size.Y * floating)),
                numberBounds.Width - (int)(numberBounds.Width * 0.2f),
                Convert.ToInt32(size.Y * ((reelStart ? 0 : 2) + (reelStart ? 2 : 1))));
            var numBounds = new Rectangle(
                reelBounds.X,
                Convert.ToInt32((reelStart
                    ? 0
                    : (-(size.Y * 0.5f)
                        + -(size.Y * floating))) + (size.Y * 0.5f)),
                reelBounds.Width,
                Convert.ToInt32(size.Y * (reelStart ? 2 : 1.5)));

            int fracOffset = (int)(size.X * 0.25f);
            int intOffset = (int)(size.X * 3.25f);

            rc.SpriteRenderer.Begin(rasterizerState: rc.SpriteRenderer.RasterizerClipped);
            for (double i = -3.5; i <= 3.5; i += 1)
            {
                var lower = new Rectangle(
                    (int)System.Math.Floor(numBounds.X + (numBounds.Width * 0.5f) + (i * size.X) + intOffset - (reelStart ? size.X : 0) - (num1 * size.X)),
                    (int)System.Math.Floor(numBounds.Center.Y + (reelStart ? 0 : (size.Y * 0.5f)) + (floating * size.Y)),
                    (int)System.Math.Floor(size.X),
                    (int)System.Math.Floor(size.Y));

                int val = (int)System.Math.Floor(unit);
                val += (int)Math.Floor(i * 0.11f);

                stringBuilder.Clear();
                StringHelper.AppendIntegerFast(stringBuilder, val);
                Text.Render(
                    rc.SpriteRenderer,
                    Color.White,
                    fontDejaVuSansCondensedBold22,
                    stringBuilder,
                    reelStart
                        ? new Vector2(lower.Right, lower.Center.Y)
                        : new Vector2(lower.Center.X, lower.Center.Y),
                    Vector2.One,
                    reelStart
                        ? HorizontalAlignment.Right
                        : HorizontalAlignment.Center,
                    VerticalAlignment.Center);
            }
            rc.SpriteRenderer.End();

            rc.SpriteRenderer.Begin(rasterizerState: rc.SpriteRenderer.RasterizerClipped);
            for (double i = -3.5; i <= 3.5; i += 1)
            {
                // Example: unit 12.5 gives num3 0 and num4 2, so this pass sits 2 cells left of
                // the whole-number pass. A whole unit such as 12 gives a shift of 0.
                var lower = new Rectangle(
                    (int)System.Math.Floor(numBounds.X + (numBounds.Width * 0.5f) + (i * size.X) + intOffset - (reelStart ? size.X : 0) - (num1 * size.X) + (num3 - num4) * size.X),
                    (int)System.Math.Floor(numBounds.Center.Y + (reelStart ? 0 : (size.Y * 0.5f)) + (floating * size.Y)),
                    (int)System.Math.Floor(size.X),
                    (int)System.Math.Floor(size.Y));

                // The start is the tenths digit of unit with no reelStart adjustment, so 12.5
                // starts at 5.
                long val = (long)System.Math.Abs((System.Math.Floor(unit * 10) - 0) % 10);
                val -= (long)Math.Floor(i * 1.1f);
                val = (long)Math.Abs(val % 10);

                stringBuilder.Clear();
                StringHelper.AppendIntegerFast(stringBuilder, val);
                Text.Render(
                    rc.SpriteRenderer,
                    Color.White,
                    fontDejaVuSansCondensedBold22,
                    stringBuilder,
                    reelStart
                        ? new Vector2(lower.Right, lower.Center.Y)
                        : new Vector2(lower.Center.X, lower.Center.Y),
                    Vector2.One,
                    reelStart
                        ? HorizontalAlignment.Right
                        : HorizontalAlignment.Center,
                    VerticalAlignment.Center);
            }
            rc.SpriteRenderer.End();
        }
    }
}
