/*
 * Keeps one State record per light instance in a static array and has a static constructor plus
 * Create, Update and Destroy entry points. It declares no BeginUpdate or EndUpdate, which
 * InstrumentManager.Register allows because those delegates default to null.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static class LightController
    {
        private struct State
        {
            public string Name;
            public float Voltage;
            public float AmpDraw;

            public StateHandle[] InputVoltageHandle
            {
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal set;
            }

            public StateHandle[] InputAmpDrawHandle
            {
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal set;
            }

            /// <summary>
            /// Like the input handle arrays, IsOn can only be set from within this assembly.
            /// </summary>
            public bool IsOn
            {
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal set;
            }
        }

        private static State[] states;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LightController()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
           
        }
    }
}
