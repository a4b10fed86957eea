/*
 * Stores each instrument's data in a State struct within the static states array, and shares one
 * StringBuilder and two int ids across all instances. Create, Update and Destroy are the public
 * entry points, and each takes an InstrumentHandle. CheckPowerStatus receives a State by ref and
 * so changes the stored element in place. Every method is marked NoInlining.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace  Alvatec.InfiniteRunway
{
    public static class BoeingButtonLight
    {
        /// <summary>
        /// Entries start zeroed, with null Name and arrays, false IsOn and IsBooted, and 0 for the
        /// numeric fields.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            /// <summary>
            /// These two handles are public fields, so any code that reaches a State can replace
            /// them.
            /// </summary>
            public StateHandle BindingPropertyNameState;
            public StateHandle BindingState;

            private StateHandle[] _inputVoltageHandle;

            /// <summary>
            /// The setter is internal, so only this assembly can assign the array.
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
            /// Outside the assembly this reading can only be read, not set.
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
        /// There is one builder per class, not per instance.
        /// </summary>
        private static StringBuilder stringBuilder;
        
        /// <summary>
        /// Both ids are ints that stay 0 until assigned.
        /// </summary>
        private static int font6;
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
        /// Passing by ref makes any change apply to the State stored in the array.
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
        /// Runs once, before the first use of the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static BoeingButtonLight()
        {
        }
        
    }
}
