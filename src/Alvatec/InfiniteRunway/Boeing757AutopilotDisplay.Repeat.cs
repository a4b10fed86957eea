/*
 * Keeps a static states array of State structs, one per instrument, together with static
 * StateHandle fields, a StringBuilder and font ids that all instances share. Create, Update and
 * Destroy each take an InstrumentHandle; Update also gets the frame's GameTime, a
 * RenderingContext, and a width and height. CheckPowerStatus takes a State by ref, so it can
 * modify the element stored in the array. Every method is marked NoInlining.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing757AutopilotDisplay
    {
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
        /// This Section enum has six members, Speed 0 through ILSFrequency 5.
        /// </summary>
        private enum Section
        {
            Speed,
            Hdg,
            Vs,
            Alt,
            Course,
            ILSFrequency,
        }

        /// <summary>
        /// Each array entry is a value type; its defaults are null for Name and the handle arrays,
        /// false for the flags, and 0 for BootTime, AmpDraw, Voltage and AutopilotSection.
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
            /// Assignment is internal, so this assembly alone can replace the array.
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
            /// Only internal code can set the value, because the setter is internal.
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
            /// Because this is an int, a cast Section lands in the range 0 to 5.
            /// </summary>
            public int AutopilotSection;
        }

        /// <summary>
        /// These handles are static and shared across all instances in the states array.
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
        /// <summary>
        /// Declared alongside nav1CourseState as one more shared handle.
        /// </summary>
        private static StateHandle nav1FrequencyState;
        private static State[] states;

        /// <summary>
        /// A single StringBuilder serves every instance of this class.
        /// </summary>
        private static StringBuilder stringBuilder;

        /// <summary>
        /// Each font id is an int that is 0 until assigned.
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
        /// Because the State is passed by ref, updates made here persist in the array element.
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
        /// Runs once, before any static member of the class is accessed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Boeing757AutopilotDisplay()
        {
        }
    }
}
