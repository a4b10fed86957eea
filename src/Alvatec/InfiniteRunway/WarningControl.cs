/*
 * Shows the aircraft's current warnings as one centred, wrapped text. Update copies the
 * instruments' warning collection into an array and rebuilds warningString from each warning's
 * Value followed by a space. Render draws only when no touches are active, stopwatch w reads more
 * than 10 seconds and the text is not empty, choosing the font by measuring the text with the
 * calendar font against the screen width.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public class WarningControl : UIControl
    {
        protected StringBuilder warningString;
        protected Stopwatch w;

        public WarningControl()
            : base()
        {
        }

        public override void Update(float p)
        {
            warningString.Clear();

            // The loop walks this copy rather than the live collection.
            var warnings = new WarningItem[((AircraftFlightInstruments)Game.Aircraft.FlightInstruments).Warnings.Count];
            ((AircraftFlightInstruments)Game.Aircraft.FlightInstruments).Warnings.CopyTo(warnings, 0);

            foreach (var warning in warnings)
            {
                warningString.Append(warning.Value);
                warningString.Append(" ");
            }

            base.Update(p);
        }

        public override void Render(RenderingContext context)
        {
            if (context.TouchesActive.Count == 0 && w.Elapsed.TotalMilliseconds > 10000 && warningString.Length>0)
            {
                Font font;
                var length = Default.DefaultResources.CalendarFont.MeasureString(warningString).X;
                // Text wider than the screen in the measuring font gets the smallest font;
                // anything else gets the smaller one.
                if (length > context.ScreenWidth)
                {
                    font = context.Resources.FontSmallest;
                }
                else
                    font = context.Resources.FontSmaller;

                // The whole screen is the wrapping area, and the calendar font is passed alongside
                // the chosen one.
                DrawStringWrapped(context, warningString.ToString(), font, Default.DefaultResources.CalendarFont, new XnaRectangle(0, 0, context.ScreenWidth, context.ScreenHeight), alignment: HorizontalAlignment.Center);
            }
        }
    }
}
