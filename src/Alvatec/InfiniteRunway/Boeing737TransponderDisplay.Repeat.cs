/*
 * Declares a static instrument type with Create, Destroy and Update, each taking an
 * InstrumentHandle. A string builder and integer fields are static and shared. Each instance keeps
 * its own State in the states array, and CheckPowerStatus can change one of these in place through
 * its ref parameter.
 */
using System.Text;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Boeing737TransponderDisplay {
        private static int font6;
        private static StringBuilder stringBuilder;

        private static int lcd;

        private static State[] states;

        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        public static void Destroy(InstrumentHandle handle) { }

        private static void CheckPowerStatus(ref State state) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }
        static Boeing737TransponderDisplay() { }

        /// <summary>
        /// The only type here that carries a Page number; like the other State structs it is a
        /// value type, copied whenever it is assigned.
        /// </summary>
        private struct State {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public int Page;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw;
            public float Voltage;
            public bool IsBooted;
        }
    }
}
