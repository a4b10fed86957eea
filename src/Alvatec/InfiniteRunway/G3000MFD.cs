/*
 * Holds power and boot flags per instrument handle and exposes them as name/on and name/isbooted
 * state values through getter and setter lambdas. Destroy unregisters both using the name that
 * Create saved.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class G3000MFD
    {
        private struct State
        {
            public string Name;

            public bool IsOn;

            public double BootTime;

            public bool IsBooted;
        }

        /// <summary>
        /// Indexed by the cast InstrumentHandle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;

            // The lambdas read and write the array slot at call time, so writes from other code
            // change IsOn and IsBooted directly.
            StateManager.Register(name + "/on", () => states[(int)handle].IsOn, (value) => states[(int)handle].IsOn = value);
            StateManager.Register(name + "/isbooted", () => states[(int)handle].IsBooted, (value) => states[(int)handle].IsBooted = value);
        }

        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");
        }

        private static void CheckPowerStatus(ref State state)
        {
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            CheckPowerStatus(ref state);

            var displayOn = states[(int)handle].IsOn;
        }
    }
}
