/*
 * Keeps all mutable data for its instruments in static fields: a states array of State structs,
 * plus StateHandle fields and font ids that every instance of this class shares. Create, Update
 * and Destroy are the public entry points, and each takes an InstrumentHandle. Update also
 * receives a GameTime, a RenderingContext and a pixel width and height. CheckPowerStatus is
 * private and takes a State by reference, so it works on one array element in place. Every method,
 * the static constructor included, is marked NoInlining, so the JIT keeps each one as a separate
 * call.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing737AutopilotDisplay
    {
        /// <summary>
        /// Members take default int values in declaration order, so Off is 0, Booting is 1 and On
        /// is 2.
        /// </summary>
        private enum Status
        {
            Off,
            Booting,
            On
        }
        
        /// <summary>
        /// Numbered from zero in declaration order: Speed is 0, Hdg 1, Vs 2, Alt 3 and Course 4.
        /// </summary>
        private enum Section
        {
            Speed,
            Hdg,
            Vs,
            Alt,
            Course
        }

        /// <summary>
        /// Because this is a struct, the entries of states are stored inline in the array. A
        /// freshly allocated entry has a null Name and null handle arrays, false flags, and zero
        /// times and readings until something assigns them.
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
            /// The setter is internal, so code outside this assembly can read the array but cannot
            /// replace it.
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
            /// Backed by a private field, so only members with internal access can change the
            /// reading.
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

            public StateHandle AutopilotSectionState;
            /// <summary>
            /// Held as an int; casting a Section to int gives a value from 0 to 4.
            /// </summary>
            public int AutopilotSection;
        }

        /// <summary>
        /// These handles are static, so one copy serves every State in the array rather than one
        /// per instance.
        /// </summary>
        private static StateHandle autopilotAltitudeTargetState;
        private static StateHandle autopilotHeadingTargetState;
        private static StateHandle autopilotHeadingOnState;
        private static StateHandle autopilotAltitudeOnState;
        private static StateHandle autopilotOnState;
        private static StateHandle autopilotSpeedTargetState;
        private static StateHandle autopilotSpeedOnState;
        private static StateHandle autopilotSpeedModeState;
        private static StateHandle autopilotVSOnState;
        private static StateHandle autopilotVSTargetState;
        private static StateHandle nav1CourseState;
        private static State[] states;

        /// <summary>
        /// There is one builder for the whole class, and all instances reuse it because the field
        /// is static.
        /// </summary>
        private static StringBuilder stringBuilder;

        /// <summary>
        /// These are plain ints that read as 0 until they are assigned.
        /// </summary>
        private static int fontB61216;
        private static int fontRenleLix12;
        private static int fontLcd;
        private static int fontLcdSmall;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// Because the State is passed by ref, any change made here lands on the caller's array
        /// element and not on a copy of the struct.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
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

        /// <summary>
        /// Runs once, before the first access to any static member of the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Boeing737AutopilotDisplay()
        {
        }
    }
}
