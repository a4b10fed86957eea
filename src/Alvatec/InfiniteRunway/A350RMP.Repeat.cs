/*
 * Runs an instrument as a static class whose Create, Update, Render and Destroy methods each take
 * an InstrumentHandle. Three frequency and transponder handles, the State array, a StringBuilder
 * and six font ids are all static and shared by every instance. Render's helpers split the screen
 * into left, center and right areas plus a transponder section, each given a RenderingContext and
 * a Rectangle by value. CheckPowerStatus updates one State through a ref parameter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Runtime.CompilerServices;
using System.Text;
using InputLabel = Alvatec.InfiniteRunway.InstrumentLabels.InputLabel;

namespace Alvatec.InfiniteRunway
{
    public static class A350RMP
    {
        /// <summary>
        /// Class-level handles shared by every instance instead of being stored per State.
        /// </summary>
        private static StateHandle com1FrequencyState;
        private static StateHandle com2FrequencyState;
        private static StateHandle transponderState;
        /// <summary>
        /// A struct, so a State pulled from states is a copy. Changes persist only through the
        /// array element or a ref parameter.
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
            /// Expression-bodied setters with no getters. Outside code can store these values, but
            /// only the struct can read the private fields.
            /// </summary>
            internal StateHandle[] InputVoltageHandle { [MethodImpl(MethodImplOptions.NoInlining)] set => inputVoltageHandle = value; }
            internal StateHandle[] InputAmpDrawHandle { [MethodImpl(MethodImplOptions.NoInlining)] set => inputAmpDrawHandle = value; }
            internal float AmpDraw { [MethodImpl(MethodImplOptions.NoInlining)] set => ampDraw = value; }
            internal float Voltage { [MethodImpl(MethodImplOptions.NoInlining)] set => voltage = value; }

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

        /// <summary>
        /// Stores each State inline as a value, not as a reference.
        /// </summary>
        static State[] states;
        static StringBuilder stringBuilder;
        /// <summary>
        /// Font ids held as ints at class level, shared by all instances.
        /// </summary>
        static int fontB6128;
        static int fontB61211;
        static int fontB61212;
        static int fontB61216;
        static int fontRenleLix12;
        static int fontDejaVuSansCondensedBold10;

        /// <summary>
        /// No statements, so the fields begin at their defaults: null for references and 0 for the
        /// font ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350RMP()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// The ref parameter makes any change to the power and boot fields land in the caller's
        /// State.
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
        /// The StateHandle? parameter is nullable, so callers may pass null as well as one of the
        /// frequency handles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawLeftArea(RenderingContext rc, Rectangle leftArea, StateHandle? comFrequency)
        {
        }

        /// <summary>
        /// active is optional, so calls that leave it out pass false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawCenterArea(RenderingContext rc, Rectangle centerArea, string label, bool active = false)
        {
        }

        /// <summary>
        /// Both the nullable handle and the selectedForModification flag must be given on every
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawRightArea(RenderingContext rc, Rectangle rightArea, StateHandle? comFrequency, bool selectedForModification)
        {
        }

        /// <summary>
        /// Takes no StateHandle parameter, so any handle it needs must come from the static fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawTransponder(RenderingContext rc, Rectangle sectionBounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }
    }
}
