/*
 * Declares a static instrument type whose five entry points (Create, Destroy, BeginUpdate,
 * EndUpdate, Update) each take an InstrumentHandle. Because every member is static, the single
 * private array of State structs is shared by every instrument of this kind.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Alternator {
        private static State[] states;

        static Alternator() { }

        public static void Destroy(InstrumentHandle handle) { }
        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime) { }

        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }

        /// <summary>
        /// Mutable value type: reading states[i] into a local makes a copy, so changes must go
        /// through the array element itself.
        /// </summary>
        private struct State {
            public string Name;
            public float Voltage;
            public float AmpHour;
            public float AmpDraw;
        }
    }
}
