/*
 * Declares the A350BackupAttitude instrument: static StateHandle fields for flight data, speed
 * limits and autopilot, a shared mask texture, public font values, and an array of per-instrument
 * State records. The public Create, Update, Render and Destroy methods take an InstrumentHandle,
 * and Update and Render also take GameTime, a RenderingContext and a size. The private helpers
 * split the display into attitude, heading, airspeed and altimeter parts. Each of them takes the
 * State by ref, so they all see and change the same record. The two reel helpers take drawing
 * parameters only, with no State.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Not declared static and it has a public constructor, so it can be instantiated. Every field
    /// and method shown is static, though, so an instance carries no data of its own.
    /// </summary>
    public class A350BackupAttitude
    {
        /// <summary>
        /// Shared buffer with an initial capacity of 4 characters; it grows when a longer string is
        /// built.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder(4);
        /// <summary>
        /// A single static texture shared by all instruments; as a static reference it is null
        /// until assigned.
        /// </summary>
        static Texture2D attitudeMask;

        /// <summary>
        /// Static handles, so one set is shared by every State in states.
        /// </summary>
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

        /// <summary>
        /// Speed-limit handles; the names are kept as they stand.
        /// </summary>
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

        static StateHandle autopilotAltitudeTargetState;
        static StateHandle autopilotHeadingTargetState;
        static StateHandle autopilotHeadingOnState;
        static StateHandle autopilotAltitudeOnState;
        static StateHandle autopilotOnState;
        static StateHandle autopilotSpeedTargetState;
        static StateHandle autopilotSpeedModeState;
        static StateHandle autopilotSpeedOnState;
        static StateHandle autopilotNavOnState;

        /// <summary>
        /// Public static, so code outside this class can read and overwrite these values. Like any
        /// static int, each is 0 until assigned.
        /// </summary>
        public static int AirbusFont6;
        public static int AirbusFont7;
        public static int AirbusFont8;
        public static int AirbusFont10;
        public static int AirbusFont11;
        public static int AirbusFont12;
        public static int AirbusFont13;
        public static int AirbusFont14;
        public static int AirbusFont16;
        public static int AirbusFont18;
        public static int AirbusFont22;

        /// <summary>
        /// Value type, so a copy read from states does not write back. The helpers below take it by
        /// ref to act on the caller's record.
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
            /// Write-only properties: each has a setter and no getter, so callers can assign them
            /// but cannot read them back through the property.
            /// </summary>
            public StateHandle[] InputVoltageHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public StateHandle[] InputAmpDrawHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public float AmpDraw { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public float Voltage { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        }

        static State[] states;
        /// <summary>
        /// Null until assigned, as with any static array reference.
        /// </summary>
        static float[] degrees;

        /// <summary>
        /// Runs once before the type is first used. Its explicit presence also fixes the field
        /// initializers to run at that moment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350BackupAttitude()
        {
        }

        /// <summary>
        /// A public parameterless constructor; it sets no static state, since instances hold
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public A350BackupAttitude()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }

        /// <summary>
        /// Update and Render share one signature, so a host can call either with the same handle,
        /// frame time, context and pixel size.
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
        /// Takes the State by ref, so updates to IsOn, IsBooted or BootTime go into the caller's
        /// record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
        }

        /// <summary>
        /// Gets the full width and height rather than a Rectangle, along with the frame time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawDisplay(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
        {
        }

        /// <summary>
        /// Unlike the other indicator helpers, it receives its area as a Rectangle by ref, so any
        /// adjustment it makes reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderHeadingIndicator(ref State state, RenderingContext rc, GameTime gameTime)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderAirspeedIndicator(ref State state, RenderingContext rc, GameTime gameTime)
        {
        }

        /// <summary>
        /// Takes no GameTime, unlike the heading and airspeed helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderAltimeter(ref State state, RenderingContext rc)
        {
        }

        /// <summary>
        /// Both reel helpers take the same values, and the Vector2 size and Rectangle bounds are
        /// passed as copies. This one has no font parameter, while RenderReelNumber adds an int
        /// font, so the caller chooses the font there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds,
                                             bool reelStart)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds,
                                     bool reelStart, int font)
        {
        }
    }
}
