/*
 * Drives and draws a radio panel face for each instrument handle. Create registers each
 * instrument's on, booted and nav-index states and resolves its input voltage handles; Update then
 * runs every frame. On its first pass, Update resolves the shared com and nav source handles. Each
 * frame it reads the instrument's stored flags, reapplies the power check and writes the on flag
 * back. It then draws the frequencies and TO/FR indicators, with dim background glyphs always and
 * lit glyphs only while powered. The nav index picks which of the two com and nav sources is
 * shown, and Destroy resets the shared handles to Invalid so the next Update looks them up again.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Bendix_KX155A {
        /// <summary>
        /// Each static pair holds one handle per source, with index 0 for source 1 and index 1 for
        /// source 2. An Invalid value in slot 0 of comFrequencyState is what tells Update that
        /// lookup has not happened yet.
        /// </summary>
        private static StateHandle[] comFrequencyState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navNameState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navBearingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navGlideslopeAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navLocalizerAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navCourseState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navLatitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navLongitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navAltitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navDistanceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] bearingDifferenceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navBearingToState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navTunedState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navHasLocalizerState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navHasGlideSlopeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        private static StateHandle[] navFrequencyState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        /// <summary>
        /// Shared scratch buffer for every formatted number. It is cleared before each value is
        /// appended, so each DrawString gets only the value just built.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Per-instrument data stored by value in the states array. It is modified in place through
        /// ref, so changes persist between frames.
        /// </summary>
        private struct State {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public int NavIndex;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle NavIndexState;
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw;
            public float Voltage;
            public bool IsBooted;
        }
        /// <summary>
        /// Indexed by the instrument handle cast to int, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        /// <summary>
        /// Registers the instrument's own states under its name and stores one voltage and one
        /// amp-draw handle per input entity, in input order. For example, the name "radio1" gives
        /// "radio1/on", "radio1/isbooted" and "radio1/nav_index".
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs) {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
            states[(int)handle].NavIndexState = StateManager.Register<int>(name + "/nav_index", 0);
            // Both arrays get one slot per input. An empty inputs array leaves them empty, and the
            // power check then reads a voltage of 0.
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (var i = 0; i < inputs.Length; i++) {
                var entityName = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(entityName + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(entityName + "/amp_draw");
            }
        }

        /// <summary>
        /// Replaces every static source-handle pair with a fresh Invalid pair. Because the pairs
        /// are shared, every remaining instance re-resolves them on its next Update.
        /// </summary>
        public static void Destroy(InstrumentHandle handle) {
            var name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/page");
            comFrequencyState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navNameState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navBearingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navGlideslopeAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navLocalizerAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navCourseState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navLatitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navLongitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navAltitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navDistanceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            bearingDifferenceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navBearingToState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navTunedState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navHasLocalizerState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navHasGlideSlopeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
            navFrequencyState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid };
        }

        /// <summary>
        /// Takes the highest voltage across all inputs, so one live input is enough: inputs at 0
        /// and 24.5 give 24.5. Above 23 the radio counts as powered; exactly 23 or less turns it
        /// off and clears the booted flag.
        /// </summary>
        private static void CheckPowerStatus(ref State state) {
            var haveMainPower = false;

            float newVoltage = 0;

            // Starting from 0 means negative readings and an empty input array both yield 0.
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
                // Only an off-to-on transition resets BootTime to 0; while the radio stays
                // powered, BootTime keeps its value.
                if (!state.IsOn) {
                    state.BootTime = 0;
                    state.IsOn = true;
                }
                // AmpDraw is set to 2 only while powered; an unpowered pass leaves the previous
                // value in place.
                state.AmpDraw = 2;
            }
            // Once booted, BootTime is pinned at float.MaxValue. This overrides the reset above
            // when both happen in the same pass.
            if (state.IsBooted) {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Font ids are shared by all instances. A zero lcd value means the fonts have not been
        /// fetched yet.
        /// </summary>
        static int lcd;
        static int textFont;
        static int textFont6;

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height) {
            // Lookup runs once, on the first Update after start or after Destroy, keyed on slot 0
            // of the com pair.
            if(comFrequencyState[0] == StateHandle.Invalid) {
                comFrequencyState[0] = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_1/frequency");
                comFrequencyState[1] = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_2/frequency");
                // Source numbers in the paths are 1-based, so loop index 0 builds ".../nav/1" and
                // index 1 builds ".../nav/2".
                const string substr = "aircraft/0/systems/nav_sources/nav/";
                for(int i = 0; i < 2; i++) {
                    var navSubStr = substr + (i + 1);
                    navNameState[i] = StateManager.GetHandle(navSubStr + "/name");
                    navCourseState[i] = StateManager.GetHandle(navSubStr + "/course");
                    navBearingState[i] = StateManager.GetHandle(navSubStr + "/bearing");
                    navGlideslopeAngleState[i] = StateManager.GetHandle(navSubStr + "/vertical_deflection");
                    navLocalizerAngleState[i] = StateManager.GetHandle(navSubStr + "/horizontal_deflection");
                    navLatitudeState[i] = StateManager.GetHandle(navSubStr + "/location/latitude");
                    navLongitudeState[i] = StateManager.GetHandle(navSubStr + "/location/longitude");
                    navAltitudeState[i] = StateManager.GetHandle(navSubStr + "/location/altitude");
                    navDistanceState[i] = StateManager.GetHandle(navSubStr + "/distance");
                    bearingDifferenceState[i] = StateManager.GetHandle(navSubStr + "/bearing_course_difference");
                    navBearingToState[i] = StateManager.GetHandle(navSubStr + "/bearing");
                    navHasLocalizerState[i] = StateManager.GetHandle(navSubStr + "/has_localizer");
                    navHasGlideSlopeState[i] = StateManager.GetHandle(navSubStr + "/has_glideslope");
                    navTunedState[i] = StateManager.GetHandle(navSubStr + "/tuned");
                    navFrequencyState[i] = StateManager.GetHandle(navSubStr + "/frequency");
                }
            }
            // Works on a ref into the array, so CheckPowerStatus and the reads below update the
            // stored state rather than a copy.
            ref var state = ref states[(int)handle];
            // The stored flags are read back first, so the power check starts from the last
            // written values, including any change made by other code between frames.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            // NavIndex indexes the two-slot handle arrays below, so it must be 0 or 1. Any other
            // stored value throws when those arrays are indexed.
            StateManager.GetValue(state.NavIndexState, out state.NavIndex);

            CheckPowerStatus(ref state);

            // Publishes the power-derived on flag so the next frame and other readers of the state
            // see it.
            StateManager.SetValue(state.IsOnState, state.IsOn);
            var isOn = state.IsOn;

            if (lcd == 0) {
                lcd = rc.GetFont("alarm clock.ttf", 21);
                textFont = rc.GetFont("DejaVuSansCondensed-Bold", 8);
                textFont6 = rc.GetFont("DejaVuSansCondensed-Bold", 7);
            }

            // The dim colour divides each channel by 5 using integer division: (255,149,31)
            // becomes (51,29,6).
            Color onColour = new Color(255, 149, 31);
            Color offColour = new Color(onColour.R / 5,onColour.G /5, onColour.B / 5);

            // These defaults are kept when a source handle is missing. A stored reading of 0 is
            // also replaced by a fixed value below.
            var activeCom = 121.5f;
            var activeNav = 111;
            if(comFrequencyState[state.NavIndex] != StateHandle.Invalid) {
                StateManager.GetValue(comFrequencyState[state.NavIndex], out activeCom);
            }

            if(navFrequencyState[state.NavIndex] != StateHandle.Invalid) {
                StateManager.GetValue(navFrequencyState[state.NavIndex], out activeNav);
            }
            // A zero com frequency shows 121.500 instead of zeros.
            if(activeCom == 0f) {
                activeCom = 121.5f;
            }
            // The nav frequency is an integer in hundredths, so the fallback 11205 shows as 112.05
            // once divided by 100 below.
            if(activeNav == 0) {
                activeNav = 11205;
            }
            // Draws the vertical divider at x 255 from y 5 to 59, stroked in the lit colour when
            // on and the dim colour when off.
            rc.BeginPath();
            rc.MoveTo(255, 5);
            rc.LineTo(255, 59);
            rc.Stroke(isOn ? onColour : offColour, 3);
            rc.ClosePath();

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(activeCom, 3);
            // The all-segments pattern is drawn dim in the same box and font first. Unpowered,
            // only these dim glyphs show; powered, the lit value lands on top of them.
            rc.DrawString("188.888", 0, 7, 124, 29, lcd, offColour, TextFormatFlags.Center);
            if (isOn) {
                rc.DrawString(stringBuilder, 0, 7, 124, 29, lcd, onColour, TextFormatFlags.Center);
                rc.DrawString("T", 121, 8, 12, 15, textFont, offColour, TextFormatFlags.Center);
                rc.DrawString("R", 121, 20, 12, 15, textFont, offColour, TextFormatFlags.Center);
            }

            // The second com field shows the constant 119.400 when on; it is not read from any
            // state.
            rc.DrawString("188.888", 136, 7, 124, 29, lcd, offColour, TextFormatFlags.Right);
            if (isOn) {
                rc.DrawString("119.400", 136, 7, 124, 29, lcd, onColour, TextFormatFlags.Right);
            }
            if (isOn) {
                // The channel field and the CH/PG label are drawn only while on, and only in the
                // dim colour.
                rc.DrawString("88", 171, 36, 35, 24, lcd, offColour, TextFormatFlags.Center);
                rc.DrawString("CH\nPG", 148, 36, 18, 24, textFont, offColour, TextFormatFlags.Center);
            }

            stringBuilder.Clear();
            // Converts hundredths to units before formatting with 2 decimals: 11205 becomes
            // 112.05.
            stringBuilder.AppendFixedPoint((double)(activeNav / 100f), 2);
            rc.DrawString("188.88", 250, 7, 124, 29, lcd, offColour, TextFormatFlags.Center);
            if (isOn) {
                rc.DrawString(stringBuilder, 250, 7, 124, 29, lcd, onColour, TextFormatFlags.Center);
            }

            // The OBS label is always drawn dim, and the field beside it shows the constant 112.00
            // when on.
            rc.DrawString("O\nB\nS", 370, 5, 9, 35, textFont6, offColour, TextFormatFlags.Center);
            rc.DrawString("188.88", 367, 7, 124, 29, lcd, offColour, TextFormatFlags.Center);
            if (isOn) {
                rc.DrawString("112.00", 367, 7, 124, 29, lcd, onColour, TextFormatFlags.Center);
            }

            // Stays false when the tuned handle is missing, which leaves both TO and FR dim.
            bool tuned = false;
            if(navTunedState[state.NavIndex] != StateHandle.Invalid) {
                StateManager.GetValue(navTunedState[state.NavIndex], out tuned);
            }

            bool isToTuned = false;
            Color toColour = offColour;
            Color fromColour = offColour;
            if (tuned) {
                // A difference of more than a quarter turn either way means FROM. For example, 2.0
                // rad exceeds π/2 ≈ 1.571 and lights FR, while 0.5 rad lights TO; exactly π/2
                // counts as TO.
                StateManager.GetValue(bearingDifferenceState[state.NavIndex], out float bearingDifference);
                if (Math.Abs(bearingDifference) > Math.PI / 2) {
                    isToTuned = false;
                }
                else {
                    isToTuned = true;
                }
                if (isToTuned) {
                    toColour = onColour;
                }
                else {
                    fromColour = onColour;
                }
            }

            // Dim copies are always drawn. When on, the same labels are redrawn in toColour and
            // fromColour, and ET is redrawn dim, so ET never lights.
            rc.DrawString("TO", 485, 5, 17, 15, textFont, offColour, TextFormatFlags.Left);
            rc.DrawString("FR", 485, 19, 17, 15, textFont, offColour, TextFormatFlags.Left);
            rc.DrawString("ET", 486, 34, 17, 15, textFont, offColour, TextFormatFlags.Left);
            if (isOn) {               
                rc.DrawString("TO", 485, 5, 17, 15, textFont, toColour, TextFormatFlags.Left);
                rc.DrawString("FR", 485, 19, 17, 15, textFont, fromColour, TextFormatFlags.Left);
                rc.DrawString("ET", 486, 34, 17, 15, textFont, offColour, TextFormatFlags.Left);
            }
        }
    }
}
