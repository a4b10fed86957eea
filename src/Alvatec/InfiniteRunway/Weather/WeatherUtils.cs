/*
 * Draws an airport's weather status icon by drawing a glyph coloured by the report's flight rule,
 * then a black glyph on top in the same rectangle. The glyph fonts are looked up on the first
 * call, kept in fields for later calls, and chosen small or super-large by useLarge. A null report
 * draws nothing.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Weather
{
    public class WeatherUtils
    {
        /// <summary>
        /// Font handles, valid only once fontLoaded has been set.
        /// </summary>
        private int imageGlyphFontSmall;
        private int imageGlyphFontLarge;
        private bool fontLoaded;

        public void DrawAirportWeatherStatus(
            RenderingContext context,
            WeatherReport weatherReport,
            Rectangle iconRect,
            bool useLarge)
        {
            // Fonts are looked up for the DPI current at the first call and are never looked up
            // again for this instance.
            if (!fontLoaded)
            {
                // Load with glyphs
                imageGlyphFontSmall = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.Small);
                imageGlyphFontLarge = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.SuperLarge);
                fontLoaded = true;
            }

            int iconFont = useLarge ? imageGlyphFontLarge : imageGlyphFontSmall;

            if (weatherReport != null)
            {
                // DrawString takes the rectangle by ref, so both glyphs use this local copy and
                // the caller's iconRect is left as it was.
                Rectangle iconRectangle = iconRect;
                if (weatherReport.Status != WeatherReportStatus.Downloading)
                {
                    // Only VFR, MVFR and IFR get a coloured glyph; any other rule, such as
                    // Unknown, leaves it undrawn.
                    if (weatherReport.WeatherFlightRule == WeatherFlightRule.VFR)
                    {
                        context.DrawString("\uE845", ref iconRectangle, iconFont, Color.LightGreen, VerticalAlignment.Center, HorizontalAlignment.Center);
                    }
                    else if (weatherReport.WeatherFlightRule == WeatherFlightRule.MVFR)
                    {
                        context.DrawString("\uE845", ref iconRectangle, iconFont, Color.LightBlue, VerticalAlignment.Center, HorizontalAlignment.Center);
                    }
                    else if (weatherReport.WeatherFlightRule == WeatherFlightRule.IFR)
                    {
                        context.DrawString("\uE845", ref iconRectangle, iconFont, Color.Red, VerticalAlignment.Center, HorizontalAlignment.Center);
                    }
                }

                // The black outline is independent of the fill: it is skipped for Unavailable,
                // Unknown or an Unknown rule, but drawn while Downloading, so a pending report
                // shows an uncoloured outline.
                if (weatherReport.Status != WeatherReportStatus.Unavailable && weatherReport.Status != WeatherReportStatus.Unknown && weatherReport.WeatherFlightRule != WeatherFlightRule.Unknown)
                {
                    // Drawn after the coloured glyph so that it sits on top of it.
                    context.DrawString("\uE844", ref iconRectangle, iconFont, Color.Black, VerticalAlignment.Center, HorizontalAlignment.Center);
                }
            }
        }
    }
}
