/*
 * Shows one fixed text page once a single simulated electrical unit has booted. Create resolves
 * the unit's switch, voltage and current sources, falling back to aircraft-wide values, binds
 * position, course, speed, altitude and time handles to the instrument name, and loads two fonts.
 * Update runs CheckPowerStatus every frame to move the unit between unpowered, waiting for its
 * boot deadline, and booted. Render tests only the stored IsBooted flag and then calls
 * ShowGPSPage. That method writes literal strings and a few builder-formatted numbers at fixed
 * pixel positions in two font sizes. All state is static, so Create must run before Update or
 * Render.
 */
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Flight management page with one power unit and a fixed-text GPS page.
    /// </summary>
    public static class A320FMS
    {
        /// <summary>
        /// Power state of the unit, changed only through ref because it is a struct.
        /// </summary>
        struct State
        {
            /// <summary>
            /// Create combines this with the instrument handle's name, and the result is the owner
            /// key for the switch and source lookups.
            /// </summary>
            public string Name;
            public bool IsOn;
            public bool IsBooted;
            /// <summary>
            /// Starts at 2 from Create. After the unit is seen unpowered it holds an absolute
            /// game-time deadline in seconds, so a unit that is powered from the first frame boots
            /// once game time passes 2 seconds.
            /// </summary>
            public double BootTime;
            /// <summary>
            /// Added to the current game time to form that deadline. It keeps its Create value.
            /// </summary>
            public double BootDelay;

            /// <summary>
            /// Read as a boolean every frame. With no electrical sources, it alone decides power.
            /// </summary>
            public StateHandle IsOnState;
            public StateHandle IsBootedState;


            StateHandle[] InputVoltageHandles;
            StateHandle[] InputAmpDrawHandles;
            /// <summary>
            /// These cache element 0 of each source array and are refreshed by CheckPowerStatus
            /// before each power test.
            /// </summary>
            float ampDraw, voltage;

            /// <summary>
            /// If this array or the amp-draw array is empty, the power test ignores voltage and
            /// current.
            /// </summary>
            public StateHandle[] InputVoltageHandle
            {
                get { return InputVoltageHandles; }
                internal set { InputVoltageHandles = value; }
            }

            public StateHandle[] InputAmpDrawHandle
            {
                get { return InputAmpDrawHandles; }
                internal set { InputAmpDrawHandles = value; }
            }

            public float AmpDraw
            {
                get { return ampDraw; }
                internal set { ampDraw = value; }
            }

            public float Voltage
            {
                get { return voltage; }
                internal set { voltage = value; }
            }
        }

        /// <summary>
        /// Shared by every ShowGPSPage call and reused there for several numbers.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Bound in Create to the instrument name passed there.
        /// </summary>
        static StateHandle latitudeState, longitudeState, courseState,
                                groundspeedState, altitudeState, zuluTimeState;		

        /// <summary>
        /// Holds one entry after Create and is null until then.
        /// </summary>
        static State[] states;
        /// <summary>
        /// Font ids that FontStore.Load returns, set in Create.
        /// </summary>
        static int font9, font14;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // A single unit lives at index 0. Update and Render read only that index.
            states = new State[1];
            // The prefix plus the instrument handle's name keys the switch and source queries
            // below.
            states[0].Name = "FMS ELECTRICS" + " " + handle.Name;
            // Only BootTime is later overwritten with a deadline; BootDelay keeps this 2 seconds.
            states[0].BootTime = 2.0f;
            states[0].BootDelay = 2.0f;

            // inputs[0] is required, because it names the power switch state.
            states[0].IsOnState = StateStore.GetStateHandle(states[0].Name, inputs[0]);
            // The per-unit queries may return empty arrays, which the fallbacks below check.
            states[0].InputVoltageHandle = StateStore.GetStateHandles(StateStore.Query(states[0].Name, "voltage"));
            states[0].InputAmpDrawHandle = StateStore.GetStateHandles(StateStore.Query(states[0].Name, "de"));

            // The unit falls back to aircraft-wide electrical values when it has no sources of its
            // own.
            if (states[0].InputVoltageHandle.Length == 0)
                states[0].InputVoltageHandle = StateStore.GetStateHandles(StateStore.Query("ELEC VOLTAGE"));
            // If the aircraft-wide query is also empty, the array stays empty and CheckPowerStatus
            // decides power from the switch alone.
            if (states[0].InputAmpDrawHandle.Length == 0)
                states[0].InputAmpDrawHandle = StateStore.GetStateHandles(StateStore.Query("ELEC TOTAL AMPS DRAW"));

            // Render draws nothing until an Update sets this to true.
            states[0].IsBooted = false;

            latitudeState = StateStore.GetStateHandle(name, "latitude");
            longitudeState = StateStore.GetStateHandle(name, "longitude");
            courseState = StateStore.GetStateHandle(name, "course");
            groundspeedState = StateStore.GetStateHandle(name, "groundspeed");
            altitudeState = StateStore.GetStateHandle(name, "altitude");

            zuluTimeState = StateStore.GetStateHandle(name, "zulutime");

            // Font ids must be set before Render, because ShowGPSPage uses both.
            font9 = FontStore.Load("DejaVuSansCondensed-bold.9.font");
            font14 = FontStore.Load("DejaVuSansCondensed-bold.14.font");
        }

        /// <summary>
        /// IsOn is assigned inside the condition. With both sources present, it needs the switch
        /// on, more than 10 volts and a positive current draw.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            // Reading first means the power test below uses this frame's voltage and current.
            if (state.InputVoltageHandle.Length != 0 && state.InputAmpDrawHandle.Length != 0)
            {
                state.Voltage = state.InputVoltageHandle[0].AsFloat;
                state.AmpDraw = state.InputAmpDrawHandle[0].AsFloat;
            }
            // With either source array empty, the switch alone decides. For example, the switch on
            // with 28 volts and 5 amps gives IsOn true, while 9 volts gives false.
            if (state.IsOn = ((state.InputVoltageHandle.Length > 0 && state.InputAmpDrawHandle.Length > 0) ? state.IsOnState.AsBoolean &&
                state.Voltage > 10 && state.AmpDraw > 0 : state.IsOnState.AsBoolean))
            {
                // BootTime starts at 2 and is otherwise game time plus BootDelay. With
                // non-negative game time this test therefore holds, and the deadline comparison
                // decides.
                if (state.BootTime > 0)
                {
                    // The page becomes visible only once game time passes the deadline.
                    state.IsBooted = YapGame.GameTime.TotalGameTime.TotalSeconds > state.BootTime;
                }
                else
                {
                    // A non-positive deadline means the page shows as soon as the unit has power.
                    state.IsBooted = true;
                }
            }
            else
            {
                // While unpowered, the deadline becomes now plus the boot delay. For example, 2
                // at t = 8 s gives 10.
                state.BootTime = YapGame.GameTime.TotalGameTime.TotalSeconds + state.BootDelay;
                // With the flag cleared, the next Render skips the page.
                state.IsBooted = false;
            }
        }
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Only index 0 is checked, which matches the single-unit array.
            for (int i = 0; i < 1; i++)
            {
                // Passing the array slot by ref writes IsOn, BootTime and IsBooted back into the
                // stored struct, not into a copy.
                CheckPowerStatus(ref states[i]);
            }
        }

        /// <summary>
        /// Nothing is drawn until the unit has booted.
        /// </summary>
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // The flag comes from the last CheckPowerStatus. Render does not test power itself.
            if(states[0].IsBooted)
                ShowGPSPage(rc, width, height);
        }

        

        /// <summary>
        /// Draws fixed text and numbers at fixed pixel positions. None of the state handles are
        /// read here.
        /// </summary>
        private static void ShowGPSPage(RenderingContext rc, int width, int height)
        {
            // The shared builder is cleared before each use so that no earlier text carries over.
            var s = stringBuilder;
            var Yellow = Colors.Yellow;
            var White = Colors.White;
            var Magenta = Colors.Magenta;
            var Green = Colors.Green;
            
            // Coordinates are x then y in the instrument's pixels, and text is drawn in call
            // order.
            rc.DrawText(font14, White, 47, 20, "----N. . ----E");
            rc.DrawText(font14, White, 177, 30, "ulzbutt");
            rc.DrawText(font14, White, 181, 41, "6 ST");
            rc.DrawText(font14, White, 295, 20, " %^&S# ");

            // The builder holds 0 for the first line. The lines after it are drawn from an empty
            // builder.
            s.Clear();
            s.Concat(0);
            rc.DrawText(font14, White, 3, 30, s.ToString());
            s.Clear();
            rc.DrawText(font14, White, 3, 42, s.ToString());
            s.Clear();
            rc.DrawText(font9, White, 17, 60, s.ToString());
            s.Clear();
            rc.DrawText(font9, White, 17, 200, s.ToString());
            s.Clear();
            rc.DrawText(font9, White, 253, 30, s.ToString());
            s.Clear();
            rc.DrawText(font9, White, 253, 41, s.ToString());
            s.Clear();
            rc.DrawText(font9, White, 305, 79, s.ToString());

            // From here on most text is passed directly as literals, without the builder.
            rc.DrawText(font14, Magenta, 1, 12, "LAT#/LONG#");
            rc.DrawText(font9, Yellow, 26, 50, "400---P");
            rc.DrawText(font14, White, 160, 62, "DEER pup 7.6");
            rc.DrawText(font14, White, 161, 80, "\u25FF " + "TA 7 NT");

            rc.DrawText(font14, White, 141, 41, "{$%&");
            rc.DrawText(font9, White, 296, 31, "305*/339*");
            rc.DrawText(font14, Magenta, 296, 42, "368So");
            rc.DrawText(font9, White, 296, 53, "\u25B2 ");
            rc.DrawText(font14, Magenta, 296, 65, "30006");

            rc.DrawText(font9, White, 3, 79, "<RTE$ *");
            rc.DrawText(font9, Magenta, 202, 79, "VJBREWEYY/EXT<");
            rc.DrawText(font14, White, 2, 88, "2402 REKUEY");
            rc.DrawText(font14, Green, 218, 88, "8");
            rc.DrawText(font14, White, 220, 64, "<> 35");

            rc.DrawText(font9, Magenta, 298, 111, "PERF*");
            rc.DrawText(font9, White, 142, 131, "BRIDEYflahlfhgl");
            rc.DrawText(font9, Magenta, 286, 102, "12-12");

            rc.DrawText(font9, Magenta, 296, 194, "INIT>");
            rc.DrawText(font9, White, 139, 194, "-49ED");
            rc.DrawText(font9, Magenta, 3, 194, "<F-PLN");
            rc.DrawText(font9, White, 217, 194, "VERT REV");
            rc.DrawText(font9, Magenta, 136, 184, "{QURODN");

            rc.DrawText(font14, White, 111, 144, "243*/400*");
            rc.DrawText(font14, White, 9, 144, "E");
            rc.DrawText(font14, Magenta, 199, 144, " 31 SUP CUIDAR");
            // Later calls draw over earlier ones. Where two strings share nearly the same spot, as
            // on row 156, the second one appears on top.
            rc.DrawText(font14, Magenta, 199, 156, ");");
            rc.DrawText(font14, Magenta, 198, 156, "29");
            rc.DrawText(font14, Magenta, 196, 169, "");
            rc.DrawText(font14, Magenta, 195, 169, "4;;S8\x9FP<");
            rc.DrawText(font14, Magenta, 198, 181, "16");
            rc.DrawText(font14, White, 139, 170, "KTYN");
            rc.DrawText(font14, White, 7, 169, "----");

            rc.DrawText(font14, White, 1, 98, "KRDF");
            rc.DrawText(font14, White, 194, 107, "PROGne%RESS");
            rc.DrawText(font9, Magenta, 254, 151, "ARRIVAL");

            rc.DrawText(font14, White, 7, 112, "281");
            rc.DrawText(font14, White, 9, 131, "1");

            // This Clear leaves the builder empty until the fixed numbers below are appended.
            s.Clear();
            rc.DrawText(font14, Magenta, 143, 12, "CRZ");
            rc.DrawText(font14, White, 169, 13, "@*-");
            rc.DrawText(font14, Magenta, 226, 194, "EFOB1");
            rc.DrawText(font14, White, 3, 181, ">si");
            rc.DrawText(font14, White, 203, 117, "]");
            rc.DrawText(font14, White, 152, 119, "DIST<*");
            rc.DrawText(font14, White, 142, 118, "h *");
            rc.DrawText(font14, Magenta, 1, 120, "DEST>*");
            rc.DrawText(font14, White, 232, 9, "AIRPORT CENTER DATA RESET");
            rc.DrawText(font9, White, 233, 31, "&^^^#");
            rc.DrawText(font9, White, 3, 4, "<POS INIT");
            rc.DrawText(font14, Magenta, 195, 69, "$KORDqw/LDA");
            rc.DrawText(font14, White, 1, 84, "LDA#-34");
            rc.DrawText(font14, White, 145, 160, "END<");

            rc.DrawText(font14, Green, 2, 228, " %6f5 ^oiudj7 hd6tqs ");
            rc.DrawText(font14, Yellow, 149, 130, ">DIR>");
            rc.DrawText(font9, Magenta, 217, 179, "PROGRESS");

            rc.DrawText(font9, Magenta, 192, 94, "YELD 4$/BRIEG 4");

            rc.DrawText(font14, White, 146, 93, "#$-20 ^VJUJ");
            rc.DrawText(font14, White, 126, 84, "ALTN");
            rc.DrawText(font14, White, 141, 27, "25S/--S");

            rc.DrawText(font14, White, 207, 84, ">ELEVN *");
            rc.DrawText(font14, White, 2, 8, "N<*");
            rc.DrawText(font14, White, 209, 107, "ALTN");

            rc.DrawText(font14, White, 110, 71, "F-PLN");
            rc.DrawText(font9, White, 126, 62, "0.320");
            rc.DrawText(font14, White, 153, 61, "XTK/TK");
            s.Clear();
            // Fixed numeric values are formatted through the builder rather than taken from live
            // state.
            s.Concat(62.14);
            // Drawn from the builder text for 62.14. The next Clear removes it before 72.24 is
            // appended.
            rc.DrawText(font14, White, 108, 52, s.ToString());
            rc.DrawText(font14, White, 139, 51, "INERTIA");
            rc.DrawText(font9, White, 2, 42, "30011");
            rc.DrawText(font14, White, 3, 13, "-484\u25FF*/");
            rc.DrawText(font14, White, 2, 160, "KJFk");
            rc.DrawText(font9, White, 192, 83, "TO<*");
            rc.DrawText(font9, Magenta, 215, 62, "+480P");
            s.Clear();
            s.Concat(72.24);
            rc.DrawText(font14, White, 87, 31, s.ToString());
            // Cleared right after drawing, so the number does not carry into later builder use.
            s.Clear();
            rc.DrawText(font9, Magenta, 181, 53, "HDG");

            rc.DrawText(font9, White, 6, 227, "*CRZ<");
            rc.DrawText(font9, Magenta, 192, 204, "PILTNP");
            rc.DrawText(font9, White, 219, 202, "[ ]");

            rc.DrawText(font9, White, 286, 191, " \u25B2^%-2500 #    \u25BC-0123 # \u25FF");
            rc.DrawText(font14, Magenta, 285, 202, " TENI");
            rc.DrawText(font9, White, 251, 92, "$#");
            rc.DrawText(font14, Magenta, 2, 71, "FSM-PRES");
            rc.DrawText(font14, White, 212, 160, "E");
            rc.DrawText(font14, White, 139, 180, "IKER YEPD");
            
            // This last Clear leaves the shared builder empty for the next call.
            s.Clear();
            rc.DrawText(font9, White, 142, 160, "GROUP END\n");
            rc.DrawText(font14, White, 178, 170, "KEWR");
            rc.DrawText(font14, White, 139, 170, "#32$*");
        }

        /// <summary>
        /// Releases nothing. A later Create rebuilds states and reloads both fonts.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        { }
    }
}
