/*
 * Draws a horizontal heading tape that covers 60 degrees around the aircraft's magnetic heading.
 * It has a tick every 5 degrees, a label every 10, a fixed center pointer and a chevron for the
 * autopilot target heading. Render sets startHdg and endHdg first, and ToPixel maps headings
 * relative to them, so ToPixel is only correct after Render has set them for the current frame.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
#endregion

namespace Alvatec.InfiniteRunway
{
	public class FlatHudCompass : UIControl
	{
		public FlatHudCompass()
		{
			int width = 346;
			int height = 55;
			
			// Centers the control on an 800-wide reference layout: x = (800 - 346) / 2 = 227 and y
			// = 45, and then scales all four values to the current resolution.
			Bounds = new Rectangle(UIUtils.ScaleForCurrentResolution((800 - width)/2), UIUtils.ScaleForCurrentResolution(45), UIUtils.ScaleForCurrentResolution(width), UIUtils.ScaleForCurrentResolution(height));
			
		}
		
        float startHdg;
        float endHdg;
        float span = 60;
		public override void Render(RenderingContext context)
		{

            context.PushClip(TransformedBounds);

            var aircraft = SimInterface.Instance.Aircraft.State;

            startHdg = aircraft.HeadingMagnetic - span / 2;
            endHdg = aircraft.HeadingMagnetic + span / 2;

            // Integer division truncates toward zero. Heading 100 gives start 70 and wstart 70,
            // while heading 5 gives start -25 and wstart -20.
            int wstart = (int)startHdg / 10 * 10;



            int cy;
            int size;

            cy = TransformedBounds.Center.Y;

            for (float hdg = wstart; hdg < endHdg; hdg += 5)
            {
                int x = ToPixel(hdg);

                size = 20;
                if (hdg % 10 == 0)
                {
                    size = 10;

                    float hdg2 = hdg ;
                    // Wraps labels into 0..359, so -20 shows as 340 and 370 shows as 10.
                    if (hdg2 < 0) { hdg2 = 360 + hdg2; }
                    string hdgs = ((int)hdg2 % 360).ToString();
                    var s = context.MeasureString("GlassFont10px", hdgs);
                    context.DrawString(hdgs, "GlassFont10px", new Vector2(x - s.X * .5f, cy - size - s.Y-5), Hud2.UIColor);



                } else if (hdg % 5 == 0)
                {
                    size = 5; 
                }
                context.DrawLine(new Vector2(x, cy + size), new Vector2(x, cy - size), Hud2.UIColor);

            }

            // Center ticker
            context.DrawLine(new Vector2(TransformedBounds.Center.X, cy + 15), new Vector2(TransformedBounds.Center.X + 10, cy + 15 + 10), Hud2.UIColor);
            context.DrawLine(new Vector2(TransformedBounds.Center.X, cy + 15), new Vector2(TransformedBounds.Center.X - 10, cy + 15 + 10), Hud2.UIColor);


            // The autopilot chevron is drawn after the clip is popped, so it is not cut off at the
            // control's bounds.
            context.Pop();








            // Autopilot Heading Chevron
            float tgt = FlightSimUtils.ConvertTrueToMagneticHeading(SimInterface.Instance.Aircraft.Systems.Autopilot.TargetHeading);
            // Shifts the target by whole turns to the value nearest the current heading. With
            // heading 350 and target 10, round(-0.94) = -1, so tgt becomes 370 and falls inside
            // the window.
            tgt -= (float)Math.Round((tgt - aircraft.HeadingMagnetic) / 360) * 360;
            // Clamping pins the chevron to the tape's edge when the target lies outside the
            // visible 60 degrees.
            int ah = ToPixel(Math.Max(startHdg, Math.Min(endHdg, tgt)));

            

            cy += 2;

            context.DrawLine(new Vector2(ah, cy + 15), new Vector2(ah + 6, cy + 15 + 6), Hud2.UIColor);
            context.DrawLine(new Vector2(ah, cy + 15), new Vector2(ah - 6, cy + 15 + 6), Hud2.UIColor);

            context.DrawLine(new Vector2(ah, cy + 15 + 12), new Vector2(ah + 6, cy + 15 + 6), Hud2.UIColor);
            context.DrawLine(new Vector2(ah, cy + 15 + 12), new Vector2(ah - 6, cy + 15 + 6), Hud2.UIColor);
            






            base.Render(context); 
		}

        // Converts heading to pixel
        private int ToPixel(float hdg)
        {
            float hdg2 = hdg - startHdg;
            
            // Linear map from heading offset to pixels. At 346 px wide, startHdg + 30 lands at
            // Left + 173, the center.
            return (int)(TransformedBounds.Left + hdg2 * ActualWidth / span);

        }

		
        
	}
}
