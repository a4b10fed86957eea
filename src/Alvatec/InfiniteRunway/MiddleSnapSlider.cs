/*
 * Once the finger is lifted, eases the slider each frame toward the nearest multiple of ten and
 * raises the position event for each step.
 */
using System;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class MiddleSnapSlider : SimpleSlider
	{
		public override void Update(float dt)
		{
			base.Update(dt);

			float nearestTen = (float)Math.Round(((double)Value / 10), MidpointRounding.AwayFromZero) * 10;


			if (mouseButtonPressed == false && Math.Abs(Value - nearestTen) > .05f)
			{
				float moveTo;

				// The step is five times the gap per second: Value 23 with dt 0.1 gives target 20
				// and a step of -1.5.
				moveTo = (nearestTen - Value) * 5 * dt;

				if (Math.Abs(moveTo) < .0001f)
					Value = nearestTen;
				else
				{
					Value += moveTo;
					OnSliderPositionChanged(this, new SliderPositionChangedEventArgs(Value, moveTo));
				}
			}
		}
	}
}
