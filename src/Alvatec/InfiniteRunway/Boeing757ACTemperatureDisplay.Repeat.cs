/*
 * Declares a static instrument type with Create, Destroy and Update, each taking an
 * InstrumentHandle. A string builder and an integer field are static and shared by every instance.
 * Each instance keeps its own State struct in the states array, and CheckPowerStatus receives one
 * of these by reference.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Boeing757ACTemperatureDisplay {
        private static StringBuilder stringBuilder;
        private static int font6;

        private static State[] states;

        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        public static void Destroy(InstrumentHandle handle) { }

        private static void CheckPowerStatus(ref State state) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }
        static Boeing757ACTemperatureDisplay() { }

        private struct State {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            /// <summary>
            /// Auto-properties with internal set; because properties cannot be passed by ref, code
            /// that wants a reference to them must work through the whole State instead.
            /// </summary>
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }
    }
}
