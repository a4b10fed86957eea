/*
 * Draws a gear and brakes annunciator whose legends depend on power, a short boot period and two
 * simulator values. Update clears the area, resolves the gear state and lever handles once into
 * static fields shared by every instance, then loads the power flags, runs CheckPowerStatus and
 * writes the on flag back. When powered it adds frame time to BootTime; for the first 7 seconds
 * every legend is drawn, after which the gear state and lever value choose which ones show.
 * Destroy resets the cached handles so the next Update looks them up again.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using static Alvatec.InfiniteRunway.InstrumentUtils;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing757LandingGearPanel
    {
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Resolved lazily in Update and shared by all instances, unlike the per-handle entries in
        /// states.
        /// </summary>
        private static StateHandle landingGearState = StateHandle.Invalid;
        private static StateHandle landingGearLeverState = StateHandle.Invalid;

        private static State[] states = new State[2048];

        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }

        private static int font6;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                var inputname = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(inputname + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(inputname + "/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister(states[(int)handle].Name + "/on");
            landingGearState = StateHandle.Invalid;
            landingGearLeverState = StateHandle.Invalid;
        }

        ///<summary>
        /// Determines if an item has power, and whether it is on or off.
        ///</summary>
        private static void CheckPowerStatus(ref State state)
        {
            var powered = false;

            var voltage = 0f;
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float inputvoltage);
                voltage = Math.Max(inputvoltage, voltage);
            }

            state.Voltage = voltage;

            if (state.Voltage > 23)
            {
                powered = true;
            }

            if (powered == false)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                if (state.IsOn == false)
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
            // The background is drawn before the power check, so an unpowered panel shows it and
            // nothing else.
            rc.DrawRectangle(0, 0, width, height, new Color(0, 0, 0), Color.Transparent, 1, 0f, 0f, 0f, 0f);

            font6 = rc.GetFont("Consolas", 10);

            // Only the gear state handle gates this lookup; the lever handle is fetched in the
            // same pass and not retried on its own.
            if (landingGearState == StateHandle.Invalid)
            {
                landingGearState = StateManager.GetHandle("aircraft/0/systems/landing_gear/state");
                landingGearLeverState = StateManager.GetHandle("aircraft/0/systems/landing_gear/lever_state");
            }

            ref var state = ref states[(int)handle];

            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);
            StateManager.SetValue(state.IsOnState, state.IsOn);

            if (states[(int)handle].IsOn == false)
            {
                state.IsBooted = false;
                state.BootTime = 0f;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            // BootTime is set to 0 whenever the panel is off or freshly powered, so this counts
            // seconds since power-up. At 60 frames per second, booting ends after 420 frames.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

            var booting = state.BootTime < 7d;

            var title1area = new Rectangle(86, 0, 40, 82);
            var title2area = new Rectangle(233, 0, 40, 82);

            var leftarea = new Rectangle(0, 43, 82, 40);
            var nosearea = new Rectangle(138, 43, 82, 40);
            var leftarea2 = new Rectangle(97, 88, 82, 40);
            var rightarea = new Rectangle(181, 88, 82, 40);

            // Defaults when a handle is missing: 0 is cast to GearState and the lever reads false.
            var gearstatus_value = 0;
            var leverstatus_value = false;

            if (landingGearState != StateHandle.Invalid)
            {
                StateManager.GetValue(landingGearState, out gearstatus_value);
            }

            var leverstatus_type = StateManager.GetStateType(landingGearLeverState);

            if (landingGearLeverState != StateHandle.Invalid)
            {
                StateManager.GetValue(landingGearLeverState, out leverstatus_value);
            }

            // The stored integer is cast straight to the enum, so the simulator's numbering has to
            // match GearState.
            var gearstatus = (GearState)gearstatus_value;

            // BRAKES shows only during the boot period and never afterwards.
            if (booting)
            {
                rc.DrawString("BRAKES", leftarea.X, leftarea.Y, leftarea.Width, leftarea.Height, font6, Color.Orange, TextFormatFlags.Right | TextFormatFlags.Top);
            }

            // GEAR and DOORS show when the gear is not Up with the lever false, or not Down with
            // the lever true. Traced: Down with false shows them, Up with true shows them, and Up
            // with false or Down with true hides them. Any other gear state shows them whichever
            // way the lever is.
            if ((gearstatus != GearState.Up && leverstatus_value == false) ||
                (gearstatus == GearState.Down ? false : leverstatus_value == true) ||
                booting)
            {
                // The newlines put one letter per line, so each word stands vertically in a
                // 40-pixel-wide strip.
                rc.DrawString("G\nE\nA\nR", title2area.X, title2area.Y, title2area.Width, title2area.Height, font6, Color.Orange, TextFormatFlags.Right | TextFormatFlags.Top);
                rc.DrawString("D\nO\nO\nR\nS", title1area.X, title1area.Y, title1area.Width, title1area.Height, font6, Color.Orange, TextFormatFlags.Right | TextFormatFlags.Top);
            }

            // The three green legends need the gear Down or the boot period.
            if (gearstatus == GearState.Down || booting)
            {
                rc.DrawString("NOSE", nosearea.X, nosearea.Y, nosearea.Width, nosearea.Height, font6, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.Top);
                rc.DrawString("LEFT", leftarea2.X, leftarea2.Y, leftarea2.Width, leftarea2.Height, font6, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.Top);
                rc.DrawString("RIGHT", rightarea.X, rightarea.Y, rightarea.Width, rightarea.Height, font6, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.Top);
            }
        }
    }
}
