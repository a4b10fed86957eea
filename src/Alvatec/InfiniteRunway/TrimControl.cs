/*
 * A trim knob with sixteen fixed values from -10.5 to 12.4 and no stop values, drawn grey with the
 * red channel raised in auto-trim. The constructor also reads the stored yaw-dampener level for
 * the current aircraft, falling back to Automatic when the read throws, and writes the matching
 * entry of Values to Game.Aircraft.YawDampener; a failure in that step is caught and ignored.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Framework;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    public class TrimControl : ValueKnobControl
    {
        double lastValue;

        protected override void OnValueUpdated()
        {
            // Re-evaluated on each value update; only red changes, 255 in auto-trim and 128
            // otherwise.
            foreground = new Color(Game.Aircraft.IsInAutoTrim ? 255 : 128, 128, 128, 200);
            base.OnValueUpdated();
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }

        public TrimControl()
            : base()
        {
            ID = Guid.NewGuid();
            cascadeData = true;
            var stops = new float[] { 
            };
            StopValues = stops;
            values = new List<float>(
                (new float[] { 
                    -10.5f, -8.7f, -7f, -5.4f, -3.9f, -2.5f, -1f, -0.4f, 0.3f, 1, 1.7f, 2.5f, 3.4f, 4.5f, 6f, 12.4f, 
                })
                );

            sizeProporton = 0.07f;
            PretransitionUpdates = 0;

            Framework.Application.Update(0, delta: true);
            Rectangle r = this.GetBounds();
            Framework.Application.Update(10, delta: true);

            style.CircumferenceForeground = style.Background = (byte)255;

            style.ColumnForeground = (byte)128;
            
            background = Color.Transparent;

            var color = (byte)(Game.Aircraft.IsInAutoTrim ? 255 : 128);
            // The expression yields the inner grey (128, 128, 128, 255), whose Cascade is the
            // previous foreground; the color built from the auto-trim state is not what gets
            // assigned.
            foreground = new Color(color, color, color, (byte)200) { Cascade = new Color(128, 128, 128, 255) { Cascade = foreground } }.Cascade;

            YawDampenerLevel yawDampenerLevel = YawDampenerLevel.Automatic;
            try
            {
                yawDampenerLevel = (YawDampenerLevel)Settings.GetValue("Aircraft.YawDampener", new List<string>
                    {
                        { Game.Aircraft.GetHashString() + ".YawDampener" }
                    });
            }
            catch (Exception ex)
            {
                Log.Current.AddMessage("Unable to retrive value for " + Game.Aircraft.GetHashString() + ".YawDampener");
            }

            try
            {
                // An exception from indexing Values or from the setter is swallowed, leaving the
                // aircraft's yaw dampener as it was when the index fails.
                var ym = (int)Values[yawDampenerLevel];
                // With an empty stops array the level is kept as read.
                if (stops.Length > 0 && ym >= stops.Length) ym = stops.Length - 1;
                Game.Aircraft.YawDampener = ym;
            }
            catch (Exception ex)
            {

            }
        }
    }
}
