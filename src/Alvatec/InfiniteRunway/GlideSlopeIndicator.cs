/*
 * Shows a glide-slope indicator that reads the vertical angle of an ILS glide path every update.
 * Once that angle leaves ±4 degrees, the indicator flashes a translucent overlay.
 */
using Microsoft.Xna.Framework;
using Alvatec.Framework;
using Rectangle=Microsoft.Xna.Framework.Rectangle;

namespace Alvatec.InfiniteRunway
{
	public class GlideSlopeIndicator:UIControl
	{


		float maxAngle=4f;
		bool overLimit;
		float currentAngle;
		GlidePathInfo glidePath;
		public GlideSlopeIndicator()
		{
			glidePath = new GlidePathInfo("ILS");
		}



		public override void Update(float p)
		{
			base.Update(p);
			// The indicator is hidden while no waypoint is selected and shown again once a
			// waypoint is selected.
			if (FlightPlanManager.Current.SelectedWaypoint == null)
			{
				Visibility=false;
			}
			else
			{
				Visibility=true;
			}
			currentAngle=glidePath.VerticalAngle;
			// Beyond the limit on either side, for example 4.5° or −5°, counts as over the limit.
			overLimit=currentAngle>maxAngle||currentAngle<-maxAngle;


		}

		public override void Render(RenderingContext context)
		{
			base.Render(context);

			var frequency = 5;



			// Time modulo 5 is above 4 only in the last second of each 5-second cycle, so the
			// half-white overlay shows for one second out of five while over the limit.
			if(MainGame.Current.GameTime.TotalGameTime.TotalSeconds%frequency>frequency-1&&overLimit)
				context.SpriteBatch.Draw(Skin.Current.WhitePixel, renderBounds, Color.White * 0.5f);

		}
	}
}
