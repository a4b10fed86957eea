/*
 * Declares the A350Hud instrument as a static class: static StateHandle fields for air data,
 * flight plan, fuel, autopilot, GPS, NAV1 and wind, font values, a degrees array, and
 * per-instrument State records. Create, Update and Destroy are the public entry points keyed by an
 * InstrumentHandle. Update is the one method here that receives GameTime, a RenderingContext and a
 * pixel size each time it is called. CheckPowerStatus works on a State by ref. DrawWindInformation
 * and DrawAttitude take only the context, time and a bounds Rectangle by ref.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class A350Hud
    {
        /// <summary>
        /// Static handles, shared by every instrument this class creates.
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
        /// Value type: changes must go through the array element or a ref, since copies do not
        /// write back.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            StateHandle[] inputVoltageHandle;
            StateHandle[] inputAmpDrawHandle;
            float ampDraw;
            float voltage;
            /// <summary>
            /// Private, with only the write-only Extended property below to assign it from outside
            /// the struct.
            /// </summary>
            StateHandle extended;

            /// <summary>
            /// Write-only properties: each has a setter and no getter.
            /// </summary>
            public StateHandle[] InputVoltageHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public StateHandle[] InputAmpDrawHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public float AmpDraw { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public float Voltage { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public StateHandle Extended { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        }

        static State[] states;

        /// <summary>
        /// Shared scratch buffer starting at 10 characters of capacity and growing as needed.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder(10);

        /// <summary>
        /// Off is 0, Booting 1, On 2 by declaration order.
        /// </summary>
        enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// Plain int font values, each 0 until assigned.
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

        static int fontRenleLix12;
        static int fontDejaVuSansCondensedBold10;

        /// <summary>
        /// Null until assigned.
        /// </summary>
        static float[] degrees;

        /// <summary>
        /// Runs once before the type is first used. Declaring it explicitly fixes when the
        /// stringBuilder initializer runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350Hud() {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// Takes the State by ref, so changes reach the caller's record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
        }

        /// <summary>
        /// The one per-frame entry point declared here. It receives both the frame time and the
        /// rendering context with a width and height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        /// <summary>
        /// Takes no State argument. Its bounds Rectangle is passed by ref, so any change to it is
        /// seen by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawWindInformation(RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        /// <summary>
        /// Same signature as DrawWindInformation: context, frame time and a bounds Rectangle by
        /// ref, with no State.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawAttitude(RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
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
