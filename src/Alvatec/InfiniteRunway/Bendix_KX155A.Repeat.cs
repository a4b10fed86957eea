/*
 * Declares a static instrument type with Create, Destroy and Update, each taking an
 * InstrumentHandle. Fifteen nav StateHandle arrays and one com StateHandle array are static, so
 * every instance reads the same arrays. Each instance keeps its own State in the states array,
 * including NavIndex and its NavIndexState handle. CheckPowerStatus takes a State by ref so it can
 * change the stored struct in place.
 */
using System.Text;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Bendix_KX155A {
        /// <summary>
        /// Static arrays: their length and contents are common to all instances, unlike the
        /// per-instance NavIndex kept in State.
        /// </summary>
        private static StateHandle[] comFrequencyState;

        private static StateHandle[] navNameState;
        private static StateHandle[] navBearingState;
        private static StateHandle[] navGlideslopeAngleState;
        private static StateHandle[] navLocalizerAngleState;
        private static StateHandle[] navCourseState;
        private static StateHandle[] navLatitudeState;
        private static StateHandle[] navLongitudeState;
        private static StateHandle[] navAltitudeState;
        private static StateHandle[] navDistanceState;
        private static StateHandle[] bearingDifferenceState;
        private static StateHandle[] navBearingToState;
        private static StateHandle[] navTunedState;
        private static StateHandle[] navHasLocalizerState;
        private static StateHandle[] navHasGlideSlopeState;
        private static StateHandle[] navFrequencyState;

        private static StringBuilder stringBuilder;

        private static int lcd;
        private static int textFont;
        private static int textFont6;

        private static State[] states;

        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        public static void Destroy(InstrumentHandle handle) { }

        /// <summary>
        /// The ref parameter lets changes land in the caller's storage; passing states[i] by ref
        /// edits the array element directly.
        /// </summary>
        private static void CheckPowerStatus(ref State state) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }
        static Bendix_KX155A() { }

        private struct State {
            public string Name;
            public bool IsOn;
            public double BootTime;
            /// <summary>
            /// Plain int field that defaults to 0, stored next to the separate NavIndexState
            /// handle.
            /// </summary>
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
    }
}
