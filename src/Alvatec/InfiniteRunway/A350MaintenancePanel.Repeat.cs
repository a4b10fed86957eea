/*
 * Keeps a panel instrument in a static class whose Create, Update and Destroy methods each take an
 * InstrumentHandle. The data they work on sits in static fields: a State array, six font ids, a
 * StringBuilder, an altitude handle, an items array with two int coordinates, a bar position and a
 * Stopwatch. CheckPowerStatus works on one State by ref so its changes reach the caller's record.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Text;
using InputLabel = Alvatec.InfiniteRunway.InstrumentLabels.InputLabel;

namespace Alvatec.InfiniteRunway
{
    public static class A350MaintenancePanel
    {
        /// <summary>
        /// Declared at class level, so this single handle is shared by every instance instead of
        /// being stored in State.
        /// </summary>
        private static StateHandle altitudeState;
        /// <summary>
        /// Value type, so copies taken out of states do not write back. The set-only members accept
        /// values that only the struct itself can read.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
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

        static State[] states;
        static StringBuilder stringBuilder;
        static int fontB6128;
        static int fontB61211;
        static int fontB61212;
        static int fontB61216;
        static int fontRenleLix12;
        static int fontDejaVuSansCondensedBold10;
        /// <summary>
        /// Static like the other fields, so these positions and the items array are common to every
        /// instance of the panel.
        /// </summary>
        private static int itemsX;
        private static int itemsY;
        private static int[] items;
        private static int barPosition;
        /// <summary>
        /// A System.Diagnostics.Stopwatch measures elapsed wall-clock time separately from
        /// GameTime. As a static field, it is one timer for the whole class.
        /// </summary>
        private static Stopwatch watch;

        /// <summary>
        /// No statements here, so every static field keeps its default (null or 0) until first
        /// assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350MaintenancePanel()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// The State comes in by ref, so updates to its power and boot fields land in the caller's
        /// array element or variable.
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
        public static void Destroy(InstrumentHandle handle)
        {
        }
    }
}
