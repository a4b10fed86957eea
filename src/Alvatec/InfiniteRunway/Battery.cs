/*
 * Models a battery as a per-handle voltage source that publishes voltage, amp-hour and amp-draw
 * through getter and setter lambdas over the states array. Create starts it at 24 volts and 20
 * amp-hours. Each Update overwrites the voltage with 24.8, and BeginUpdate zeroes AmpDraw at the
 * start of a frame. Destroy removes the voltage entry.
 */
using Microsoft.Xna.Framework;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Battery
    {
        private struct State
        {
            public string Name;

            public float Voltage;
            public float AmpHour;

            public float AmpDraw;
        }

        private static State[] states = new State[2048];

        static Battery()
        {
        }

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister(states[(int)handle].Name + "/voltage");
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].Voltage = 24;
            states[(int)handle].AmpHour = 20;

            // The lambdas capture the handle and index the array on each call, so reads and writes
            // reach the live element.
            StateManager.Register(name + "/voltage", () => states[(int)handle].Voltage, (value) => states[(int)handle].Voltage = value);
            StateManager.Register(name + "/amp_hour", () => states[(int)handle].AmpHour, (value) => states[(int)handle].AmpHour = value);
            StateManager.Register(name + "/amp_draw", () => states[(int)handle].AmpDraw, (value) => states[(int)handle].AmpDraw = value);
        }

        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            ref State state = ref states[(int)handle];

            state.AmpDraw = 0;
        }

        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            ref State state = ref states[(int)handle];
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            var state = states[(int)handle];

            // The fixed value replaces anything written through the voltage setter, so such a
            // write lasts only until the next Update.
            states[(int)handle].Voltage = 24.8f;
        }
    }
}
