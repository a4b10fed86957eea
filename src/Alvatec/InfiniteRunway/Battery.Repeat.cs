/*
 * Declares a static instrument type with the same five handle-based entry points and the same
 * State fields as Alternator. All members are static, so one states array serves every battery
 * instance.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Battery {
        private static State[] states;

        static Battery() { }

        public static void Destroy(InstrumentHandle handle) { }
        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime) { }

        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }

        /// <summary>
        /// Fields default to null and 0 until assigned; a local copy of an array element does not
        /// write back.
        /// </summary>
        private struct State {
            public string Name;
            public float Voltage;
            public float AmpHour;
            public float AmpDraw;
        }
    }
}
