/*
 * Runs an instrument as a static class whose Create, Update, Render and Destroy methods each take
 * an InstrumentHandle. Shared data is limited to static fields: a StringBuilder, eleven font ids
 * and the State array. Each State carries its own name, on and booted flags with their handles, a
 * boot time, and set-only power values. CheckPowerStatus updates one State through a ref
 * parameter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using System.Runtime.CompilerServices;
using System.Text;
using IFConfigHandle = Alvatec.RenleLix.Atc.ConfigHandle;
using InputLabel = Alvatec.InfiniteRunway.InstrumentLabels.InputLabel;

namespace Alvatec.InfiniteRunway
{
    public static class A350OIS
    {
        /// <summary>
        /// One builder for the whole class, shared by every instance and call.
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
        /// Being a struct, a State read out of states is a copy. Edits must go through the array
        /// element or a ref parameter to persist.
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
            /// Set-only properties: the handle arrays and the two floats can be written from
            /// outside but only read inside the struct.
            /// </summary>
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

        /// <summary>
        /// Holds State values inline, so the array owns the records themselves rather than
        /// references to them.
        /// </summary>
        static State[] states;

        /// <summary>
        /// Without statements, the static fields start as null for references and 0 for the font
        /// ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350OIS()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// Passing by ref means changes to IsOn, IsBooted or BootTime affect the caller's State
        /// directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CheckPowerStatus(ref State state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {

        }

        /// <summary>
        /// Render takes the same parameters as Update, including the RenderingContext and the width
        /// and height ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }
    }
}
