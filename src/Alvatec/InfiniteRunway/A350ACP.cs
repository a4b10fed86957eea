/*
 * Declares, in a static class, what the A350ACP instrument keeps between calls: static StateHandle
 * fields for autopilot targets and modes, an array of per-instrument State records, a shared
 * StringBuilder and font values. Create takes an InstrumentHandle, a name and a string array of
 * inputs. Update and Render take the same handle with a GameTime, a RenderingContext and a width
 * and height, and Destroy takes only the handle. CheckPowerStatus gets a State by reference, so it
 * works on the caller's record, while the four Draw helpers each get their own copy of a State.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class A350ACP
    {
        /// <summary>
        /// These handles are static, so one set is shared by every instrument this class serves
        /// rather than held per State record.
        /// </summary>
        static StateHandle autopilotAltitudeTargetState;
        static StateHandle autopilotHeadingTargetState;
        static StateHandle autopilotHeadingOnState;
        static StateHandle autopilotAltitudeOnState;
        static StateHandle autopilotOnState;
        static StateHandle autopilotSpeedTargetState, autopilotSpeedOnState, autopilotSpeedModeState;

        static StateHandle autopilotVSOnState, autopilotVSTargetState;

        /// <summary>
        /// One State per instrument. Because State is a struct, a change must be made through the
        /// array element itself (by index or by ref). A copy taken out of the array does not write
        /// back.
        /// </summary>
        static State[] states;

        /// <summary>
        /// Value type: assigning it or passing it by value copies every field. Passing it by ref,
        /// as CheckPowerStatus does, is the way to change the record the caller holds.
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
            /// Private, so only code inside the struct can read these four fields.
            /// </summary>
            StateHandle[] inputVoltageHandle;
            StateHandle[] inputAmpDrawHandle;
            float ampDraw;
            float voltage;

            public StateHandle AutopilotSectionState;
            public int AutopilotSection;

            /// <summary>
            /// Write-only properties: each has a setter and no getter. NoInlining stops the JIT
            /// from inlining the setter into its callers.
            /// </summary>
            public StateHandle[] InputVoltageHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public StateHandle[] InputAmpDrawHandle { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public float AmpDraw { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
            public float Voltage { [MethodImpl(MethodImplOptions.NoInlining)] set { } }
        }

        /// <summary>
        /// Shared scratch buffer with an initial capacity of 12 characters; a StringBuilder grows
        /// past that on demand. Being static, the same instance is reused across all instruments.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder(12);

        /// <summary>
        /// Underlying values follow declaration order: Off is 0, Booting 1, On 2.
        /// </summary>
        enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// SpeedHdg is 0 and AltVs is 1.
        /// </summary>
        enum Section
        {
            SpeedHdg,
            AltVs
        }

        /// <summary>
        /// Fonts are held as plain ints; as static fields they read 0 until assigned.
        /// </summary>
        static int fontB61216;
        static int fontRenleLix12;
        static int fontLcd;
        static int fontLcdSmall;

        /// <summary>
        /// The runtime runs the static constructor once, before the type is first used. Because it
        /// is declared explicitly, the stringBuilder initializer also runs at that moment rather
        /// than at an earlier time the runtime picks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static A350ACP()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
        }

        /// <summary>
        /// Takes the record by ref, so any change to IsOn, IsBooted or BootTime lands in the
        /// caller's State, for example an element of states.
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
        /// The Draw helpers share one shape. The Rectangle struct is passed by ref, so it is not
        /// copied and any change to it reaches the caller. The State is passed by value, so changes
        /// to it stay local.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawLeftModeLabel(RenderingContext rc, ref Rectangle bounds, State state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawRightModeLabel(RenderingContext rc, ref Rectangle bounds, State state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawLeftValue(RenderingContext rc, ref Rectangle bounds, State state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DrawRightValue(RenderingContext rc, ref Rectangle bounds, State state)
        {
        }

        /// <summary>
        /// Receives only the handle, with no GameTime or RenderingContext.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {
        }
    }
}
