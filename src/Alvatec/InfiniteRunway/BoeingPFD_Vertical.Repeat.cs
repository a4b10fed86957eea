/*
 * Declares two static-only instrument classes that share one set of types: BoeingPFD defines the
 * public enums and the per-instrument State struct, and BoeingPFD_Vertical works on
 * BoeingPFD.State while keeping private copies of those enums. Each class follows the same
 * pattern. Fonts, textures, lookup tables and StateHandle fields are static, so every instrument
 * of that class shares them. Per-instrument data lives in a static array of State values. Create,
 * Update, Render and Destroy are the public entry points, each taking an InstrumentHandle first.
 * Most private drawing helpers receive the State by ref, so their changes land in the caller's
 * variable rather than in a copy.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Every member is static, so two instruments of this class share the fonts, handles, tables
    /// and StringBuilder below. Only what sits in the states array is per instrument.
    /// </summary>
    public class BoeingPFD_Vertical
    {
        /// <summary>
        /// Has the same three members in the same order as BoeingPFD.Status, so Off=0, Booting=1
        /// and On=2 in both enums, and an int cast from one enum to the other keeps its meaning.
        /// </summary>
        private enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// Mirrors BoeingPFD.MapMode member for member (LS=0 through PLAN=4). State stores its map
        /// mode as a plain int, so a stored 3 reads as ARC through either enum. Reordering one enum
        /// without the other would break that match.
        /// </summary>
        private enum MapMode
        {
            LS,
            VOR,
            NAV,
            ARC,
            PLAN
        }

        /// <summary>
        /// The builder is shared by all instruments and all helpers. Text built in it stays valid
        /// only until the next write to it, so a helper that fills it should not call another
        /// helper that also writes to it before the text is used.
        /// </summary>
        static StringBuilder stringBuilder;

        /// <summary>
        /// Fonts are held as int values rather than font objects. The int font parameter of
        /// RenderReelNumber shows that drawing code receives these values directly.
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

        private static Texture2D attitudeMask;

        /// <summary>
        /// Static handles, so every instrument of this class reads the same underlying values
        /// through them. Only what is copied into a State differs per instrument.
        /// </summary>
        private static StateHandle speedOfSoundState;
        private static StateHandle seaLevelAirDensityState;
        private static StateHandle airDensityState;
        private static StateHandle localTimeState;
        private static StateHandle bankState;
        private static StateHandle pitchState;
        private static StateHandle airspeedState;
        private static StateHandle machSpeedState;
        private static StateHandle courseState;
        private static StateHandle groundspeedState;
        private static StateHandle altitudeState;
        private static StateHandle altitudeAGLState;
        private static StateHandle verticalSpeedState;
        private static StateHandle turnRateState;
        private static StateHandle headingState;
        private static StateHandle trueAirspeedState;
        private static StateHandle oatState;
        private static StateHandle latitudeState;
        private static StateHandle longitudeState;
        private static StateHandle airspeedChangeRateState;

        private static StateHandle landingGearState;
        private static StateHandle landingGearLeverState;

        private static StateHandle aoaState;

        private static StateHandle isOnGroundState;

        private static StateHandle magneticDeviationState;

        private static StateHandle mmoState;
        private static StateHandle vmoState;
        private static StateHandle vsState;
        private static StateHandle vs0State;
        private static StateHandle vnoState;
        private static StateHandle vneState;
        private static StateHandle bestglideState;
        private static StateHandle vfeState;
        private static StateHandle vxState;
        private static StateHandle vyState;

        private static StateHandle flightplanUpdateTimeState;
        private static StateHandle flightPlanRouteState;
        private static StateHandle flightPlanCoordinates;
        private static StateHandle flightPlanNextWptNameState;
        private static StateHandle flightPlanNextWptIndexState;
        private static StateHandle flightPlanEtaNextState;
        private static StateHandle flightPlanEtaDestState;

        private static StateHandle selectedNavSource;
        /// <summary>
        /// Each array field is null until assigned. Indexing it before then throws
        /// NullReferenceException, and an index outside its length throws IndexOutOfRangeException.
        /// </summary>
        private static StateHandle[] navNameState;
        private static StateHandle[] navBearingState;
        private static StateHandle[] navGlideslopeAngleState;
        private static StateHandle[] navLocalizerAngleState;
        private static StateHandle[] navCourseState;
        private static StateHandle[] navLatitudeState;
        private static StateHandle[] navLongitudeState;
        private static StateHandle[] navAltitudeState;
        private static StateHandle[] navDistanceState;
        private static StateHandle[] navTunedState;
        private static StateHandle[] bearingDifferenceState;
        private static StateHandle[] navBearingToState;
        private static StateHandle[] navHasLocalizerState;
        private static StateHandle[] navHasGlideSlopeState;
        private static StateHandle[] navFrequencyState;

        private static StateHandle fuelLeftState;
        private static StateHandle fuelRightState;
        private static StateHandle fuelCapacityLeftState;
        private static StateHandle fuelCapacityRightState;
        private static StateHandle fuelLevelLeftState;
        private static StateHandle fuelLevelRightState;

        private static StateHandle autopilotAltitudeTargetState;
        private static StateHandle autopilotHeadingTargetState;
        private static StateHandle autopilotHeadingOnState;
        private static StateHandle autopilotAltitudeOnState;
        private static StateHandle autopilotOnState;
        private static StateHandle autopilotSpeedTargetState;
        private static StateHandle autopilotSpeedModeState;
        private static StateHandle autopilotSpeedOnState;
        private static StateHandle autopilotNavOnState;
        private static StateHandle autopilotVNavOnState;
        private static StateHandle autopilotApprOnState;

        private static StateHandle gpsDistanceToNextState;
        private static StateHandle gpsDesiredTrackState;
        private static StateHandle gpsCrossTrackDistanceState;
        private static StateHandle gpsNameState;
        private static StateHandle gpsBearingState;
        private static StateHandle gpsLatitudeState;
        private static StateHandle gpsLongitudeState;
        private static StateHandle gpsAltitudeState;
        private static StateHandle gpsETEToNextState;

        /// <summary>
        /// These single nav1 handles sit next to the per-index arrays above, so the class has two
        /// ways to reach nav data. Changing one does not update the other.
        /// </summary>
        private static StateHandle nav1NameState;
        private static StateHandle nav1BearingState;
        private static StateHandle nav1GlideslopeAngleState;
        private static StateHandle nav1LocalizerAngleState;
        private static StateHandle nav1CourseState;
        private static StateHandle nav1LatitudeState;
        private static StateHandle nav1LongitudeState;
        private static StateHandle nav1AltitudeState;
        private static StateHandle nav1DistanceState;
        private static StateHandle nav1FrequencyState;

        private static StateHandle windVelocityState;
        private static StateHandle windDirectionState;

        /// <summary>
        /// State is a struct, so `var s = states[i]` copies it and edits to s are lost. Changes
        /// must go through states[i] directly or a ref to it, which is why the helpers take ref
        /// BoeingPFD.State.
        /// </summary>
        private static BoeingPFD.State[] states;

        /// <summary>
        /// Static, so the flight-plan points are shared by every instrument, while
        /// LastFPLUpdateTime in State is kept per instrument.
        /// </summary>
        private static double[] fplLatitudes;
        private static double[] fplLongitudes;
        private static string[] fplNames;

        private static CircularGaugeInfo aoaInfo;

        /// <summary>
        /// Part of the public lifecycle with Update, Render and Destroy, which all start with an
        /// InstrumentHandle. NoInlining here and on every method keeps each one as its own call
        /// frame in the JIT.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// Takes the State by ref, so any change to IsOn, IsBooted, BootTime or the other fields is
        /// written into the caller's variable, not a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref BoeingPFD.State state)
        {
        }

        /// <summary>
        /// Update and Render take identical parameter lists, including the RenderingContext and the
        /// pixel width and height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        /// <summary>
        /// The only full-screen drawing helpers, DrawMapScreen and DrawPFDScreen, take width and
        /// height. The other helpers take bounds rectangles or nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawMapScreen(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
        }

        /// <summary>
        /// This clock helper exists only in the vertical class; BoeingPFD has no DrawClock.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawClock(ref BoeingPFD.State state, RenderingContext rc)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderCompass(ref BoeingPFD.State state, RenderingContext rc, int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawPFDScreen(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderPFDMap(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime)
        {
        }

        /// <summary>
        /// Rectangle is a value type in XNA. Passing it by ref avoids a copy, and any change to the
        /// bounds inside the method is seen by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawHSI(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, ref Rectangle mainBounds)
        {
        }

        /// <summary>
        /// The parameter named stringBuilder hides the static field of the same name inside this
        /// method, so in here the name always refers to the builder passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderHSICompass(ref BoeingPFD.State state, RenderingContext rc, ref Rectangle bounds, float heading, StringBuilder stringBuilder)
        {
        }

        /// <summary>
        /// Takes no State, so apart from x and y it can only read static data such as the wind and
        /// speed handles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderSpeedAndWindInfo(RenderingContext rc, int x, int y)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAPSection(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderGlidePath(ref BoeingPFD.State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawAttitudeIndicator(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAirspeedIndicator(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        /** Vertical Speed */
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderVerticalSpeed(ref BoeingPFD.State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAltimeter(ref BoeingPFD.State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
        }

        /// <summary>
        /// Callers that omit scale get 2. numberBounds is passed by value, so changes to it stay
        /// local, unlike the ref Rectangle parameters of the other helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font, int scale = 2)
        {
        }

        /// <summary>
        /// Takes the same parameters as RenderReelNumber except font and scale, so the altitude
        /// reel cannot be given a different font or scale by its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderPFDCompass(ref BoeingPFD.State state, RenderingContext rc)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }

        /// <summary>
        /// Six angles spaced 60 apart, starting at 210 and wrapping past 360 to 30, 90 and 150, so
        /// together they go around the circle exactly once.
        /// </summary>
        private static float[] degrees = new float[] { 210, 270, 330, 30, 90, 150 };

        /// <summary>
        /// This table and the next pair up by index and both hold six strictly increasing values.
        /// The inputs are symmetric about zero with no zero entry, jumping from -500 to 500. The
        /// matching outputs step by 36, 38, 30, 36 and 49, for example -500 pairs with 285 and 500
        /// with 315. Both arrays must keep the same length and order for the pairing to hold.
        /// </summary>
        private static float[] vsInputValues = new float[] { -2000, -1000, -500, 500, 1000, 2000 };
        private static float[] vsOutputValues = new float[] { 211, 247, 285, 315, 351, 400 };

        /// <summary>
        /// A static, writable float, so a change made for one instrument is seen by all others of
        /// this class.
        /// </summary>
        private static float altmeterVal = 450;
        /// <summary>
        /// Holds ten slots for indexes 0 to 9. Every element starts null, so each slot must be
        /// filled before it is used.
        /// </summary>
        private static StringBuilder[] digits = new StringBuilder[10];
        /// <summary>
        /// Starts empty. Reading a missing key through the indexer throws KeyNotFoundException,
        /// while TryGetValue reports a missing key without throwing.
        /// </summary>
        private static Dictionary<int, StringBuilder> twentyDigits = new Dictionary<int, StringBuilder>();
    }

    /// <summary>
    /// Besides its own drawing code, this class provides the public MapMode, Status and State types
    /// that BoeingPFD_Vertical uses.
    /// </summary>
    public class BoeingPFD
    {
        /// <summary>
        /// Underlying values run from LS=0 to PLAN=4. State.MapMode stores the int, so the order of
        /// members fixes what each stored number means.
        /// </summary>
        public enum MapMode
        {
            LS,
            VOR,
            NAV,
            ARC,
            PLAN
        }

        public enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// A mutable struct. Assigning it or passing it by value copies every field, so updates
        /// only persist through array elements or ref parameters. Properties with internal setters
        /// can be read anywhere but set only from within the same assembly.
        /// </summary>
        public struct State
        {
            public string Name;
            public bool IsOn;
            /// <summary>
            /// BootTime, IsBooted and IsOn are plain fields beside the IsOnState and IsBootedState
            /// handles, so the field values and the handle values can differ until code copies one
            /// into the other.
            /// </summary>
            public double BootTime;
            public bool IsBooted;
            public int Page;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle PageState;
            /// <summary>
            /// Because State is a struct, setting this property works on states[i] or a ref
            /// variable, but not on a copy such as a value returned from a method.
            /// </summary>
            public StateHandle MapRangeState { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }
            public StateHandle MapModeState { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }
            public StateHandle MapRangeArcsState { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }

            /// <summary>
            /// A per-instrument long stamp, distinct from the shared static flight-plan arrays.
            /// </summary>
            public long LastFPLUpdateTime;

            public NavSource NavSource;

            /// <summary>
            /// These arrays are null in a default State until code assigns them.
            /// </summary>
            public StateHandle[] InputVoltageHandle { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }
            public StateHandle[] InputAmpDrawHandle { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }

            public float AmpDraw { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }
            public float Voltage { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }

            /// <summary>
            /// Range, MapMode and MapRangeArcs are plain ints. MapMode is not typed as the enum, so
            /// any int can be stored, including values outside 0 to 4.
            /// </summary>
            public int Range;
            public int MapMode;
            public int MapRangeArcs;

            /// <summary>
            /// The handle is paired with the bool ADIRU field further down; both live per
            /// instrument.
            /// </summary>
            public StateHandle ADIRUState { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }

            public int NavIndex { get; [MethodImpl(MethodImplOptions.NoInlining)] internal set; }

            /// <summary>
            /// A per-instrument float. The vertical class also holds a shared
            /// magneticDeviationState handle, and nothing here ties the two together.
            /// </summary>
            public float MagneticDeviation;

            public bool ADIRU;
        }

        /// <summary>
        /// Shared by every instrument and helper in this class, so text built here is valid only
        /// until the next write.
        /// </summary>
        private static StringBuilder stringBuilder;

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

        private static Texture2D attitudeMask;

        private static StateHandle speedOfSoundState;
        private static StateHandle seaLevelAirDensityState;
        private static StateHandle airDensityState;
        private static StateHandle localTimeState;
        private static StateHandle bankState;
        private static StateHandle pitchState;
        private static StateHandle airspeedState;
        private static StateHandle machSpeedState;
        private static StateHandle courseState;
        private static StateHandle groundspeedState;
        private static StateHandle altitudeState;
        private static StateHandle altitudeAGLState;
        private static StateHandle verticalSpeedState;
        private static StateHandle turnRateState;
        private static StateHandle headingState;
        private static StateHandle trueAirspeedState;
        private static StateHandle oatState;
        private static StateHandle latitudeState;
        private static StateHandle longitudeState;
        private static StateHandle airspeedChangeRateState;

        private static StateHandle landingGearState;
        private static StateHandle landingGearLeverState;

        private static StateHandle aoaState;

        private static StateHandle isOnGroundState;

        private static StateHandle mmoState;
        private static StateHandle vmoState;
        private static StateHandle vsState;
        private static StateHandle vs0State;
        private static StateHandle vnoState;
        private static StateHandle vneState;
        private static StateHandle bestglideState;
        private static StateHandle vfeState;
        private static StateHandle vxState;
        private static StateHandle vyState;

        private static StateHandle flightplanUpdateTimeState;
        private static StateHandle flightPlanRouteState;
        private static StateHandle flightPlanCoordinates;
        private static StateHandle flightPlanNextWptNameState;
        private static StateHandle flightPlanNextWptIndexState;
        private static StateHandle flightPlanEtaNextState;
        private static StateHandle flightPlanEtaDestState;

        /// <summary>
        /// This class declares only three nav handle arrays, fewer than the vertical class, so code
        /// moved between the two must not assume the other arrays exist.
        /// </summary>
        private static StateHandle[] navNameState;
        private static StateHandle[] navDistanceState;
        private static StateHandle[] navTunedState;

        private static StateHandle fuelLeftState;
        private static StateHandle fuelRightState;
        private static StateHandle fuelCapacityLeftState;
        private static StateHandle fuelCapacityRightState;
        private static StateHandle fuelLevelLeftState;
        private static StateHandle fuelLevelRightState;

        private static StateHandle autopilotAltitudeTargetState;
        private static StateHandle autopilotHeadingTargetState;
        private static StateHandle autopilotHeadingOnState;
        private static StateHandle autopilotAltitudeOnState;
        private static StateHandle autopilotOnState;
        private static StateHandle autopilotSpeedTargetState;
        private static StateHandle autopilotSpeedModeState;
        private static StateHandle autopilotSpeedOnState;
        private static StateHandle autopilotNavOnState;

        private static StateHandle gpsDistanceToNextState;
        private static StateHandle gpsDesiredTrackState;
        private static StateHandle gpsCrossTrackDistanceState;
        private static StateHandle gpsBearingState;
        private static StateHandle gpsLatitudeState;
        private static StateHandle gpsLongitudeState;
        private static StateHandle gpsAltitudeState;
        private static StateHandle gpsETEToNextState;

        private static StateHandle nav1NameState;
        private static StateHandle nav1BearingState;
        private static StateHandle nav1GlideslopeAngleState;
        private static StateHandle nav1LocalizerAngleState;
        private static StateHandle nav1CourseState;
        private static StateHandle nav1LatitudeState;
        private static StateHandle nav1LongitudeState;
        private static StateHandle nav1AltitudeState;
        private static StateHandle nav1DistanceState;
        private static StateHandle nav1FrequencyState;

        private static StateHandle windVelocityState;
        private static StateHandle windDirectionState;

        /// <summary>
        /// Holds State structs by value; use ref states[i] or states[i].Field to change an entry in
        /// place.
        /// </summary>
        private static State[] states;

        private static double[] fplLatitudes;
        private static double[] fplLongitudes;
        private static string[] fplNames;

        /// <summary>
        /// The runtime calls this once, before the first use of any static member of the class. The
        /// static field initializers below, such as degrees, digits and twentyDigits, run before
        /// its body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static BoeingPFD()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawMapScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderCompass(ref State state, RenderingContext rc, int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawPFDScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAPSection(ref State state, RenderingContext rc, GameTime gameTime)
        {
        }

        /// <summary>
        /// Only this class has an angle-of-attack helper, and it is paired with the aoaInfo field
        /// further down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAOA(ref State state, RenderingContext rc, GameTime gameTime)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAirspeedIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        /** Vertical Speed */
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderVerticalSpeed(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAltimeter(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font, int scale = 2)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderPFDCompass(ref State state, RenderingContext rc)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }

        /// <summary>
        /// A static gauge descriptor, so every instrument of this class uses the same one.
        /// </summary>
        private static CircularGaugeInfo aoaInfo;
        /// <summary>
        /// The same six angles as in the vertical class: 60 apart, starting at 210 and wrapping
        /// past 360 to 30, 90 and 150.
        /// </summary>
        private static float[] degrees = new float[] { 210, 270, 330, 30, 90, 150 };


        /// <summary>
        /// Paired with the output table by index and matching the vertical class entry for entry.
        /// For example 1000 pairs with 351, and there is no pair for zero between -500 and 500.
        /// </summary>
        private static float[] vsInputValues = new float[] { -2000, -1000, -500, 500, 1000, 2000 };
        private static float[] vsOutputValues = new float[] { 211, 247, 285, 315, 351, 400 };

        /// <summary>
        /// A static, writable float shared by all instruments of this class.
        /// </summary>
        private static float altmeterVal = 450;
        /// <summary>
        /// Ten slots for indexes 0 to 9, all null until filled.
        /// </summary>
        private static StringBuilder[] digits = new StringBuilder[10];
        /// <summary>
        /// Empty at start. Use TryGetValue or ContainsKey before reading, since the indexer throws
        /// KeyNotFoundException on a missing key.
        /// </summary>
        private static Dictionary<int, StringBuilder> twentyDigits = new Dictionary<int, StringBuilder>();
    }
}
