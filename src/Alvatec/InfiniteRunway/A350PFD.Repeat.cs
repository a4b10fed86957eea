/*
 * Drives a display instrument as a static class whose Create, Update, Render and Destroy methods
 * each take an InstrumentHandle. Most data is static: fonts, a mask texture, a large set of
 * StateHandle fields, flight plan arrays, two float arrays and cached StringBuilders, all shared
 * by every instance. Per-instance data sits in the State array, including a NavSource, a map range
 * and mode, and an ADIRU flag. Drawing is split into many private helpers, most of which take the
 * State by ref together with a RenderingContext and a Rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Text;
using IFConfigHandle = Alvatec.RenleLix.Atc.ConfigHandle;
using InputLabel = Alvatec.InfiniteRunway.InstrumentLabels.InputLabel;

namespace Alvatec.InfiniteRunway
{
    public static class A350PFD
    {
        /// <summary>
        /// A single StringBuilder shared across the class instead of one per State.
        /// </summary>
        private static StringBuilder stringBuilder;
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
        /// Font ids are ints, matching the int font parameter of RenderReelNumber, so any of these
        /// fields can be passed straight to it.
        /// </summary>
        private static int fontDejaVuSansCondensedBold10;
        private static int fontRenleLix12;

        /// <summary>
        /// One Texture2D held at class level, so every instance uses the same texture object.
        /// </summary>
        private static Texture2D attitudeMask;

        /// <summary>
        /// A value type stored inline in states. A local copy does not write back, which is why the
        /// helpers take it by ref.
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
            /// Kept per State, so separate instances can hold different NavSource values.
            /// </summary>
            public NavSource NavSource;

            /// <summary>
            /// Range is a public int that any code can read. Its handle, MapRangeState, can only be
            /// written. MapMode and MapModeState below follow the same split.
            /// </summary>
            public int Range;
            internal StateHandle MapRangeState
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { mapRangeState = value; }
            }

            /// <summary>
            /// This field is an int, not the MapMode enum, so turning it into the enum takes a
            /// cast. For example, (MapMode)4 gives PLAN, while 7 casts without error yet matches no
            /// named member.
            /// </summary>
            public int MapMode;
            internal StateHandle MapModeState
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { mapModeState = value; }
            }

            /// <summary>
            /// Like the map handles, these are set-only. Only code inside the struct can read the
            /// arrays, floats and handles behind them.
            /// </summary>
            internal StateHandle[] InputVoltageHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { inputVoltageHandle = value; } }
            internal StateHandle[] InputAmpDrawHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { inputAmpDrawHandle = value; } }
            internal float AmpDraw { [MethodImpl(MethodImplOptions.NoInlining)] set { ampDraw = value; } }
            internal float Voltage { [MethodImpl(MethodImplOptions.NoInlining)] set { voltage = value; } }
            /// <summary>
            /// ADIRUState can only be written, whereas the ADIRU bool further down is a public
            /// field open to reading and writing.
            /// </summary>
            internal StateHandle ADIRUState { [MethodImpl(MethodImplOptions.NoInlining)] set { adiruState = value; } }

            private StateHandle mapRangeState;
            private StateHandle mapModeState;
            private StateHandle[] inputVoltageHandle;
            private StateHandle[] inputAmpDrawHandle;
            private float ampDraw;
            private float voltage;
            private StateHandle adiruState;

            public bool ADIRU;

        }

        enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// These handles are static, so every instance of the class reads through the same set
        /// rather than through fields in State.
        /// </summary>
        static StateHandle speedOfSoundState;
        static StateHandle seaLevelAirDensityState;
        static StateHandle airDensityState;
        static StateHandle localTimeState;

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
        static StateHandle landingGearState;
        static StateHandle landingGearLeverState;
        static StateHandle isOnGroundState;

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

        static StateHandle windVelocityState;
        static StateHandle windDirectionState;

        /// <summary>
        /// Each element is a full State struct stored inline. Helpers must change elements in place
        /// to keep their edits.
        /// </summary>
        static State[] states;
        /// <summary>
        /// Static, so the flight plan arrays are shared by all instances. LastFPLUpdateTime,
        /// however, is stored per State.
        /// </summary>
        static double[] fplLatitudes;
        static double[] fplLongitudes;
        static string[] fplNames;

        /// <summary>
        /// Two static float arrays declared together and shared by every instance.
        /// </summary>
        static float[] vsInputValues;
        static float[] vsOutputValues;

        /// <summary>
        /// digits holds StringBuilders by position, and twentyDigits holds them by int key. Reading
        /// a missing key through the Dictionary indexer throws KeyNotFoundException, while
        /// TryGetValue returns false.
        /// </summary>
        static StringBuilder[] digits;
        static Dictionary<int, StringBuilder> twentyDigits;

        /// <summary>
        /// A value type whose three int fields can only be set from outside. An unset FlapsInfo has
        /// slats, flaps and index all at 0.
        /// </summary>
        private struct FlapsInfo
        {
            public int slatsIndex
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set => slats = value;
            }

            public int flapsIndex
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set => flaps = value;
            }

            internal int Index
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set => index = value;
            }

            private int slats;
            private int flaps;
            private int index;
        }

        /// <summary>
        /// The static constructor has no statements, so fields start at null or 0, and the
        /// collections are null until assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350PFD()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            
        }

        /// <summary>
        /// Updates the State through a ref parameter, so the caller's element reflects any change
        /// to its power and boot fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
        }

        /// <summary>
        /// Members map to ints in order: LS is 0, VOR 1, NAV 2, ARC 3 and PLAN 4.
        /// </summary>
        enum MapMode
        {
            LS,
            VOR,
            NAV,
            ARC,
            PLAN
        }

        /// <summary>
        /// Update and Render take the same parameter list: handle, GameTime, RenderingContext, and
        /// width and height ints.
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
        /// The Rectangle is passed by value here, so edits to it inside the method do not reach the
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawVerticalDisplaySection(ref State state, RenderingContext rc, GameTime gameTime, Rectangle rectangle)
        {
        }

        /// <summary>
        /// Takes no State parameter, like the two reel helpers, so it can only use class-level
        /// fields and its own arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawBottomAttitudeSection(RenderingContext rc, GameTime gameTime, Rectangle attitudeBounds)
        {
        }

        /// <summary>
        /// bounds is a copy, unlike the ref Rectangle taken by DrawAttitudeIndicator and the other
        /// ref helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawAttitudeSection(ref State state, RenderingContext rc, GameTime gameTime, Rectangle bounds)
        {
        }

        /// <summary>
        /// fullScreenBounds comes by ref, so the Rectangle is not copied and any change to it is
        /// visible to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawTopPanel(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderHeadingIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle allBounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderVerticalSpeed(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAltimeter(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
        {
            
        }

        /// <summary>
        /// Receives the font as an int id, so callers choose among the static font fields. The
        /// value arrives as a double unit plus a float floating, with size and bounds for the
        /// number area.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
            
        }

        /// <summary>
        /// Same parameter list as RenderReelNumber minus the font, so the font it uses must come
        /// from class-level fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {
            
        }

        /// <summary>
        /// Takes the State by ref but the Rectangle by value, so changes to bounds stay local.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawHSISection(ref State state, RenderingContext rc, Rectangle bounds)
        {
        }

        /// <summary>
        /// Receives width and height ints instead of a Rectangle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderCompass(ref State state, RenderingContext rc, int width, int height)
        {
            
        }

        /// <summary>
        /// Takes only the handle, so it works from the handle and static fields alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }
    }
}
