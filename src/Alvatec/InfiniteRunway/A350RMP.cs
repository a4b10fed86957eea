/*
 * Drives a radio management panel per instrument handle, split into a state step and a drawing
 * step. Update does the same power check as the other panels, writes IsOn back and lazily resolves
 * the COM1, COM2 and transponder handles and the fonts. Render depends on those, so it must run
 * after Update. Render draws three radio rows and a squawk line below them. COM1 feeds the active
 * VHF1 row, COM2 feeds VHF2, and VHF3 is passed a null handle as a placeholder. The radio handles
 * and the StringBuilder are static and shared by all instances.
 */
using System;
using System.Text;

using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    using Inputs;

    public static class A350RMP
    {
        /// <summary>
        /// Per-instrument record held by value in the states array and changed through refs. IsOn
        /// and IsBooted mirror the registry entries "&lt;name&gt;/on" and "&lt;name&gt;/isbooted".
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

        enum Status
        {
            Off = 0,
            Booting,
            On,
        }

        /// <summary>
        /// Resolved together in Update, shared by every instance and reset by Destroy. An
        /// unresolved handle stays Invalid and makes its row show dashes.
        /// </summary>
        private static StateHandle com1FrequencyState = StateHandle.Invalid;
        private static StateHandle com2FrequencyState = StateHandle.Invalid;
        private static StateHandle transponderState = StateHandle.Invalid;

        /// <summary>
        /// Indexed by (int)handle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        /// <summary>
        /// One builder reused by every Draw* method, each clearing it first. The calls therefore
        /// must not overlap.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Zero means not yet loaded; Update tests only fontB6128 before loading the whole set.
        /// </summary>
        private static int fontB6128;
        private static int fontB61211;
        private static int fontB61212;
        private static int fontB61216;

        private static int fontRenleLix12;
        private static int fontDejaVuSansCondensedBold10;

        /// <summary>
        /// Registers the two bool flags defaulting to false. For each input it resolves
        /// "&lt;input&gt;/voltage" and "&lt;input&gt;/amp_draw" into parallel arrays.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;

            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);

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
        /// The highest input voltage decides power, starting at 0, so the panel is on only above 23
        /// volts: 24 powers it, 23 does not. Power loss clears IsOn and IsBooted; power return from
        /// off resets BootTime to 0. AmpDraw is 2 while on.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool on = false;

            // Find the max voltage input
            float voltage = 0;

            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float inputVoltage);

                voltage = System.Math.Max(inputVoltage, voltage);
            }

            state.Voltage = voltage;

            if(state.Voltage > 23)
            {
                on = true;
            }

            if(!on)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {

                if(!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2.00f;
            }

            if(state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Reads the stored flags before the power check so transitions compare against the
        /// published state. Only IsOn is written back.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height)
        {
            ref State state = ref states[(int)handle];

            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Only COM1 is tested, since the three handles are always resolved together here and
            // reset together in Destroy.
            if (com1FrequencyState == StateHandle.Invalid)
            {
                com1FrequencyState = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_1/frequency");
                com2FrequencyState = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_2/frequency");
                transponderState = StateManager.GetHandle("aircraft/0/systems/transponder/1/code");
            }

            if (fontB6128 == 0)
            {
                fontB6128 = rc.GetFont("B612-Regular", 8);
                fontB61211 = rc.GetFont("B612-Regular", 11);
                fontB61212 = rc.GetFont("B612-Regular", 12);
                fontB61216 = rc.GetFont("B612-Regular", 16);

                fontRenleLix12 = rc.GetFont("RenleLix", 12);
                fontDejaVuSansCondensedBold10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
            }
        }

        /// <summary>
        /// Clears to black first, then draws nothing more when the IsOn flag from the last Update
        /// is false.
        /// </summary>
        public static void Render(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height)
        {
            ref State state = ref states[(int)handle];

            Color background = Color.Black;
            Color foreground = Color.White;

            {
                Rectangle area = new Rectangle(0, 0, width, height);
                rc.DrawRectangle(area, background, Color.Transparent, 1);
            }

            if (!states[(int)handle].IsOn)
            {
                return;
            }

            // Each row is 30% of the height. Height 200 gives 60 px rows, so the fourth,
            // transponder section starts at y=180.
            int sectionHeight = (int)((float)height * 0.3f);

            Rectangle sectionBounds = new Rectangle(0, 0, width, sectionHeight);

            // leftRect holds the VHF label and sits at 45% of the width; rightRect holds the
            // standby frequency at 70%. Width 300 with a 60 px row gives (135,24,60,24) and
            // (210,6,90,48).
            Rectangle leftRect = new Rectangle((int)(sectionBounds.Width * 0.45f), (int)(sectionBounds.Height * 0.4f), (int)(sectionBounds.Width * 0.2f), (int)(sectionBounds.Height * 0.4f));
            Rectangle rightRect = new Rectangle((int)(sectionBounds.Width * 0.7f), (int)(sectionBounds.Height * 0.1f), (int)(sectionBounds.Width * 0.3f), (int)(sectionBounds.Height * 0.8f));

            DrawLeftArea(rc, sectionBounds, com1FrequencyState);
            DrawCenterArea(rc, leftRect, "VHF1", com1FrequencyState != StateHandle.Invalid);
            DrawRightArea(rc, rightRect, com1FrequencyState, true);

            // Both rects move down one row. leftRect gets 2 px extra each time, so with 60 px rows
            // its offset grows by 62, then 124.
            sectionBounds.Y += sectionBounds.Height;
            leftRect.Y += sectionBounds.Height + 2;
            rightRect.Y += sectionBounds.Height;
            rc.DrawLine(new Vector2(0, sectionBounds.Y), new Vector2(width, sectionBounds.Y), foreground, 1);

            DrawLeftArea(rc, sectionBounds, com2FrequencyState);
            DrawCenterArea(rc, leftRect, "VHF2", false);
            DrawRightArea(rc, rightRect, com2FrequencyState, false);

            sectionBounds.Y += sectionBounds.Height;
            leftRect.Y += sectionBounds.Height + 2;
            rightRect.Y += sectionBounds.Height;
            rc.DrawLine(new Vector2(0, sectionBounds.Y), new Vector2(width, sectionBounds.Y), foreground, 1);

            // A null handle, unlike an Invalid one, marks the placeholder row. The left area shows
            // "DATA" and the right area fixed text, both in white.
            DrawLeftArea(rc, sectionBounds, new StateHandle?());
            DrawCenterArea(rc, leftRect, "VHF3", false);
            DrawRightArea(rc, rightRect, new StateHandle?(), false);

            sectionBounds.Y += sectionBounds.Height;
            rc.DrawLine(new Vector2(0, sectionBounds.Y), new Vector2(width, sectionBounds.Y), foreground, 1);

            DrawTransponder(rc, sectionBounds);
        }

        /// <summary>
        /// Three cases: null shows "DATA" in white; a resolved handle reads a float frequency; an
        /// Invalid handle shows dashes in orange. A resolved frequency of 0 also gives orange
        /// dashes. Any other value goes to AppendFixedPoint with 3 and is drawn in white.
        /// </summary>
        private static void DrawLeftArea(RenderingContext rc, Rectangle leftArea, StateHandle? comFrequency)
        {
            stringBuilder.Clear();

            Color color = Color.Orange;
            if (comFrequency == null)
            {
                stringBuilder.Append("DATA");
                color = Color.White;
            }
            else if (comFrequency != StateHandle.Invalid)
            {
                StateManager.GetValue(comFrequency.Value, out float value);

                if(value == 0)
                {
                    stringBuilder.Append("---.---");
                }
                else
                {
                    stringBuilder.AppendFixedPoint(value, 3);
                    color = Color.White;
                }
            }
            else
            {
                stringBuilder.Append("---.---");
            }

            // The box height is cut by 10% so the bottom-aligned text sits slightly above the
            // row's bottom edge.
            rc.DrawString(stringBuilder.ToString(), leftArea.X, leftArea.Y, leftArea.Width, leftArea.Height - leftArea.Height * 0.1f, fontB61216, color, TextFormatFlags.Bottom | TextFormatFlags.Left);
        }

        /// <summary>
        /// An active row draws a glyph from the RenleLix font 10 px left of the box, then a
        /// green-filled box with a black label. An inactive row draws only a white label.
        /// </summary>
        private static void DrawCenterArea(RenderingContext rc, Rectangle centerArea, string label, bool active = false)
        {
            if (active)
            {
                rc.DrawString("\uE85D", centerArea.X - 10, centerArea.Y, centerArea.Width, centerArea.Height, fontRenleLix12, Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalAlign);
                rc.DrawRectangle(centerArea, new Color(7, 254, 7), Color.Transparent, 1, 0);
                // centerArea is a by-value copy of the caller's rectangle, so passing it by ref
                // cannot move the caller's rect.
                rc.DrawString(label, ref centerArea, fontB61212, Color.Black, VerticalAlignment.Center, HorizontalAlignment.Center);
            }
            else
            {
                rc.DrawString(label, ref centerArea, fontB61212, Color.White, VerticalAlignment.Center, HorizontalAlignment.Center);
            }
        }

        /// <summary>
        /// Does not read the handle's value. Null shows "123.450", a resolved handle "121.500"
        /// (both white), and an Invalid handle orange dashes.
        /// </summary>
        private static void DrawRightArea(RenderingContext rc, Rectangle rightArea, StateHandle? comFrequency, bool selectedForModification)
        {
            stringBuilder.Clear();

            Color color = Color.Orange;

            if (comFrequency == null)
            {
                stringBuilder.Append("123.450");
                color = Color.White;
            }
            else if (comFrequency != StateHandle.Invalid)
            {
                stringBuilder.Append("121.500");
                color = Color.White;
            }
            else
            {
                stringBuilder.Append("---.---");
            }

            rc.DrawString(stringBuilder.ToString(), rightArea.X, rightArea.Y, rightArea.Width, rightArea.Height, fontB61211, color, TextFormatFlags.Bottom | TextFormatFlags.HorizontalAlign);

            // The selected row gets a white outline and a small "STBY" label along its top edge.
            if(selectedForModification)
            {
                rc.DrawRectangle(rightArea, Color.Transparent, Color.White, 1, 0);
                rc.DrawString("STBY", rightArea.X, rightArea.Y, rightArea.Width, rightArea.Height, fontB6128, Color.White, TextFormatFlags.Top | TextFormatFlags.HorizontalAlign);
            }
        }

        /// <summary>
        /// Reads the transponder code as an int and passes it to AppendDecimal with 4. An
        /// unresolved handle shows "----".
        /// </summary>
        private static void DrawTransponder(RenderingContext rc, Rectangle sectionBounds)
        {
            stringBuilder.Clear();
            stringBuilder.Append("SQUAWK: ");
            if (transponderState != StateHandle.Invalid)
            {
                StateManager.GetValue(transponderState, out int value);
                stringBuilder.AppendDecimal(value, 4);
            }
            else
            {
                stringBuilder.Append("----");
            }

            rc.DrawString(stringBuilder.ToString(), sectionBounds.X, sectionBounds.Y, sectionBounds.Width, sectionBounds.Height, fontB6128, Color.White, TextFormatFlags.Top | TextFormatFlags.Left);
        }

        /// <summary>
        /// Resets the handles shared by every instance, so the next Update of any RMP resolves them
        /// again.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            com1FrequencyState = StateHandle.Invalid;
            com2FrequencyState = StateHandle.Invalid;
            transponderState = StateHandle.Invalid;
        }
    }
}
