/*
 * Holds the per-instance data for a powered display: a name, an on flag, a boot time and a booted
 * flag, stored in a State element of the states array. Create, Update and Destroy are the public
 * entry points, and CheckPowerStatus takes a State by ref.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.RenleLix;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static class G3000MFD
    {
        // Instance State 
        private struct State
        {
            /// <summary>
            /// This State has no voltage or amp-draw handles, unlike the other displays' State
            /// structs.
            /// </summary>
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
        }

        private static State[] states;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {

        }

        /// <summary>
        /// The ref parameter lets changes reach the stored State element rather than a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
            
        }
    }
}
