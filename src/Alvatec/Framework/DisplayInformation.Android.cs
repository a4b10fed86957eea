/*
 * Estimates the physical screen diagonal in inches from the default display's pixel sizes and dpi,
 * which are read fresh on each property access.
 */
using System;
using Android.Content;
using Android.Views;
using Android.App;
using Android.Graphics;
using Android.Util;

namespace Alvatec.Framework
{
    public class DisplayInformation
    {
        
        /// <summary>
        /// Calculate physical diagonal of the device screen in inches
        /// </summary>
        public static double DisplaySize 
        {
            get 
            {
                var activity = (Activity)Microsoft.Xna.Framework.Game.Activity;
                
                var display = activity.WindowManager.DefaultDisplay;
                var metrics = new DisplayMetrics();

                display.GetMetrics(metrics);

                // WidthPixels is an int but Xdpi is a float, so the division keeps fractions: 1080
                // px at 480 dpi is 2.25 in, and 1920 px at 480 dpi is 4 in, giving a diagonal of
                // sqrt(5.0625 + 16) ≈ 4.59 in.
                double width_sq = Math.Pow(metrics.WidthPixels / metrics.Xdpi, 2);
                double height_sq = Math.Pow(metrics.HeightPixels / metrics.Ydpi, 2);

                double screenInches = Math.Sqrt(width_sq + height_sq);
                return screenInches;
            }
        }
    }
}
