/*
 * Declares a static instrument type with Create, Destroy and Update, each taking an
 * InstrumentHandle. Its static fields are shared by every instance: one StateHandle for zulu time,
 * a string builder and integer fields. Each instance keeps its own values in a State struct in the
 * states array, which CheckPowerStatus accepts by reference.
 */
using System.Text;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Boeing757Clock {
        /// <summary>
        /// The Boeing737Clock declares both a zulu time handle and a flight time handle; this type
        /// declares only the zulu time one.
        /// </summary>
        private static StateHandle zuluTimeState;

        private static State[] states;

        private static int lcd;
        private static int timeLabelFont;
        private static StringBuilder stringBuilder;

        private static int labelFont;

        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        public static void Destroy(InstrumentHandle handle) { }

        private static void CheckPowerStatus(ref State state) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }
        static Boeing757Clock() { }

        /// <summary>
        /// Value type with defaults of null, false and 0; an edit made to a copy does not reach the
        /// states array.
        /// </summary>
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
