/*
 * Draws a UI control whose rendering is the base control's output followed by a solid white
 * rectangle covering its render bounds.
 */
using Alvatec.Framework;
using Alvatec;
using MapKit;
using UIImage = UIKit.UIImage;
using CGContext=CoreGraphics.CGContext;
using CGPath=CoreGraphics.CGPath;
using UIColor = UIKit.UIColor;
using CGColor = CoreGraphics.CGColor;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using CoreText;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Color;

namespace Alvatec.InfiniteRunway
{
	public class FuelIndicator:UIControl
	{
		public FuelIndicator ()
		{

		}

		public override void Render (RenderingContext context)
		{
			base.Render (context);
			// The float render bounds are truncated to whole pixels before the fill.
			context.SpriteBatch.Draw (Skin.Current.WhitePixel,new Rectangle((int)renderBounds.X, (int)renderBounds.Y,(int)renderBounds.Width, (int)renderBounds.Height), Color.White);
		}


	}
}
