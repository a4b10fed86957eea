/*
 * Declares a static instrument type with Create, Destroy and Update, each taking an
 * InstrumentHandle. Two static StateHandle fields are shared by every instance: one for zulu time
 * and one for flight time. Each instance's values live in a State struct inside the states array,
 * and CheckPowerStatus takes such a struct by reference.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Boeing737Clock {
        private static StateHandle zuluTimeState;
        private static StateHandle flightTimeState;

        private static State[] states;

        private static int lcd;
        private static int timeLabelFont;
        private static StringBuilder stringBuilder;

        private static int labelFont;

        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        public static void Destroy(InstrumentHandle handle) { }

        private static void CheckPowerStatus(ref State state) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }
        static Boeing737Clock() { }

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
            /// Auto-properties with internal set, unlike the Voltage and AmpDraw fields in the
            /// KT76C State; a property cannot be passed as a ref argument.
            /// </summary>
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }
    }
}
