/*
 * Holds the data for an electrical element with an int breaker position. Each instance keeps its
 * name, breaker state, voltage, amp draw and input handle arrays in a State element of the shared
 * states array. Besides Create, Update and Destroy, it has BeginUpdate and EndUpdate, which take
 * only the handle and GameTime.
 */
using Alvatec.RenleLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static class ElectricalBreaker
    {
        // Instance State 
        private struct State
        {
            public string Name;
            /// <summary>
            /// Stored as an int rather than as an enum or a bool.
            /// </summary>
            public int BreakerState;

            /// <summary>
            /// Voltage and AmpDraw are public fields here; the display instruments keep the same
            /// values private behind setters.
            /// </summary>
            public float Voltage;
            public float AmpDraw;
            private StateHandle[] inputVoltageHandles;
            private StateHandle[] inputAmpDrawHandles;
            /// <summary>
            /// Setter-only property that stores the array in inputVoltageHandles.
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
        /// BeginUpdate and EndUpdate receive no RenderingContext or size, unlike Update.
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
        /// Update carries the rendering context and pixel dimensions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            
        }
    }
}
