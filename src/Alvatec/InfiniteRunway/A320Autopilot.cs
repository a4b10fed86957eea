/*
 * Drives an A320 autopilot panel from static state: four power units and the panel's autopilot
 * targets, all read through the shared state store. Create names the units, binds their switch,
 * voltage and current handles (falling back to the global electrical readings) and binds the
 * target handles, so it must run before Update or Render. Update checks each unit's power. Render
 * draws the title lights, the target values and the NAV light, and on the way it stores each
 * unit's latest voltage and current and checks power again.
 */
using System;
using System.Text;
using System.Linq;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public static class A320Autopilot
    {
        enum Status
        {
            Off = 0,
            Booting = 1,
            On = 2
        }

        /// <summary>
        /// Power record for one unit. Because it is a struct kept in the states array, a change
        /// only lasts when it is written through states[i] or a ref parameter; changing a local
        /// copy leaves the array as it was.
        /// </summary>
        struct State 
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public double BootDuration;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            /// <summary>
            /// Either array can end up empty when neither the unit's own query nor the global
            /// fallback finds a state. Power then follows only the switch.
            /// </summary>
            StateHandle[] InputVoltageHandles;
            StateHandle[] InputAmpDrawHandles;
            float ampDraw, voltage;
            
            public StateHandle[] InputVoltageHandle
            {
                get { return InputVoltageHandles; }
                internal set { InputVoltageHandles = value; }
            }

            public StateHandle[] InputAmpDrawHandle
            {
                get { return InputAmpDrawHandles; }
                internal set { InputAmpDrawHandles = value; }
            }

            public float AmpDraw
            {
                get { return ampDraw; }
                internal set { ampDraw = value; }
            }

            public float Voltage
            {
                get { return voltage; }
                internal set { voltage = value; }
            }
        }

        /// <summary>
        /// Create binds these under the instrument name, and DrawValues and DrawStatusIndicators
        /// read them each frame. Because they are static, a later Create rebinds them for every
        /// caller.
        /// </summary>
        static StateHandle altitudeState,
            autopilotAltitudeTargetState,
            autopilotHeadingTargetState,
            autopilotSpeedTargetState,
            autopilotSpeedModeState,
            autopilotVSTargetState,
            autopilotSpeedEnabledState,
            autopilotVSEnabledState,
            autopilotNavEnabledState;
        

        /// <summary>
        /// Create fixes the index order: 0 and 1 are the CCP units, and 2 and 3 are the AP units.
        /// DrawTitleIndicators lights its labels by these indices.
        /// </summary>
        static State[] states;
        static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Must run before Update and Render, which index states without a check. inputs needs at
        /// least one element, because inputs[0] names each unit's switch state.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {            
            states = new State[4];
            states[0].Name = "CCP1 ELECTRICS" + " " + handle.Name;
            states[1].Name = "CCP2 ELECTRICS" + " " + handle.Name;
            states[2].Name = "AP1 ELECTRICS" + " " + handle.Name;
            states[3].Name = "AP2 ELECTRICS" + " " + handle.Name;

            // Only the AP units wait to boot. The CCP units keep BootDuration 0, so they count as
            // booted as soon as they have power.
            states[2].BootTime = 2.0f;
            states[3].BootTime = 2.0f;
            states[2].BootDuration = 2.0f;
            states[3].BootDuration = 2.0f;


            for (int i = 0; i < states.Length; i++)
            {
                // Each unit's switch is the state found under its own name and inputs[0], so the
                // four units switch independently.
                states[i].IsOnState = StateStore.GetStateHandle(states[i].Name, inputs[0]);
                states[i].InputVoltageHandle = StateStore.GetStateHandles(StateStore.Query(states[i].Name, "voltage"));
                states[i].InputAmpDrawHandle = StateStore.GetStateHandles(StateStore.Query(states[i].Name, "de"));

                // A unit with no voltage or current state of its own reads the global electrical
                // totals instead.
                if(states[i].InputVoltageHandle.Length == 0)
                    states[i].InputVoltageHandle = StateStore.GetStateHandles(StateStore.Query("ELEC VOLTAGE"));
                if(states[i].InputAmpDrawHandle.Length == 0)
                    states[i].InputAmpDrawHandle = StateStore.GetStateHandles(StateStore.Query("ELEC TOTAL AMPS DRAW"));

                states[i].IsBooted = false;
            }


            altitudeState = StateStore.GetStateHandle(name, "altitude");
            autopilotAltitudeTargetState = StateStore.GetStateHandle(name, "autopilot_altitude_target");
            autopilotHeadingTargetState = StateStore.GetStateHandle(name, "autopilot_heading_target");
            autopilotSpeedTargetState = StateStore.GetStateHandle(name, "autopilot_airspeed_target");
            autopilotSpeedModeState = StateStore.GetStateHandle(name, "autopilot_speed_mode");
            autopilotVSTargetState = StateStore.GetStateHandle(name, "autopilot_vs_target");            

            autopilotSpeedEnabledState = StateStore.GetStateHandle(name, "autopilot_speed_enabled");
            autopilotVSEnabledState = StateStore.GetStateHandle(name, "autopilot_vs_enabled");
            autopilotNavEnabledState = StateStore.GetStateHandle(name, "gps_to_track");

            fontB61210 = FontStore.Load("DATA-latin.b61210.font");            
        }

        /// <summary>
        /// Voltage and current are not refreshed here, so this check uses whatever
        /// DrawStatusIndicators last stored. Before that they are 0, so a unit that has both handle
        /// arrays counts as off.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {            
            
            for (int i = 0; i < states.Length; i++)
            {
                CheckPowerStatus(ref states[i]);
            }
        }

        /// <summary>
        /// Order matters: the title and values are drawn before the status pass, and the status
        /// pass is what refreshes the unit voltages.
        /// </summary>
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            DrawTitleIndicators(rc);
            DrawValues(rc);
            DrawStatusIndicators(rc);            
        }

        private static void DrawTitleIndicators(RenderingContext rc)
        {
            var red = Colors.Red;
            var green = Colors.Green;
            var white = Colors.White;
            var off = new Color(80, 80, 80);

            // Either AP unit lights both AP labels, and either CCP unit lights both CDN labels.
            var apState = states[2].IsOn | states[3].IsOn;
            var cdnState = states[0].IsOn | states[1].IsOn;

            // Endpoints are panel coordinates mapped through the context's transformation matrix.
            // The upper rule lights if any unit is on, and the lower rule only for the AP units.
            rc.DrawLine(Vector2.Transform(new Vector2(143, 28), rc.TransformationMatrix), 
                Vector2.Transform(new Vector2(183,28), rc.TransformationMatrix), 
                states.Any(s => s.IsOn) ? new Color(150, 150, 150) : new Color(20, 20, 20));
            rc.DrawLine(Vector2.Transform(new Vector2(143, 45), rc.TransformationMatrix),
                Vector2.Transform(new Vector2(183, 45), rc.TransformationMatrix),
                apState ? new Color(150, 150, 150) : new Color(20, 20, 20));

            rc.DrawTextLine(fontB61210, white, apState ? green : off, 148, 32, "AP 1");
            rc.DrawTextLine(fontB61210, white, apState ? green : off, 148, 49, "AP 2");

            rc.DrawTextLine(fontB61210, white, cdnState ? green : off, 197, 32, "CDN 1");
            rc.DrawTextLine(fontB61210, white, cdnState ? green : off, 197, 49, "CDN 2");
        }

        private static void DrawValues(RenderingContext rc)
        {
            var white = Colors.White;
            var orange = new Color(255, 165, 0);
            var magenta = Colors.Magenta;

            var currentAlt = altitudeState.AsDouble;
            var mode = autopilotSpeedModeState.AsString;
            var targetSpeed = autopilotSpeedTargetState.AsInt32;
            var targetHeading = autopilotHeadingTargetState.AsInt32;
            var autopilotAlt = (int)Math.Round(autopilotAltitudeTargetState.AsDouble);
            var targetVS = autopilotVSTargetState.AsInt32;
            var isVSEnabled = autopilotVSEnabledState.AsBoolean;

            // These place the current altitude between whole thousands. For example, 12,600 ft
            // gives alt 13,000 by rounding and minalt 12,000 by flooring.
            var alt = Math.Round(currentAlt / 1000.0)*1000.0;
            var minalt = Math.Floor(currentAlt / 1000.0)*1000.0;
            var maxalt = Math.Ceiling(currentAlt / 1000.0)*1000.0;

            // These are the target's offsets from the rounded and the floored thousand. With
            // target 10,000 at 12,600 ft, higherAlt is -3,000 and lowerAlt is -2,000. Both
            // differences are whole numbers, so the int casts lose nothing.
            var higherAlt = (int) (autopilotAlt - alt);
            var lowerAlt = (int) (autopilotAlt - minalt);
            // The panel reads no current speed, so the target has no speed of its own to differ
            // from: both speed differences are 0 and leave the readout on the target.
            var higherSpd = 0;
            var lowerSpd = 0;
            // Worked out as (gap × 0.01 + 1) × 200. A 2,000 ft gap gives 4,200, and no gap gives
            // 200, the lowest value.
            var targetDiffVS = (int) (((Math.Abs(currentAlt - autopilotAlt)*0.01) + 1.0)*200.0);

            // At most one branch runs. It sets alt again and zeroes one offset; if none matches,
            // both offsets stay as computed.
            if (higherAlt > 0 && lowerAlt <= 0 && (higherAlt < lowerAlt * -1))
            {
                alt = Math.Round(currentAlt/1000.0)*1000.0;
                lowerAlt = 0;
            }
            else if (higherAlt > 0 && lowerAlt <= 0 && (higherAlt >= lowerAlt * -1))
            {
                alt = Math.Floor(currentAlt/1000.0)*1000.0;
                higherAlt = 0;
            }
            else if (higherAlt >= 0 && lowerAlt > 0)
            {
                // This branch takes a target at or above the floored thousand. With target 15,000
                // at 12,400 ft, both offsets are 3,000, alt stays 12,000 and lowerAlt is cleared.
                alt = Math.Round(currentAlt/1000.0)*1000.0;
                lowerAlt = 0;
            }
            else if (higherAlt < 0 && lowerAlt < 0 && (higherAlt < lowerAlt))
            {
                // This branch takes a target below both thousands and further from the rounded
                // one. Target 10,000 at 12,600 ft gives -3,000 < -2,000, so alt becomes 13,000 and
                // higherAlt is cleared.
                alt = Math.Ceiling(currentAlt/1000.0)*1000.0;
                higherAlt = 0;
            }
            else if (higherAlt > 0 && lowerAlt <= 0 && (higherAlt == lowerAlt * -1))
            {
                alt = Math.Floor(currentAlt / 1000.0) * 1000.0;
                higherAlt = 0;
            }


            // This mirrors the altitude selection using the speed differences. A branch taken here
            // would overwrite alt, which the altitude display below reads; with both differences 0
            // none is taken.
            if (higherSpd > 0 && lowerSpd <= 0 && (higherSpd < lowerSpd * -1))
            {
                alt = Math.Round(currentAlt / 1000.0) * 1000.0;
                lowerSpd = 0;
            }
            else if (higherSpd > 0 && lowerSpd <= 0 && (higherSpd >= lowerSpd * -1))
            {
                alt = Math.Floor(currentAlt / 1000.0) * 1000.0;
                higherSpd = 0;
            }
            else if (higherSpd >= 0 && lowerSpd > 0)
            {
                alt = Math.Round(currentAlt / 1000.0) * 1000.0;
                lowerSpd = 0;
            }
            // This is a plain if, so this case is tested even when a branch above ran.
            if (higherSpd < 0 && lowerSpd < 0 && (higherSpd < lowerSpd))
            {
                alt = Math.Ceiling(currentAlt / 1000.0) * 1000.0;
                higherSpd = 0;
            }           
            else if (higherSpd > 0 && lowerSpd <= 0 && (higherSpd == lowerSpd * -1))
            {
                alt = Math.Floor(currentAlt / 1000.0) * 1000.0;
                higherSpd = 0;
            }

            rc.DrawText(fontB61210, white,  161, 33, "{" + mode + "}");
            // The three speed digits come from the target unless lowerSpd is nonzero. PadRight(3)
            // keeps indices 0 to 2 valid, and a four-digit value shows only its first three
            // digits.
            char[] speed = (lowerSpd != 0 ? higherSpd.ToString():targetSpeed.ToString()).PadRight(3).ToCharArray();
            rc.DrawText(fontB61210, white,  216, 33, speed[0].ToString());
            rc.DrawText(fontB61210, white,  227, 33, speed[1].ToString());
            rc.DrawText(fontB61210, white,  238, 33, speed[2].ToString());
            rc.DrawText(fontB61210, white,  151, 50, "{" + targetHeading.ToString().PadRight(3) + "}");

            // alt is 0 when the chosen thousand is zero. For example, at 300 ft with target 5,000
            // the round branch leaves alt at 0, and the field shows a fixed 0000.
            if(alt == 0)
                rc.DrawText(fontB61210, white, 219, 50, "0000");
            else
            {
                if (higherAlt == 0)
                {
                    // Reversing, concatenating and reversing again gives the reversed second
                    // string followed by the first. So the four digits drawn are the first four of
                    // the reversed, padded second string, and padding to five keeps indices 0 to 3
                    // valid.
                    char[] newArray = higherAlt.ToString().Reverse().ToArray().Concat((lowerAlt != 0 ? lowerAlt.ToString("D5"):Math.Round(((currentAlt - alt) / 100.0),1).ToString()).PadRight(5)).Reverse().ToArray();
                    for (int i = 0; i < 4; i++)
                    {
                        rc.DrawText(fontB61210, white, 219 + (i*12), 50, newArray[i].ToString());
                    }
                }
                else if (lowerAlt == 0)
                {
                    // This uses the same reversal. Here the second string is always higherAlt in
                    // five digits, because the branch above already took the case where higherAlt
                    // is 0.
                    char[] newArray = higherAlt.ToString("D5").Reverse().ToArray().Concat((higherAlt != 0 ? higherAlt.ToString("D5"):(alt-currentAlt).ToString()).PadRight(5)).Reverse().ToArray();
                    for (int i = 0; i < 4; i++)
                    {
                        rc.DrawText(fontB61210, white, 219 + (i*12), 50, newArray[i].ToString());
                    }
                }
                else
                {
                    // Both offsets are nonzero here. The second string is lowerAlt padded to four,
                    // which again leaves at least four characters to draw.
                    char[] newArray = higherAlt.ToString().Reverse().ToArray().Concat(lowerAlt.ToString().PadRight(4)).Reverse().ToArray();
                    for (int i = 0; i < 4; i++)
                    {
                        rc.DrawText(fontB61210, white, 219 + (i*12), 50, newArray[i].ToString());
                    }
                }
            }
                
            // With VS enabled, the target is shown as set. Otherwise the gap figure, capped at
            // 1,000, is moved 100 further from zero and rounded to hundreds, with its sign taken
            // from targetVS. A 2,000 ft gap shows 1100 for a positive target and -1100 otherwise,
            // and no gap shows 300 or -300.
            rc.DrawText(fontB61210, orange, 252, 50, (isVSEnabled ? targetVS.ToString() : "" + (targetVS > 0 ? 
                Math.Round(((targetDiffVS > 1000 ? 1000 : targetDiffVS) + 100.0) / 100.0) * 100.0 
                : Math.Round(((targetDiffVS > 1000 ? -1000 : -targetDiffVS) - 100.0) / 100.0) * 100.0)).PadRight(6));
        }

        private static void DrawStatusIndicators(RenderingContext rc)
        {
            // Every unit gets fresh voltage and current readings.
            for(int i = 0; i < 4; i++)
            {
                // Only the first handle of each array is read. A unit that lacks either array
                // keeps its old readings.
                if (states[i].InputVoltageHandle.Length != 0 && states[i].InputAmpDrawHandle.Length != 0)
                {
                    states[i].Voltage = states[i].InputVoltageHandle[0].AsFloat;
                    states[i].AmpDraw = states[i].InputAmpDrawHandle[0].AsFloat;
                }
            }

            // Power is checked again after the refresh, so the units see this frame's voltage.
            for (int i = 0; i < states.Length; i++)
            {
                CheckPowerStatus(ref states[i]);
            }

            var red = Colors.Red;
            var green = Colors.Green;            
            var white = Colors.White;
            var orange = new Color(255, 165, 0);
            var off = new Color(80, 80, 80);

            var navOn = autopilotNavEnabledState.AsBoolean;


            rc.DrawTextLine(fontB61210, white, navOn ? green : off, 148, 99, "NAV");
        }

        /// <summary>
        /// A unit is on when its switch state is true and, if it has both voltage and current
        /// handles, its stored voltage is above 10 and its current above 0. A voltage of exactly 10
        /// counts as off.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {            
            if (state.IsOn = ((state.InputVoltageHandle.Length > 0 && state.InputAmpDrawHandle.Length > 0) ? state.IsOnState.AsBoolean &&
                state.Voltage > 10 && state.AmpDraw > 0 : state.IsOnState.AsBoolean))
            {
                // A unit with a boot duration counts as booted only once game time passes
                // BootTime, which stays fixed while the unit stays powered. For example, power
                // returning at t = 10 s leaves the deadline at 12 s, and boot completes after
                // that.
                if (state.BootDuration > 0)
                {
                    state.IsBooted = YapGame.GameTime.TotalGameTime.TotalSeconds > state.BootTime;
                }
                else
                {
                    state.IsBooted = true;
                }
            }
            else
            {
                // While unpowered, the deadline becomes the current time plus the boot duration.
                // For example, BootDuration 2 at t = 10 s gives 12.
                state.BootTime = YapGame.GameTime.TotalGameTime.TotalSeconds + state.BootDuration;
                state.IsBooted = false;
            }
        }

        /// <summary>
        /// Nothing is released here. The static states and handles stay until the next Create
        /// replaces them.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        { }

        private static int fontB61210;
        private static int lcd;
        private static Color textColor = new Color(255, 215, 80);
        private static Color disabledColor = new Color(100, 50, 20);
    }
}
