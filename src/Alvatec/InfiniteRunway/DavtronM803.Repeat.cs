/*
 * Holds the data for a powered instrument with a top and a bottom display, each switched between
 * several modes. The time, OAT and day handles are static and shared across instances, while each
 * instance keeps its own timer handles, elapsed time, OAT value and display modes in a State
 * element of the states array. CheckPowerStatus takes that State by ref. Create, Update and
 * Destroy are the public entry points, keyed by InstrumentHandle.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using System.Text;
using Alvatec.RenleLix;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public static class DavtronM803
    {
        // Enumeration
        private enum Status { Off, Booting, On };
        /// <summary>
        /// The members take implicit values, giving Voltage 0, OatFahrenheit 1 and OatCentigrade 2.
        /// </summary>
        private enum TopDisplayMode { Voltage, OatFahrenheit, OatCentigrade };
        /// <summary>
        /// Here too the values are implicit, running from UniversalTime 0 to ElapsedTime 3.
        /// </summary>
        private enum BottomDisplayMode { UniversalTime, LocalTime, FlightTime, ElapsedTime };

        // State
        private static StateHandle isDayState;
        private static StateHandle localTimeState;
        private static StateHandle utcTimeState;
        private static StateHandle flightTimeState;
        private static StateHandle oatState;

        // Instance State 
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            private StateHandle[] inputVoltageHandles;
            private StateHandle[] inputAmpDrawHandles;
            private float ampDraw;
            private float voltage;

            /// <summary>
            /// The timer has two per-instance handles, one for its state and one for its elapsed
            /// time.
            /// </summary>
            public StateHandle TimerState;
            public StateHandle TimerElapsedTimeState;
            /// <summary>
            /// TimerEnabled is an int rather than a bool.
            /// </summary>
            public int TimerEnabled;
            public double ElapsedTime;
            public float Oat;
            public StateHandle TopDisplayModeState;
            public StateHandle BottomDisplayModeState;
            /// <summary>
            /// Inside State, the names TopDisplayMode and BottomDisplayMode resolve to these int
            /// fields and not to the enums, so the enum types must be qualified as
            /// DavtronM803.TopDisplayMode there.
            /// </summary>
            public int TopDisplayMode;
            public int BottomDisplayMode;

            public StateHandle[] InputVoltageHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { inputVoltageHandles = value; }
            }

            public StateHandle[] InputAmpDrawHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { inputAmpDrawHandles = value; }
            }

            public float AmpDraw
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { ampDraw = value; }
            }

            public float Voltage
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { voltage = value; }
            }

        }

        /// <summary>
        /// One Stopwatch, shared by every instance.
        /// </summary>
        private static Stopwatch stopwatch;
        private static State[] states;
        private static int fontLcd28;
        private static StringBuilder stringBuilder;
        private static int fontDejaVuSansCondensedBold10;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
           
        }

        /// <summary>
        /// Takes State by ref so that any power-state change reaches the stored element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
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
    }
}
