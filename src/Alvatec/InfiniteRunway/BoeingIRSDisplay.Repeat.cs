/*
 * Stores per-instrument data as State structs in a static states array, and shares one
 * StringBuilder, one font id and two StateHandle fields among all instances. Create, Update and
 * Destroy are the public entry points and take an InstrumentHandle. CheckPowerStatus takes a State
 * by ref so it can modify the element in place. Every method is marked NoInlining.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingIRSDisplay
    {
        /// <summary>
        /// Array entries start zeroed: null references, false flags and 0 for the numeric fields.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            private StateHandle[] _inputVoltageHandle;

            /// <summary>
            /// The array stays null until assigned, and the setter is internal to the assembly.
            /// </summary>
            public StateHandle[] InputVoltageHandle
            {
                get => _inputVoltageHandle;
                internal set => _inputVoltageHandle = value;
            }

            private StateHandle[] _inputAmpDrawHandle;

            public StateHandle[] InputAmpDrawHandle
            {
                get => _inputAmpDrawHandle;
                internal set => _inputAmpDrawHandle = value;
            }

            private float _ampDraw;

            /// <summary>
            /// Readable from outside the assembly but settable only within it.
            /// </summary>
            public float AmpDraw
            {
                get => _ampDraw;
                internal set => _ampDraw = value;
            }

            private float _voltage;

            public float Voltage
            {
                get => _voltage;
                internal set => _voltage = value;
            }
        }

        /// <summary>
        /// There is one builder for the whole class.
        /// </summary>
        private static StringBuilder stringBuilder;

        private static int font6;

        /// <summary>
        /// Both handles are static, so every instance reads the same ones.
        /// </summary>
        private static StateHandle courseState;
        private static StateHandle groundspeedState;
        
        private static State[] states;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }

        /// <summary>
        /// The ref parameter lets this method update the State held in the array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        /// <summary>
        /// Runs once, before the class's first use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static BoeingIRSDisplay()
        {
        }
    }
}
