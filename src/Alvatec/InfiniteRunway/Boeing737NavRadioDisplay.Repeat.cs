/*
 * Stores per-instrument data as State structs in a static states array, and shares two frequency
 * handles, one StringBuilder and one lcd id across all instances. Callers use Create, Update and
 * Destroy, which take an InstrumentHandle. CheckPowerStatus receives a State by reference, so it
 * can modify an element of states without copying it. All methods carry NoInlining.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing737NavRadioDisplay
    {
        /// <summary>
        /// As a struct inside an array, each entry starts with null references, false flags and
        /// zero numbers.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            /// <summary>
            /// Page is an int, so its default is 0.
            /// </summary>
            public int Page;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle PageState;
            public StateHandle NavIndexState;

            private StateHandle[] _inputVoltageHandle;

            /// <summary>
            /// Only code in this assembly can assign the array, and it stays null until then.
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
            /// Unlike the arrays above, these are plain public fields, so any code that reaches a
            /// State can write them directly.
            /// </summary>
            public float AmpDraw;
            public float Voltage;
            public bool IsBooted;
        }

        /// <summary>
        /// These handles are static, so all instances share them.
        /// </summary>
        private static StateHandle nav1FrequencyState;
        private static StateHandle nav2FrequencyState;

        private static StringBuilder stringBuilder;
        
        /// <summary>
        /// An int field that reads as 0 until it is assigned.
        /// </summary>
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
        /// Passing by ref lets this method change the State held in the array rather than a
        /// temporary copy.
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
        /// Runs once, before the class is first used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Boeing737NavRadioDisplay()
        {
        }
    }
}
