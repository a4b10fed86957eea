/*
 * Holds per-instrument values in State structs inside a static states array, and shares a set of
 * StateHandle fields, one StringBuilder and four font ids across all instances. The public methods
 * Create, Update and Destroy each take an InstrumentHandle. The private CheckPowerStatus gets a
 * State by ref, so it works on the stored element itself. All methods are NoInlining, so the JIT
 * keeps each as its own call.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing777AutopilotDisplay
    {
        /// <summary>
        /// The values are 0 for Off, 1 for Booting and 2 for On.
        /// </summary>
        private enum Status
        {
            Off,
            Booting,
            On
        }
        
        /// <summary>
        /// Four members, numbered from zero: Speed 0, Hdg 1, Vs 2 and Alt 3.
        /// </summary>
        private enum Section
        {
            Speed,
            Hdg,
            Vs,
            Alt
        }

        /// <summary>
        /// As a struct held in an array, each element begins with null references, false flags and
        /// zeroed numbers.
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
            /// The getter is public and the setter internal; the value is null until set.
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

            public float AmpDraw
            {
                get => _ampDraw;
                internal set => _ampDraw = value;
            }

            private float _voltage;

            /// <summary>
            /// Readable everywhere the struct is visible, but assignable only within the assembly.
            /// </summary>
            public float Voltage
            {
                get => _voltage;
                internal set => _voltage = value;
            }

            public StateHandle AutopilotSectionState;
            /// <summary>
            /// Stored as an int; casting one of the four Section members gives 0 to 3.
            /// </summary>
            public int AutopilotSection;
        }

        /// <summary>
        /// All of these handles are static, so every instance uses the same ones.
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
        private static State[] states;

        /// <summary>
        /// Because this builder is static, one instance is shared by the whole class.
        /// </summary>
        private static StringBuilder stringBuilder;

        /// <summary>
        /// Each of these ints defaults to 0.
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
        /// The ref parameter lets this method alter the caller's array element rather than a copy.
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
        /// Runs once, before the class's static members are first used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Boeing777AutopilotDisplay()
        {
        }
    }
}
