/*
 * Holds the data for an electrical node that has voltage and amp draw but no switch or breaker
 * position. Each instance's name, values and input handle arrays sit in a State element of the
 * shared states array. Create, Destroy, BeginUpdate, EndUpdate and Update are the entry points,
 * keyed by InstrumentHandle.
 */
using Alvatec.RenleLix;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static class ElectricalBus
    {
        // Instance State 
        private struct State
        {
            /// <summary>
            /// Unlike the breaker and switch State structs, this one has no position field.
            /// </summary>
            public string Name;

            /// <summary>
            /// Public fields that are read and written directly, while the input handle arrays are
            /// reachable only through setters.
            /// </summary>
            public float Voltage;
            public float AmpDraw;
            private StateHandle[] inputVoltageHandles;
            private StateHandle[] inputAmpDrawHandles;
            /// <summary>
            /// Setter-only property: it writes inputVoltageHandles, which it cannot read back.
            /// </summary>
            public StateHandle[] InputVoltageHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set{
                    inputVoltageHandles = value;
                }
            }
            
            public StateHandle[] InputAmpDrawHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set{
                    inputAmpDrawHandles = value;
                }
            }
            
        }


        private static State[] states;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
           

        }

        /// <summary>
        /// Takes only the handle and GameTime, with no drawing context.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            


        }
        /// <summary>
        /// This is the one entry point here that is given a RenderingContext and a width and
        /// height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            
        }
    }
}
