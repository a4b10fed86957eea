/*
 * Holds each instrument's data in a State struct inside the static states array, and shares one
 * StringBuilder and eleven font ids across every instance. The entry points Create, Update and
 * Destroy take an InstrumentHandle. Update also takes a GameTime, a RenderingContext, and a width
 * and height. CheckPowerStatus receives a State by ref, so it edits the stored element rather than
 * a copy. All methods carry NoInlining.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingEFB
    {
        /// <summary>
        /// Being a struct, each array entry starts with a null Name and null arrays, false flags,
        /// and 0 for BootTime, AmpDraw and Voltage.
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
            /// Only code in this assembly can assign the array through the setter.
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
            /// The getter is public, while the setter is limited to the assembly.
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
        /// In declaration order Off is 0, Booting 1 and On 2.
        /// </summary>
        private enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// This static builder is reused by every instance.
        /// </summary>
        private static StringBuilder stringBuilder;

        /// <summary>
        /// These eleven int ids each read as 0 until assigned.
        /// </summary>
        private static int font6;
        private static int font7;
        private static int font8;
        private static int font10;
        private static int font11;
        private static int font12;
        private static int font13;
        private static int font14;
        private static int font16;
        private static int font18;
        private static int font22;

        private static State[] states;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// Because the parameter is ref, changes apply to the caller's element in states.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width,
            int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }

        /// <summary>
        /// Runs once, before the class is first used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static BoeingEFB()
        {
        }
    }
}
