/*
 * Declares one static class holding the shared data for this display. That data is a per-instance
 * State struct kept in the static states array, structs that describe circular and linear gauges,
 * many StateHandle fields, and integer font ids. Because the class is static, every caller shares
 * these fields. Create, Destroy, Update and Render are the public entry points, each taking an
 * InstrumentHandle. The helpers take State by ref, so a change they make reaches the caller's
 * struct rather than a copy. The static constructor fills a 36-entry angle table and creates the
 * shared Random before any static member is first touched.
 */
using Alvatec.Framework;
using Alvatec.Physics;
using Alvatec.Richardson;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Text;
using Color = Microsoft.Xna.Framework.Color;

namespace Alvatec.InfiniteRunway
{
    public static class GarminG3xTouch
    {
        /// <summary>
        /// A value type, so passing it to DrawGauge or RenderCircularScale copies its scalar
        /// fields. The Colors, StartValues and EndValues arrays are still shared by reference, so
        /// writing into them inside a callee changes the caller's arrays too.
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
        /// As with the circular struct, DrawLinearGauge, DrawDualLinearGauge and DrawScale receive
        /// a copy of the scalars. The three arrays inside are references that the copy shares with
        /// the original.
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
        };

        /// <summary>
        /// Each member has an explicit value, so its integer (Name 0 through XTRK 6) stays the same
        /// if the members are reordered.
        /// </summary>
        enum NavigationFieldType
        {
            Name = 0,
            Bearing = 1,
            Distance = 2,
            ETE = 3,
            GS = 4,
            TRK = 5,
            XTRK = 6
        }

        /// <summary>
        /// A struct stored in the states array. Reading an element into a plain local makes a copy,
        /// and changes to that copy are lost, which is why the helpers receive it by ref.
        /// </summary>
        struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public SpeedUnits SpeedUnits;
            public StateHandle[] InputVoltageHandle;
            public StateHandle[] InputAmpDrawHandle;
            public NavSource[] BearingPointers;
            public float MagneticDeviation;
            public float AmpDraw;
            public float Voltage;
            public NavSource NavSource;
            public int NavIndex;
            internal StateHandle IsOnState;
            internal StateHandle IsBootedState;
        }

        static StateHandle localTimeState;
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
        static StateHandle magneticDeviationState;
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
        static StateHandle gpsDistanceToNextState;
        static StateHandle gpsDesiredTrackState;
        static StateHandle gpsCrossTrackDistanceState;
        static StateHandle gpsNameState;
        static StateHandle gpsBearingState;
        static StateHandle gpsLatitudeState;
        static StateHandle gpsLongitudeState;
        static StateHandle gpsAltitudeState;
        static StateHandle gpsETEToNextState;
        static StateHandle[] navNameState;
        static StateHandle[] navBearingState;
        static StateHandle[] navGlideslopeAngleState;
        static StateHandle[] navLocalizerAngleState;
        static StateHandle[] navCourseState;
        static StateHandle[] navLatitudeState;
        static StateHandle[] navLongitudeState;
        static StateHandle[] navAltitudeState;
        static StateHandle[] navDistanceState;
        static StateHandle[] navTunedState;
        static StateHandle[] bearingDifferenceState;
        static StateHandle[] navBearingToState;
        static StateHandle[] navHasLocalizerState;
        static StateHandle[] navHasGlideSlopeState;
        static StateHandle[] navFrequencyState;
        static StateHandle selectedNavSource;
        static StateHandle bearingSource1;
        static StateHandle bearingSource2;
        static StateHandle windVelocityState;
        static StateHandle windDirectionState;

        static StateHandle com1FrequencyState;
        static StateHandle com1NameState;

        /// <summary>
        /// Holds one State per element. Being static, the array is shared by every handle and every
        /// call into the class.
        /// </summary>
        static State[] states;
        static Texture2D logo;
        static StringBuilder stringBuilder;

        /// <summary>
        /// Fonts are held as integer ids, the same int type that RenderReelNumber takes for its
        /// font parameter.
        /// </summary>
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
        static double nextTransponderSwitch;
        static bool showTransponderEcho;

        /// <summary>
        /// Created once in the static constructor and then shared by all instances.
        /// </summary>
        static Random random;

        static CircularGaugeInfo manifoldInfo;
        static CircularGaugeInfo rpmInfo;
        static LinearGaugeInfo gphInfo;
        static LinearGaugeInfo oilPressureInfo;
        static LinearGaugeInfo oilTempInfo;
        static LinearGaugeInfo fuelInfo;
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        static float[] degrees;

        /// <summary>
        /// NoInlining stops the JIT from inlining the method, so each call stays a separate frame.
        /// Every method in this class carries the same attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static GarminG3xTouch()
        {
            // 36 angles from 0 to 350 in steps of 10, so index i holds i * 10: index 9 holds 90
            // and index 35 holds 350.
            degrees = new float[]
            {
                0,
                10,
                20,
                30,
                40,
                50,
                60,
                70,
                80,
                90,
                100,
                110,
                120,
                130,
                140,
                150,
                160,
                170,
                180,
                190,
                200,
                210,
                220,
                230,
                240,
                250,
                260,
                270,
                280,
                290,
                300,
                310,
                320,
                330,
                340,
                350
            };

            // Created without an explicit seed, so the sequence it yields is not fixed between
            // runs.
            random = new Random();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawMainScreen(ref State state, RenderingContext rc, GameTime gameTime)
        {
        }

        /// <summary>
        /// The bounds rectangle is passed by ref, so any change made to it is what the caller sees
        /// after return. The Draw and Render helpers below that take a ref Rectangle follow the
        /// same rule.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawAutopilot(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle attitudeIndicatorBounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderAltimeter(RenderingContext rc, ref Rectangle bounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawNavigationFields(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        /// <summary>
        /// Unlike the helpers above, the bounds are taken by value here, so changes to them stay
        /// inside the call. The field kind is chosen by NavigationFieldType.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawNavItem(ref State state, RenderingContext rc, GameTime gameTime, Rectangle bounds, NavigationFieldType type, string value)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawTransponderPanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawComPanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawGradientRect(RenderingContext rc, Rectangle bounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawRadioInfo(RenderingContext rc, Rectangle itemBounds, string name, string value, string activeValue)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle mainBounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawHSI(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle mainBounds)
        {
        }

        /// <summary>
        /// Receives a StringBuilder as a parameter, separate from the class's static stringBuilder
        /// field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderCompass(ref State state, RenderingContext rc, ref Rectangle bounds, float heading, StringBuilder stringBuilder)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawEnginePanel(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawLinearGauge(RenderingContext rc, GameTime gameTime, Rectangle bounds, string name, float value, LinearGaugeInfo info)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawDualLinearGauge(RenderingContext rc, GameTime gameTime, Rectangle bounds, string name, float valueTop, float valueBottom, LinearGaugeInfo info)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawScale(RenderingContext rc, LinearGaugeInfo info, Rectangle scaleBounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawGauge(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, string units, float value, CircularGaugeInfo info)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderAirspeed(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        /// <summary>
        /// The speed is passed by ref, so the result goes back into the caller's variable; the
        /// method returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ConvertToCurrentSpeedUnits(ref float speed, SpeedUnits speedUnits)
        {
        }

        /// <summary>
        /// Takes the same parameters as RenderReelNumber, apart from the font id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawAttituReference(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle attitudeIndicatorBounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
        }

        /// <summary>
        /// Has no font parameter, unlike RenderReelNumber.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
        }
    }
}
