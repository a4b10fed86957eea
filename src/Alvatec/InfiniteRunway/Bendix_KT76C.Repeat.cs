/*
 * Declares a static instrument type with Create, Destroy and Update, each taking an
 * InstrumentHandle, plus a private CheckPowerStatus that works on one State by reference. Two
 * StateHandle fields, a string builder and integer fields are static and shared. The states array
 * holds one State struct per instance.
 */
using System.Text;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Bendix_KT76C {
        private static StateHandle pressureAltitudeState;
        private static StateHandle isOnGroundState;

        private static StringBuilder stringBuilder;

        private static int lcd;
        private static int textFont;
        private static int textFont6;

        private static State[] states;

        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }
                
        public static void Destroy(InstrumentHandle handle) { }

        private static void CheckPowerStatus(ref State state) { }

        /// <summary>
        /// Declared outside State, so these two values are shared by every instrument of this type;
        /// false is written out but equals the bool default.
        /// </summary>
        private static double nextTransponderSwitch;
        private static bool showTransponderEcho = false;
        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }
        static Bendix_KT76C() { }

        /// <summary>
        /// Being a struct, State is copied on assignment, so only ref access or indexing into
        /// states changes the stored value.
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
