/*
 * Declares the static data of a flight instrument built on the XNA framework: StateHandle fields
 * for flight values such as bank, pitch, airspeed, altitude, position and time, int font
 * identifiers, two reusable StringBuilder buffers, and an array of per-instance State records. The
 * public Create, Destroy, Update and Render methods receive an InstrumentHandle. Update and Render
 * also take the XNA GameTime, a RenderingContext and the pixel width and height, and the private
 * drawing helpers take that context and size or reel parameters. Every field is static, so all
 * instances of the instrument share the same handles, fonts and buffers.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Runtime.CompilerServices;
using Alvatec.Framework;
using Alvatec.Content;
using Microsoft.Xna.Framework.Input;
using Alvatec.Module.Glassless3DView.InstrumentPanel;

namespace Alvatec.InfiniteRunway
{
    public static class Garmin796
    {
        #region Static Get / Set attributes

        /// <summary>
        /// A single buffer for the whole class, so anything one call leaves in it is still there
        /// for the next caller unless that caller clears it.
        /// </summary>
        static StringBuilder stringBuilder;
        /// <summary>
        /// Handles are held at class level rather than in State, so every instrument instance reads
        /// these flight values through the same handles.
        /// </summary>
        static StateHandle bankState;
        static StateHandle pitchState;
        static StateHandle airspeedState;
        static StateHandle courseState;
        static StateHandle groundspeedState;
        
        static StateHandle altitudeState;
        static StateHandle verticalSpeedState;
        static StateHandle turnRateState;
        static StateHandle headingState;
        static StateHandle latitudeState;
        static StateHandle longitudeState;
        static StateHandle zuluTimeState;

        #endregion

        #region State attributes

        /// <summary>
        /// A value type: an element copied out of states is independent of the array.
        /// CheckPowerStatus takes it by ref for that reason, so its changes land in the caller's
        /// storage.
        /// </summary>
        struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            /// <summary>
            /// These auto-properties have internal setters, so code in this assembly can replace
            /// the arrays while other assemblies can only read them.
            /// </summary>
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }

        /// <summary>
        /// Starts with zero elements, so no index is valid in it until a larger array replaces it.
        /// </summary>
        static State[] states = new State[] { };

        #endregion

        #region Font attributes

        /// <summary>
        /// Fonts are kept as int identifiers rather than font objects, and they are passed around
        /// that way, as in RenderReelNumber's font parameter.
        /// </summary>
        static int font9;
        static int font6;
        static int font7;
        static int font8;
        static int font10;
        static int font11;
        static int font12;
        static int font13;
        static int font14;
        
        /// <summary>
        /// Twelve angles in 30-degree steps: 12 × 30 = 360, so the list covers one full turn and
        /// ends at 360 instead of starting at 0.
        /// </summary>
        static float[] degrees = { 30f, 60f, 90f, 120f, 150f, 180f, 210f, 240f, 270f, 300f, 330f, 360f };
        /// <summary>
        /// A second buffer kept apart from stringBuilder, so reel text can be built without
        /// overwriting what the main buffer holds.
        /// </summary>
        static StringBuilder reelNumberStringBuilder;

        #endregion

        #region On-load/Destroy functions

        /// <summary>
        /// NoInlining stops the JIT from folding this method into its callers, so it always runs in
        /// its own stack frame. Every method in the class carries the same attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
            
        }

        #endregion

        #region Check power status

        /// <summary>
        /// Takes the State by ref, so any field it sets is written into the caller's element rather
        /// than into a temporary copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
            
        }

        #endregion

        #region Update functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            
        }

        #endregion

        #region Draw functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            
        }
        #region Attitude

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AttituReference(RenderingContext rc, int width, int height)
        {
            
        }

        #endregion

        #region Header
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderHeader(RenderingContext rc, int width, int height)
        {
            
        }

        #endregion

        #region Altimeter

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAltimeter(RenderingContext rc, int width, int height)
        {
            
        }

        #endregion

        #region Airspeed

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderAirspeed(RenderingContext rc, int width, int height)
        {
            
        }

        #endregion

        #region AttitudeIndicator

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawAttitudeIndicator(RenderingContext rc, int width, int height)
        {
            
        }

        #endregion

        #region Heading

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderHeadingIndicator(RenderingContext rc, int width, int height)
        {
            
        }

        #endregion

        #region Renders the reel numbers

        /// <summary>
        /// The font argument is one of the int identifiers held in the font fields. The altitude
        /// variant below has the same parameters except this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
        {
            
        }

        #endregion

        #region Renders the reel numbers for altitude

        /// <summary>
        /// Has no font parameter, so a caller cannot choose the font for the altitude reel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
        {

        }

        #endregion
        #endregion
    }
}
