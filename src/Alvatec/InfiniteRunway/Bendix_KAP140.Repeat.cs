/*
 * Declares a static instrument type driven through Create, Destroy and Update, each taking an
 * InstrumentHandle. Update also receives a RenderingContext and a pixel width and height. Values
 * shared by every instance sit in static fields: nine StateHandle fields, the integer fields and
 * the string builders. Values kept per instance sit in the State structs of the states array.
 * CheckPowerStatus works on one of those structs by reference.
 */
using System.Text;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Bendix_KAP140 {
        private static StringBuilder stringBuilder;

        /// <summary>
        /// These nine StateHandle fields are static, so every instance of this instrument sees the
        /// same handles.
        /// </summary>
        private static StateHandle autopilotAltitudeTargetState;
        private static StateHandle autopilotHeadingTargetState;
        private static StateHandle autopilotHeadingOnState;
        private static StateHandle autopilotAltitudeOnState;
        private static StateHandle autopilotOnState;
        private static StateHandle autopilotSpeedTargetState;
        private static StateHandle autopilotSpeedOnState;
        private static StateHandle autopilotSpeedModeState;
        private static StateHandle altitudeState;

        private static int lcd;
        private static int textFont;
        private static int textFont6;

        private static State[] states;
        /// <summary>
        /// An array of builders, declared apart from the single static stringBuilder above.
        /// </summary>
        private static StringBuilder[] builders;

        public static void Create(InstrumentHandle handle, string name, string[] inputs) { }

        public static void Destroy(InstrumentHandle handle) { }

        /// <summary>
        /// Takes State by ref, so writes reach the caller's variable, such as states[i] itself,
        /// rather than a copy.
        /// </summary>
        private static void CheckPowerStatus(ref State state) { }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height) { }

        /// <summary>
        /// The explicit static constructor runs once, before the first access to any static member.
        /// </summary>
        static Bendix_KAP140() { }

        private struct State {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public int Page;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle PageState;
            /// <summary>
            /// Auto-properties with internal set; assigning them on states[i] changes the stored
            /// element, while assigning them on a local copy does not.
            /// </summary>
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw;
            public float Voltage;
            public bool IsBooted;
            internal bool EnableAlert;
            internal bool EnablePitch;
            internal bool EnableNAVARM;
            internal bool EnableALTARM;
            internal bool EnableHPA;
            internal bool EnableInHg;
            internal bool EnableFPM;
            internal bool EnableFeet;
            internal bool EnableAP;
        }
    }
}
