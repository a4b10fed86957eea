/*
 * Declares a static instrument type with Create, Update and Destroy, each taking an
 * InstrumentHandle, plus a private Status enum. Three StateHandle fields, a string builder and an
 * integer field are static and shared by every panel. Each panel keeps its own State struct in the
 * states array, which CheckPowerStatus accepts by reference.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Boeing737ElectricalPanel {
        private static StringBuilder stringBuilder;

        private static int font12;

        private static State[] states;

        /// <summary>
        /// Static fields, so all panels share these same three handles.
        /// </summary>
        private static StateHandle engine1N1State;
        private static StateHandle engine2N1State;
        private static StateHandle apuState;

        /// <summary>
        /// The underlying values are Off = 0, Booting = 1 and On = 2; an unassigned Status equals
        /// Off.
        /// </summary>
        private enum Status {
            Off,
            Booting,
            On
        };

        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        private static void CheckPowerStatus(ref State state) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }

        public static void Destroy(InstrumentHandle handle) { }
        static Boeing737ElectricalPanel() { }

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
    }
}
