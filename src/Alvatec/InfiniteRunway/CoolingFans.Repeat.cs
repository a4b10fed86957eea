/*
 * Keeps one State record per cooling-fan instance in a static array. Its lifecycle entry points
 * have parameter lists that match the create, destroy, begin, end and update delegates that
 * InstrumentManager.Register accepts.
 */
using Alvatec.Audio;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static class CoolingFans
    {
        /// <summary>
        /// Plain fields such as Voltage and AmpDraw sit beside StateHandle references into the
        /// shared state system.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public float Voltage;
            public float AmpHour;
            public float AmpDraw;

            /// <summary>
            /// These handle arrays and AircraftPath have internal setters, so only code in this
            /// assembly can replace them.
            /// </summary>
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

            public string AircraftPath
            {
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal set;
            }

            public StateHandle FansSoundHandle;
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {

        }
    }
}
