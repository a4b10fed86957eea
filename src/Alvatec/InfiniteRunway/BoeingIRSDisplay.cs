/*
 * Draws two numeric readouts for each instrument handle: magnetic course on the left half and
 * ground speed in knots on the right, taken from the aircraft's course and groundspeed states.
 * Create registers the on and isbooted flags and resolves the power inputs. Update clears to
 * black, reads the flags and decides power via CheckPowerStatus. While powered, it resolves the
 * two aircraft handles once for all instances, then draws an all-eights pattern for the first 7
 * seconds and the live values after that. The aircraft handles are static and shared, and Destroy
 * of any instance resets them so the next powered Update looks them up again.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingIRSDisplay
    {
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; set; }
            public StateHandle[] InputAmpDrawHandle { get; set; }

            public float AmpDraw { get; set; }
            public float Voltage { get; set; }
        }

        static StringBuilder stringBuilder = new StringBuilder();

        private static int font6;
        private static State[] states = new State[2048];
        /// <summary>
        /// Shared by all instances; Invalid means the lookup has not happened since the last
        /// Destroy.
        /// </summary>
        private static StateHandle courseState = StateHandle.Invalid;
        private static StateHandle groundspeedState = StateHandle.Invalid;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (int inputIndex = 0; inputIndex < inputs.Length; inputIndex++)
            {
                var input = inputs[inputIndex];

                states[(int)handle].InputVoltageHandle[inputIndex] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[inputIndex] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister(states[(int)handle].Name + "/on");

            courseState = StateHandle.Invalid;
            groundspeedState = StateHandle.Invalid;
        }

        /// <summary>
        /// The instrument turns on when the highest input voltage is above 23. BootTime restarts at
        /// 0 only on the off-to-on transition, so the 7-second pattern replays after every power
        /// loss.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool isbooted = false;

            float maxVoltage = 0;
            for (int voltageIndex = 0; voltageIndex < state.InputVoltageHandle.Length; ++voltageIndex)
            {
                StateManager.GetValue(state.InputVoltageHandle[voltageIndex], out float voltage);
                maxVoltage = Math.Max(voltage, maxVoltage);
            }

            state.Voltage = maxVoltage;

            if (state.Voltage > 23f)
            {
                isbooted = true;
            }

            if (!isbooted)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2f;
            }

            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // The black fill comes before the power check, so an unpowered display shows a blank
            // panel.
            rc.DrawRectangle(0, 0, width, height, new Microsoft.Xna.Framework.Color(0, 0, 0), Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);

            // Fetched on every call rather than cached behind a zero check.
            font6 = rc.GetFont("alarm clock.ttf", 12);

            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;

                StateManager.SetValue(state.IsBootedState, state.IsBooted);

                return;
            }

            // Only courseState is tested, and both handles are fetched together.
            if (courseState == StateHandle.Invalid)
            {
                courseState = StateManager.GetHandle("aircraft/0/course");
                groundspeedState = StateManager.GetHandle("aircraft/0/groundspeed");
            }

            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

            float course = 0;
            float groundSpeed = 0;

            // If the course state is not found, nothing is drawn beyond the black panel.
            if (courseState != StateHandle.Invalid)
            {
                StateManager.GetValue(courseState, out course);
                // The stored course is converted from radians to degrees before FlightSimUtils
                // turns it into a magnetic heading.
                course = (float)FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(course));

                StateManager.GetValue(groundspeedState, out groundSpeed);
                groundSpeed = (float)(FlightSimUtils.ConvertMetersPerSecToKnots(groundSpeed));

                // The halves use integer division, so with an odd width the last pixel column lies
                // outside both boxes; for width 101 the boxes cover columns 0 to 49 and 50 to 99.
                var leftBox = new Rectangle(0, 0, width / 2, height);
                var rightBox = new Rectangle(width / 2, 0, width / 2, height);

                // While BootTime is below 7 seconds, both halves show the 888888 pattern; from 7
                // seconds on, the live values are shown.
                if (state.BootTime < 7.0)
                {
                    rc.DrawString("888888", leftBox.X, leftBox.Y, leftBox.Width, leftBox.Height, font6, Microsoft.Xna.Framework.Color.Orange, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                    rc.DrawString("888888", rightBox.X, rightBox.Y, rightBox.Width, rightBox.Height, font6, Microsoft.Xna.Framework.Color.Orange, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                }
                else if (state.BootTime < 1.0)
                {
                    rc.DrawString("------", leftBox.X, leftBox.Y, leftBox.Width, leftBox.Height, font6, Microsoft.Xna.Framework.Color.Orange, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                    rc.DrawString("------", rightBox.X, rightBox.Y, rightBox.Width, rightBox.Height, font6, Microsoft.Xna.Framework.Color.Orange, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                }
                else
                {
                    stringBuilder.Clear();
                    // The long cast truncates toward zero, so a course of 271.8 becomes 271.
                    stringBuilder.AppendDecimal((long)course, 3);
                    // Both values are right-aligned within their half, so their last digits stay
                    // at the same position as values change.
                    rc.DrawString(stringBuilder, leftBox.X, leftBox.Y, leftBox.Width, leftBox.Height, font6, Microsoft.Xna.Framework.Color.Orange, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

                    stringBuilder.Clear();
                    stringBuilder.AppendDecimal((long)groundSpeed, 0);
                    rc.DrawString(stringBuilder, rightBox.X, rightBox.Y, rightBox.Width, rightBox.Height, font6, Microsoft.Xna.Framework.Color.Orange, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                }
            }
        }
    }
}
