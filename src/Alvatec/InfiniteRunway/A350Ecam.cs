/*
 * Declares the A350Ecam instrument as a static class: a large set of static StateHandle fields
 * covering air data, time, engines, fuel, flight plan, autopilot, GPS, NAV1 and wind, plus font
 * values, a mask texture and two circular gauge infos. Each instrument's own data, including the
 * map range, map mode and g-load time totals, lives in a State struct kept in the static states
 * array. Create, Update, Render and Destroy are the public entry points keyed by an
 * InstrumentHandle. The private Draw helpers each take the State and the area Rectangle by ref, so
 * every section they draw works on the same record and the same bounds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Newtonsoft.Json.Linq;

namespace Alvatec.InfiniteRunway
{
    public static class A350Ecam
    {
        /// <summary>
        /// Shared buffer with an initial capacity of 14 characters; it grows as needed.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder(14);
        /// <summary>
        /// Font values are plain ints, 0 until assigned.
        /// </summary>
        static int font6;
        static int font7;
        static int font8;
        static int font10;
        static int font11;
        static int font12;
        static int font13;
        static int font14;
        static int font16;
        static int font18;
        static int font22;
        static int fontDejaVuSansCondensedBold10;
        static int fontRenleLix12;
        /// <summary>
        /// One static texture shared by every instrument; null until assigned.
        /// </summary>
        static Texture2D attitudeMask;

        /// <summary>
        /// All handles are static, so every State in states reads through the same set.
        /// </summary>
        static StateHandle speedOfSoundState;
        static StateHandle seaLevelAirDensityState;
        static StateHandle airDensityState;

        static StateHandle localTimeState;
        static StateHandle zuluTimeState;
        static StateHandle flightTimeState;

        static StateHandle bankState;
        static StateHandle pitchState;
        static StateHandle airspeedState;
        static StateHandle machSpeedState;
        static StateHandle courseState;
        static StateHandle groundspeedState;
        static StateHandle altitudeState;
        static StateHandle altitudeAGLState;
        static StateHandle verticalSpeedState;
        static StateHandle turnRateState;
        static StateHandle headingState;
        static StateHandle trueAirspeedState;
        static StateHandle oatState;
        static StateHandle latitudeState;
        static StateHandle longitudeState;
        static StateHandle airspeedChangeRateState;
        static StateHandle gforceYState;

        static StateHandle totalFuelRemainingState;
        /// <summary>
        /// The only handle array among these; it is null until assigned, and its length fixes how
        /// many entries can be indexed.
        /// </summary>
        static StateHandle[] fuelFlowState;
        static StateHandle engine1N1State;
        static StateHandle engine2N1State;
        static StateHandle engine1TargetN1State;
        static StateHandle engine2TargetN1State;
        static StateHandle engine1EGTState;
        static StateHandle engine2EGTState;
        static StateHandle thrust1State;
        static StateHandle thrust2State;
        static StateHandle com1NameState;

        static StateHandle mmoState;
        static StateHandle vmoState;
        static StateHandle vsState;
        static StateHandle vs0State;
        static StateHandle vnoState;
        static StateHandle vneState;
        static StateHandle bestglideState;
        static StateHandle vfeState;
        static StateHandle vxState;
        static StateHandle vyState;

        static StateHandle flightplanUpdateTimeState;
        static StateHandle flightPlanRouteState;
        static StateHandle flightPlanCoordinates;
        static StateHandle flightPlanNextWptNameState;
        static StateHandle flightPlanNextWptIndexState;

        static StateHandle fuelLeftState;
        static StateHandle fuelRightState;
        static StateHandle fuelCapacityLeftState;
        static StateHandle fuelCapacityRightState;
        static StateHandle fuelLevelLeftState;
        static StateHandle fuelLevelRightState;

        static StateHandle autopilotAltitudeTargetState;
        static StateHandle autopilotHeadingTargetState;
        static StateHandle autopilotHeadingOnState;
        static StateHandle autopilotAltitudeOnState;
        static StateHandle autopilotOnState;
        static StateHandle autopilotSpeedTargetState;
        static StateHandle autopilotSpeedModeState;
        static StateHandle autopilotSpeedOnState;
        static StateHandle autopilotNavOnState;

        static StateHandle gpsDistanceToNextState;
        static StateHandle gpsDesiredTrackState;
        static StateHandle gpsCrossTrackDistanceState;
        static StateHandle gpsBearingState;
        static StateHandle gpsLatitudeState;
        static StateHandle gpsLongitudeState;
        static StateHandle gpsAltitudeState;
        static StateHandle gpsETEToNextState;

        static StateHandle nav1NameState;
        static StateHandle nav1BearingState;
        static StateHandle nav1GlideslopeAngleState;
        static StateHandle nav1LocalizerAngleState;
        static StateHandle nav1CourseState;
        static StateHandle nav1LatitudeState;
        static StateHandle nav1LongitudeState;
        static StateHandle nav1AltitudeState;
        static StateHandle nav1DistanceState;
        static StateHandle nav1FrequencyState;

        static StateHandle windVelocityState, windDirectionState;

        /// <summary>
        /// Private nested struct, so only A350Ecam code can touch it; even its internal members are
        /// out of reach elsewhere. As a value type it must be changed in place or through ref.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            /// <summary>
            /// A long, unlike BootTime, which is a double.
            /// </summary>
            public long LastFPLUpdateTime;
            public NavSource NavSource;
            public int Range;

            /// <summary>
            /// An int field that shares its name with the nested MapMode enum. Declaration order
            /// gives that enum the values LS=0 through PLAN=4.
            /// </summary>
            public int MapMode;
            StateHandle mapRangeState;
            StateHandle mapModeState;
            /// <summary>
            /// Write-only: a setter and no getter, so these values cannot be read back through the
            /// properties.
            /// </summary>
            public StateHandle MapRangeState { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public StateHandle MapModeState { [MethodImpl(MethodImplOptions.NoInlining)] set { } }

            StateHandle[] inputVoltageHandle;
            StateHandle[] inputAmpDrawHandle;
            float ampDraw;
            float voltage;
            StateHandle adiruState;

            public StateHandle[] InputVoltageHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public StateHandle[] InputAmpDrawHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public float AmpDraw { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public float Voltage { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public StateHandle ADIRUState { [MethodImpl(MethodImplOptions.NoInlining)] set { } }

            /// <summary>
            /// C# is case-sensitive, so the ADIRU bool and the ADIRUState property are separate
            /// members.
            /// </summary>
            public bool ADIRU;
            /// <summary>
            /// Internal only in name: the enclosing struct is private, so these totals are
            /// reachable only inside A350Ecam.
            /// </summary>
            internal double NegativeGLoadTotalTime;
            internal double PositiveGLoadTotalTime;
        }

        /// <summary>
        /// Off is 0, Booting 1, On 2 by declaration order.
        /// </summary>
        enum Status
        {
            Off,
            Booting,
            On
        }

        enum MapMode
        {
            LS,
            VOR,
            NAV,
            ARC,
            PLAN
        }

        /// <summary>
        /// Per-instrument records; null until assigned, like the fpl arrays below.
        /// </summary>
        static State[] states;
        /// <summary>
        /// Three separate static arrays shared by every instrument; each is null until assigned.
        /// </summary>
        static double[] fplLatitudes;
        static double[] fplLongitudes;
        static string[] fplNames;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350Ecam()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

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
        /// Declared between methods but still class-level statics, shared by every instrument.
        /// </summary>
        static CircularGaugeInfo egtInfo;
        static CircularGaugeInfo n1info;

        /// <summary>
        /// Each section helper takes State and bounds by ref, so any changes to either are seen by
        /// the caller and by any later helper it passes them to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawPermanentData(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawWarningDisplay(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawSystemDisplay(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawMailbox(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawEngineDisplay(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        /// <summary>
        /// Receives only the handle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }
    }
}
