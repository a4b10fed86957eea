/*
 * Declares the static data of a two-mode display whose modes are selected by the integer codes
 * DisplayModePFD (0) and DisplayModeMFD (1). It holds StateHandle fields for flight, engine, fuel,
 * autopilot, GPS, navigation, flight-plan, wind and bus-voltage values, along with fixed-size
 * flight-plan arrays, font identifiers, textures, gauge descriptions and an array of per-instance
 * State records. The public entry points Create, Destroy, Update, Render and EndUpdate take an
 * InstrumentHandle. The private drawing methods mostly take the State and a bounds Rectangle by
 * ref, so they work on the caller's storage without copying. All fields are static and shared by
 * every display instance.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    public static class GarminG1000Nxi
    {
        #region Static Get / Set attributes

        /// <summary>
        /// Like every field in the class these handles are static, so all display instances read
        /// the same clock values through them.
        /// </summary>
        static StateHandle localTimeState;
        static StateHandle zuluTimeState;
        static StateHandle flightTimeState;

        static StateHandle bankState;
        static StateHandle pitchState;
        static StateHandle airspeedState;
        static StateHandle courseState;
        static StateHandle groundspeedState;

        static StateHandle altitudeState;
        static StateHandle verticalSpeedState;
        static StateHandle turnRateState;
        static StateHandle headingState;
        static StateHandle trueAirspeedState;
        static StateHandle oatState;
        static StateHandle latitudeState;
        static StateHandle longitudeState;
        static StateHandle isOnGroundState;
        static StateHandle magneticDeviationState;
        
        static StateHandle com1FrequencyState;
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

        /// <summary>
        /// These handle arrays have no initializer, so they stay null until something assigns them,
        /// unlike the nav arrays below that are created with two slots.
        /// </summary>
        static StateHandle[] rpmState;
        static StateHandle[] oilTemperatureState;
        static StateHandle[] egtState;
        static StateHandle[] vacuumState;
        static StateHandle[] oilPressureState;
        static StateHandle[] fuelFlowState;

        static StateHandle gpsDistanceToNextState;
        static StateHandle gpsDesiredTrackState;
        static StateHandle gpsCrossTrackDistanceState;
        static StateHandle gpsNameState;
        static StateHandle gpsBearingState;
        static StateHandle gpsLatitudeState;
        static StateHandle gpsLongitudeState;
        static StateHandle gpsAltitudeState;
        static StateHandle gpsETEToNextState;

        /// <summary>
        /// All fifteen nav arrays have exactly two slots (indexes 0 and 1), so a single index picks
        /// the matching entry in each of them.
        /// </summary>
        static StateHandle[] navNameState = new StateHandle[2];
        static StateHandle[] navBearingState = new StateHandle[2];
        static StateHandle[] navGlideslopeAngleState = new StateHandle[2];
        static StateHandle[] navLocalizerAngleState = new StateHandle[2];
        static StateHandle[] navCourseState = new StateHandle[2];
        static StateHandle[] navLatitudeState = new StateHandle[2];
        static StateHandle[] navLongitudeState = new StateHandle[2];
        static StateHandle[] navAltitudeState = new StateHandle[2];
        static StateHandle[] navDistanceState = new StateHandle[2];
        static StateHandle[] navTunedState = new StateHandle[2];
        static StateHandle[] bearingDifferenceState = new StateHandle[2];
        static StateHandle[] navBearingToState = new StateHandle[2];
        static StateHandle[] navHasLocalizerState = new StateHandle[2];
        static StateHandle[] navHasGlideSlopeState = new StateHandle[2];
        static StateHandle[] navFrequencyState = new StateHandle[2];

        static StateHandle bearingSource1;
        static StateHandle bearingSource2;

        static StateHandle selectedNavSource;

        static StateHandle flightplanUpdateTimeState;
        static StateHandle flightPlanRouteState;
        static StateHandle flightPlanCoordinates;
        static StateHandle flightPlanNextWptNameState;
        static StateHandle flightPlanNextWptIndexState;

        /// <summary>
        /// Three arrays with a fixed capacity of 64 entries each (indexes 0 to 63), one for
        /// latitudes, one for longitudes and one for names.
        /// </summary>
        static double[] fplLatitudes = new double[64];
        static double[] fplLongitudes = new double[64];
        static string[] fplNames = new string[64];

        static StateHandle windVelocityState;
        static StateHandle windDirectionState;

        static StateHandle mainBusVoltageState;
        static StateHandle essentialBusVoltageState;
        #endregion

        #region Mode definitions

        /// <summary>
        /// Plain int codes rather than an enum; State.Mode is an int, and these two values, 0 and
        /// 1, are the named codes for it.
        /// </summary>
        const int DisplayModePFD = 0;
        const int DisplayModeMFD = 1;

        #endregion

        #region State attributes

        /// <summary>
        /// Starts with zero elements, so no index is valid until a larger array replaces it.
        /// </summary>
        static State[] states = new State[] { };

        #endregion

        #region Shared Get / Set attributes

        static Texture2D logo;
        static StringBuilder stringBuilder;
        static int fontDejaVuSansCondensedBold6;
        static int fontDejaVuSansCondensedBold7;
        static int fontDejaVuSansCondensedBold8;
        static int fontDejaVuSansCondensedBold10;
        static int fontDejaVuSansCondensedBold11;
        static int fontDejaVuSansCondensedBold12;
        static int fontDejaVuSansCondensedBold13;
        static int fontDejaVuSansCondensedBold14;
        static int fontDejaVuSansCondensedBold16;
        static int fontDejaVuSansCondensedBold18;
        static int fontDejaVuSansCondensedBold22;
        static int fontRenleLix28;



        static Texture2D buttonBackground;
        static Texture2D Gradient_Vertical_Full_Inverted;
        static Texture2D Gradient_Vertical_Full;

        /// <summary>
        /// The trailing spaces, one after "UTC" and three after "TMR", are part of the constants
        /// and so become part of any text built from them.
        /// </summary>
        const string UTCString = "UTC ";
        const string TMRString = "TMR   ";

        /// <summary>
        /// A double, the same type as State.BootTime. It is static, so one value serves all display
        /// instances.
        /// </summary>
        static double nextTransponderSwitch;
        static bool showTransponderEcho;

        /// <summary>
        /// One generator shared by the whole class. It has no initializer, so it is null until
        /// assigned.
        /// </summary>
        static Random random;

        #endregion

        #region On-load/Destroy functions

        /// <summary>
        /// NoInlining stops the JIT from folding this method into its callers, so it keeps its own
        /// stack frame. Every method in the class carries the same attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
           
        }  
        #endregion

        #region Update function

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            
        }

        #endregion

        /// <summary>
        /// Seven kinds of navigation field. DrawNavItem receives one of them alongside a
        /// StringBuilder value.
        /// </summary>
        enum NavigationFieldType
        {
            Name,
            Bearing,
            Distance,
            ETE,
            GS,
            TRK, /* Actual Track Made Good */
            XTRK, /* Left or Right */
        };

        #region Check power status

        /// <summary>
        /// Takes the State by ref, so any field it sets is written into the caller's element and
        /// not into a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
            
        }

        #endregion

        #region Draw functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            
        }

        /// <summary>
        /// The explicit values 0, 1 and 2 fix the order Off &lt; Booting &lt; On, so numeric
        /// comparisons or casts to int keep working even if the members are reordered in source.
        /// </summary>
        enum Status
        {
            Off = 0,
            Booting = 1,
            On = 2
        }

        /// <summary>
        /// A separate public entry point that takes only the handle and GameTime, with no
        /// RenderingContext or size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {
           
        }
        #region Draw the main screen components PFD

        /// <summary>
        /// Takes the State by ref, so it works on the caller's element directly. Passing the
        /// Rectangle by ref, here and in the other drawing methods, also avoids copying the struct
        /// on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawMainScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
            
        }

        #endregion

        #region Draw the map

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawMap(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            
        }
        #endregion

        #region Timer Box PFD
        
        /// <summary>
        /// Colors, StartValues and EndValues are separate arrays, and the struct does not tie their
        /// lengths together. Code that reads them with one shared index therefore needs all three
        /// to be the same length.
        /// </summary>
        struct CircularGaugeInfo
        {
            public Color[] Colors;
            public float[] StartValues;
            public float[] EndValues;
            public float MinValue;
            public float MaxValue;
            public float StartAngle;
            public float EndAngle;
            public int Precision;
        }

        /// <summary>
        /// Carries the same range arrays and limits as CircularGaugeInfo, with an int Width in
        /// place of the start and end angles.
        /// </summary>
        struct LinearGaugeInfo
        {
            public Color[] Colors;
            public float[] StartValues;
            public float[] EndValues;
            public float MinValue;
            public float MaxValue;
            public int Width;
            public int Precision;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawTimers(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            
        }


        #endregion
        #region Header
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawHeaderMFD(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle attitudeIndicatorBounds)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawHeaderPFD(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle attitudeIndicatorBounds)
        {
           
        }

        /// <summary>
        /// Unlike the other header methods it takes no State, only the context and bounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderAltimeter(RenderingContext rc, ref Rectangle bounds)
        {
            
        }

        #endregion

        #region Draw the NAV fields

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawNavigationFieldsMFD(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawNavigationFieldsPFD(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
         
        }

        /// <summary>
        /// Unlike most drawing methods here, bounds is passed by value, so any change made to it
        /// inside stays local to this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawNavItem(ref State state, RenderingContext rc, GameTime gameTime, Rectangle bounds, NavigationFieldType type, StringBuilder value)
        {
            
        }

        #endregion

        #region Transponder Panel

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawTransponderPanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            
        }

        #endregion

        #region Comm Panel

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawComPanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
           
        }

        #endregion

        #region Nav 1/2 Panel

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawNavPanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
          
        }

        #endregion

        #region Enhanced Map

        /// <summary>
        /// Takes bounds by value, so the caller's rectangle is never altered by this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawGradientRect(RenderingContext rc, Rectangle bounds)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawRadioInfo(RenderingContext rc, Rectangle itemBounds, string v1, string v2, string v3)
        {
            
        }
        #endregion

        #region Draw the glidepath

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle mainBounds)
        {
            
        }

        #endregion

        #region Draw the HSI

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawHSI(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle mainBounds)
        {
           
        }
        /// <summary>
        /// Twelve angles in 30-degree steps, from 30 to 360: one full turn. Being a static field of
        /// this class, it is separate from any same-named field elsewhere.
        /// </summary>
        static float[] degrees = { 30f, 60f, 90f, 120f, 150f, 180f, 210f, 240f, 270f, 300f, 330f, 360f };

        #endregion
        #region Map Information Windows

        /// <summary>
        /// The stringBuilder parameter has the same name as the static field, so inside this method
        /// that name refers to the buffer the caller passes in, not to the field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderInformationWindows(ref State state, RenderingContext rc, ref Rectangle bounds, ref Rectangle mainBounds, StringBuilder stringBuilder)
        {
            
        }

        /// <summary>
        /// Here too the stringBuilder parameter hides the static field of the same name. The
        /// heading comes in as a plain float rather than being read from a handle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderCompass(ref State state, RenderingContext rc, ref Rectangle bounds, float heading, StringBuilder stringBuilder)
        {
           
        }
        #endregion

        #region Engine Panel

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawEnginePanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            
        }
        /// <summary>
        /// Gauge descriptions are structs held in static fields. DrawLinearGauge and DrawGauge take
        /// them by value, so each callee gets its own copy of the scalar fields, while the arrays
        /// inside still refer to the same storage.
        /// </summary>
        static CircularGaugeInfo rpmInfo;
        static LinearGaugeInfo gphInfo;
        static LinearGaugeInfo oilPressureInfo;
        static LinearGaugeInfo oilTempInfo;
        static LinearGaugeInfo fuelInfo;
        static LinearGaugeInfo egtInfo;
        static LinearGaugeInfo vacInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawLinearGauge(RenderingContext rc, GameTime gameTime, Rectangle bounds, string name, float value, LinearGaugeInfo info)
        {
           
        }

        /// <summary>
        /// Both readings share one LinearGaugeInfo, so the top and bottom values are described by
        /// the same ranges and limits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawDualLinearGauge(RenderingContext rc, GameTime gameTime, Rectangle bounds, string name, float valueTop, float valueBottom, LinearGaugeInfo info)
        {
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawScale(RenderingContext rc, LinearGaugeInfo info, Rectangle scaleBounds)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
           
        }

        /// <summary>
        /// The CircularGaugeInfo is passed by value, the same way RenderCircularScale receives it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawGauge(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, string units, float value, CircularGaugeInfo info)
        {
            
        }

        #endregion
        #region Airspeed

        /// <summary>
        /// Returns void and takes speed by ref, so the only way a result reaches the caller is
        /// through that variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ConvertToCurrentSpeedUnits(ref float speed, SpeedUnits speedUnits)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderAirspeed(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
           
        }

        #endregion
        #region Attitude

        /// <summary>
        /// Declared after the methods that use it, which C# allows because member order inside a
        /// class does not matter. Being a value type, it reaches those methods by ref so they all
        /// share the caller's element.
        /// </summary>
        struct State
        {
            public string Name;
            public bool IsOn;
            public bool IsBooted;
            public double BootTime;
            public long LastFPLUpdateTime;
            public int Range;

            // For calculating the amp draw
            public StateHandle[] InputVoltageHandle;
            /// <summary>
            /// Unlike the Garmin796 State, these handle arrays are plain fields rather than
            /// properties, so any code that can reach the struct can replace them.
            /// </summary>
            public StateHandle[] InputAmpDrawHandle;

            // Bearing pointer information
            public NavSource[] BearingPointers;
            internal float MagneticDeviation;

            public float AmpDraw;
            public float Voltage;

            public bool ShowEnginePanel;

            public string MFDPath;
            public StateHandle MFDHandle;
            public int Mode;
            public NavSource NavSource;
            public int NavIndex;

            /// <summary>
            /// These handles live in each State record, so every display instance has its own,
            /// unlike the class-level handles that all instances share.
            /// </summary>
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle MapRangeState;
            public StateHandle MFDPathState;
            public StateHandle DisplayModeState;
            public StateHandle BootTimeState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawAttituReference(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle attitudeIndicatorBounds)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            
        }

        #endregion

        #region Heading

        /// <summary>
        /// The font argument is one of the int font identifiers. The altitude variant below takes
        /// the same parameters except this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
           
        }

        #endregion

        #region Renders the reel altitude numbers

        /// <summary>
        /// Has no font parameter, so the caller cannot choose the font for the altitude reel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {

        }

        #endregion

        #endregion
    }
}
