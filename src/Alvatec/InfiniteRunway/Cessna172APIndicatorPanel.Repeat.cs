/*
 * Holds the data for a powered display instrument with two modes and a flashing element. The
 * Status and Mode enums, the selectedNavSourceState handle, the Stopwatch, the fonts and the
 * StringBuilder are static and shared by every instance. Per-instance data lives in the states
 * array, and CheckPowerStatus takes a State by ref so that its changes reach that array. Create,
 * Update and Destroy are the public entry points, each keyed by an InstrumentHandle.
 */
using System.Diagnostics;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.RenleLix;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static class Cessna172APIndicatorPanel
    {
        // Enumeration
        private enum Status { Off, Booting, On };
        /// <summary>
        /// Explicit values pin MSG to 0 and WPT to 1, so int casts stay stable even if members are
        /// reordered.
        /// </summary>
        public enum Mode { MSG = 0, WPT = 1 };

        // Instance State 
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            private StateHandle[] inputVoltageHandles;
            private StateHandle[] inputAmpDrawHandles;
            private float ampDraw;
            private float voltage;
            /// <summary>
            /// flashTime is a double, like BootTime, and is set only through the FlashTime
            /// property.
            /// </summary>
            private double flashTime;
            /// <summary>
            /// The mode handle is per instance, unlike selectedNavSourceState, which is shared.
            /// </summary>
            private StateHandle modeState;

            public StateHandle[] InputVoltageHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { inputVoltageHandles = value; }
            }

            public StateHandle[] InputAmpDrawHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { inputAmpDrawHandles = value; }
            }

            public float AmpDraw
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { ampDraw = value; }
            }

            public float Voltage
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { voltage = value; }
            }

            public double FlashTime
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { flashTime = value; }
            }

            public StateHandle ModeState
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { modeState = value; }
            }

        }

        // States 
        private static StateHandle selectedNavSourceState;


        // Rendering
        static Stopwatch stopwatch;
        /// <summary>
        /// One State struct per instance; being a struct array, its elements are modified in place
        /// through ref.
        /// </summary>
        private static State[] states;
        private static int fontLcd28;
        private static StringBuilder stringBuilder;
        /// <summary>
        /// This second font id is held apart from fontLcd28.
        /// </summary>
        static int font;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
                   
        }

        /// <summary>
        /// By-ref State parameter, so updates to IsOn, BootTime or IsBooted stick to the array
        /// element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            
        }
    }
}
