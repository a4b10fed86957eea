/*
 * Keeps per-instrument values in State structs inside a static states array, beside one shared
 * frequency handle, a StringBuilder and an lcd id. Create, Update, Render and Destroy are public
 * and take an InstrumentHandle. Update and Render share the same parameter list of handle,
 * GameTime, RenderingContext, width and height. CheckPowerStatus takes a State by ref so it can
 * change the array element directly.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingComRadioDisplay
    {
        /// <summary>
        /// Elements begin with null references, false flags and 0 for BootTime, Page, AmpDraw and
        /// Voltage.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public int Page;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle PageState;

            private StateHandle[] _inputVoltageHandle;

            /// <summary>
            /// This array is null until assigned through the internal setter.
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

            /// <summary>
            /// These are public fields with no property, so any code that can reach a State may
            /// write them.
            /// </summary>
            public float AmpDraw;
            public float Voltage;
            public bool IsBooted;
        }

        /// <summary>
        /// This single static handle is shared by all instances.
        /// </summary>
        private static StateHandle com1FrequencyState;

        private static StringBuilder stringBuilder;
        
        private static int lcd;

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
        /// The ref parameter means updates persist in the array rather than in a copy.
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
        /// Takes exactly the same arguments as Update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        /// <summary>
        /// Runs once, before any static member is first accessed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static BoeingComRadioDisplay()
        {
        }
    }
}
