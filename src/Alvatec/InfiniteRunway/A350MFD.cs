/*
 * Models an instrument as a static class. The public Create, Update, Render and Destroy methods
 * each take an InstrumentHandle. All the data they share lives in static fields: a State array,
 * font ids, one StringBuilder, a set of StateHandle fields, and three flight plan arrays. The
 * private helpers CheckPowerStatus, DrawFMS and DrawFlightPlanSection each receive one State by
 * ref, so their changes reach the caller's record and not a copy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Runtime.CompilerServices;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class A350MFD
    {
        /// <summary>
        /// One builder held at class level, so every instance and every helper uses the same buffer
        /// instead of each State owning its own.
        /// </summary>
        private static StringBuilder stringBuilder;
        /// <summary>
        /// Fonts are kept as int ids at class level, one field per font. They are not stored in
        /// State.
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
        /// <summary>
        /// State is a value type. Reading an element of states into a local gives a copy, so
        /// changes only stick when made through the array element or a ref parameter.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public long LastFPLUpdateTime;
            /// <summary>
            /// These four members are set-only. Code outside the struct can store values through
            /// them but cannot read them back; only the struct's own members see the private fields
            /// below.
            /// </summary>
            internal StateHandle[] InputVoltageHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { inputVoltageHandle = value; } }
            internal StateHandle[] InputAmpDrawHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { inputAmpDrawHandle = value; } }
            internal float AmpDraw { [MethodImpl(MethodImplOptions.NoInlining)] set { ampDraw = value; } }
            internal float Voltage { [MethodImpl(MethodImplOptions.NoInlining)] set { voltage = value; } }

            private StateHandle[] inputVoltageHandle;
            private StateHandle[] inputAmpDrawHandle;
            float ampDraw;
            float voltage;

        }

        enum Status
        {
            Off,
            Booting,
            On
        }

        static StateHandle groundspeedState;
        static StateHandle latitudeState;
        static StateHandle longitudeState;
        static StateHandle zuluTimeState;
        static StateHandle flightplanUpdateTimeState;
        static StateHandle flightPlanRouteState;
        static StateHandle flightPlanCoordinates;
        static StateHandle flightPlanNextWptNameState;
        static StateHandle flightPlanNextWptIndexState;

        static State[] states;
        /// <summary>
        /// These arrays are static, so every State shares them. LastFPLUpdateTime, by contrast, is
        /// kept per State.
        /// </summary>
        private static double[] fplLatitudes;
        private static double[] fplLongitudes;
        private static string[] fplNames;

        /// <summary>
        /// The static constructor has no statements, so each static field starts at its default
        /// value: null for the arrays and the StringBuilder, and 0 for the font ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350MFD()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// Takes the State by ref, so any change to fields such as IsOn or IsBooted is written into
        /// the caller's variable.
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
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        /// <summary>
        /// The Rectangle struct is passed by ref, so it is not copied and any change made to bounds
        /// is seen by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawFMS(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawFlightPlanSection(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            
        }
    }
}
