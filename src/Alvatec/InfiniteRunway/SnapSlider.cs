/*
 * Eases a released slider each frame toward one of a list of stop values, and records the index of
 * the highest stop the value has reached.
 */
using System;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class SnapSlider : SimpleSlider
	{
		private float[] snaps;
		private int currentSnapIndex;

		public float[] Snaps
		{
			set
			{
				snaps = value;
			}
		}

		public int CurrentSnapIndex
		{
			set
			{
				currentSnapIndex = value;
			}
		}

		public override void Update(float dt)
		{
			base.Update(dt);

			int snapTo = 0;
			for (int i = 0; i < snaps.Length; i++)
			{
				// A stop counts from 3 below it, and between two stops the midpoint decides: with
				// stops 0, 10, 20, Value 14 picks index 1, since 14 is over 5 but not over 15.
				if (Value >= snaps[i] - 3)
				{
					if (i == snaps.Length - 1)
						snapTo = i;
					else
					{
						if (Value <= (snaps[i + 1] + snaps[i]) / 2)
							snapTo = i;
						else
							snapTo = i + 1;
					}
				}

				float difference = Math.Abs(snaps[snapTo] - Value);

				// Values are eased toward the chosen stop, on that stop's pass, only while no
				// finger is pressed, at 8 times the remaining distance per second.
				if (mouseButtonPressed == false)
				{
					if (Value > (snaps[snapTo] + snaps[i]) / 2 && snapTo == i)
						Value -= difference * 8f * dt;
					else if (Value < (snaps[snapTo] + snaps[i]) / 2 && snapTo == i)
						Value += difference * 8f * dt;
				}

				if (difference < 0.0001f)
				{
					Value = snaps[snapTo];
				}
			}

			// Scanning from the top, currentSnapIndex becomes the highest stop reached by the same
			// 3-below rule, and keeps its old value if no stop is reached.
			for (int i = snaps.Length - 1; i >= 0; i--)
			{
				if (Value >= snaps[i] - 3)
				{
					currentSnapIndex = i;
					break;
				}
			}
		}
	}
}
