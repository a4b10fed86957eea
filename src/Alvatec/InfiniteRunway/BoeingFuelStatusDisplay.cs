/*
 * Draws a fuel quantity readout whose tank is chosen by a per-instance "/tank_index" state that
 * Create registers at 0. Update loads the power flags, runs CheckPowerStatus and writes the on
 * flag back. When powered, it draws the background, resolves the total and per-tank fuel handles
 * once into static fields shared by every instance, and reads the selected tank. The main box
 * shows that tank's fuel in thousands, while the lower box shows a fixed temperature row for index
 * 0, total fuel for 1 and a units legend for 2. Destroy swaps in fresh Invalid handles, so the
 * next powered Update looks them up again.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using static Alvatec.InfiniteRunway.InstrumentUtils;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingFuelStatusDisplay
    {
        private static StringBuilder stringBuilder = new StringBuilder();

        private static State[] states = new State[2048];

        private static StateHandle totalFuelRemainingState = StateHandle.Invalid;
        /// <summary>
        /// Three slots, one per tank path ending in 0, 1 or 2. Both the lookup loop and the index
        /// bounds check use this length.
        /// </summary>
        private static StateHandle[] fuelTankRemainingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };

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
            /// <summary>
            /// Per-instance tank selector that Create registers as name plus "/tank_index".
            /// </summary>
            public StateHandle TankIndexState { get; internal set; }
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
            states[(int)handle].TankIndexState = StateManager.Register<int>(name + "/tank_index", 0);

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
            fuelTankRemainingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
            totalFuelRemainingState = StateHandle.Invalid;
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
            ref var state = ref states[(int)handle];

            // Both fonts are fetched every frame, before the power check.
            var font = rc.GetFont("alarm clock.ttf", 24);
            var smallerfont = rc.GetFont("SegoeWP", 8);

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

            rc.DrawRectangle(0, 0, width, height, new Color(16, 16, 16), Color.Transparent, 1, 0f, 0f, 0f, 0f);

            // Without a tank index, only the background is drawn.
            if (state.TankIndexState == StateHandle.Invalid)
            {
                return;
            }

            // Lazily obtain fuel tank level stuff since it might not exist on system construction.
            if (totalFuelRemainingState == StateHandle.Invalid)
            {
                // Only the total handle gates this block; the three tank handles are fetched in
                // the same pass.
                totalFuelRemainingState = StateManager.GetHandle("aircraft/0/systems/fuel/fuel_remaining");
                var basefuel = "aircraft/0/systems/fuel/tank/";
                for (var i = 0; i < fuelTankRemainingState.Length; i++)
                {
                    var fueltank = basefuel + i.ToString();
                    fuelTankRemainingState[i] = StateManager.GetHandle(fueltank + "/fuel_remaining");
                }
            }

            // Any writer of this state can change the selected tank between frames; values outside
            // 0 to 2 are tolerated below.
            StateManager.GetValue(state.TankIndexState, out int tankidx);

            var title = new Rectangle(0, 0, width, 15);
            var mainbox = new Rectangle(0, 15, width, 60);
            var lowerbox = new Rectangle(0, 75, width, height - 75);

            // Any index other than 1 or 2 keeps the label L, including out-of-range values such as
            // 5 or -1.
            var tankname = "L";

            if (tankidx == 0)
            {
                tankname = "L";
            }
            else if (tankidx == 1)
            {
                tankname = "R";
            }
            else if (tankidx == 2)
            {
                tankname = "C";
            }

            var remainingFuel = 0f;
            // The bounds and handle checks stop an out-of-range index or an unresolved tank from
            // indexing past the array. In that case remainingFuel stays 0 and the readout shows
            // zero.
            if (tankidx >= 0 && tankidx < fuelTankRemainingState.Length && fuelTankRemainingState[tankidx] != StateHandle.Invalid)
            {
                StateManager.GetValue(fuelTankRemainingState[tankidx], out remainingFuel);
            }

            var totalFuel = 0f;
            if (totalFuelRemainingState != StateHandle.Invalid)
            {
                StateManager.GetValue(totalFuelRemainingState, out totalFuel);
            }

            rc.DrawString(tankname, title.X, title.Y, title.Width, title.Height, smallerfont, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.Top);

            stringBuilder.Clear();
            // Kilograms go through ConvertKgsToLbs and are divided by 1000 to give a readout in
            // thousands with one fractional digit. If the conversion returns 12345, the value
            // passed on is 12.345.
            stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertKgsToLbs(remainingFuel) / 1000, 1);
            rc.DrawString(stringBuilder, mainbox.X, mainbox.Y, mainbox.Width, mainbox.Height, font, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.Top);
            // The LB legend is offset 10 pixels right and centered in the same box as the number.
            rc.DrawString("LB", mainbox.X + 10, mainbox.Y, mainbox.Width, mainbox.Height, smallerfont, Color.LightGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // For an index outside 0 to 2 the lower box stays empty.
            if (tankidx == 0)
            {
                // Tank 0 draws fixed dashes beside the TEMP C legend; no temperature state is
                // read.
                rc.DrawString("--", lowerbox.X, lowerbox.Y, lowerbox.Width, lowerbox.Height, font, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.Top);
                rc.DrawString("TEMP C", lowerbox.X + 10, lowerbox.Y, lowerbox.Width, lowerbox.Height, smallerfont, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }
            else if (tankidx == 1)
            {
                stringBuilder.Clear();
                // Total fuel uses the same kilogram-to-thousands scaling as the main box.
                stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertKgsToLbs(totalFuel) / 1000, 1);
                rc.DrawString(stringBuilder, lowerbox.X, lowerbox.Y, lowerbox.Width, lowerbox.Height, font, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.Top);
                rc.DrawString("TOTAL", lowerbox.X + 10, lowerbox.Y, lowerbox.Width, lowerbox.Height, smallerfont, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }
            else if (tankidx == 2)
            {
                rc.DrawString("FUEL QTY\nx1000", lowerbox.X + 10, lowerbox.Y, lowerbox.Width, lowerbox.Height, smallerfont, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.Top);
            }
        }
    }
}
