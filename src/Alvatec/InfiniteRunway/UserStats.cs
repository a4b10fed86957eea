/*
 * Holds per-user figures; setting Standing also rebuilds StandingText.
 */
using System;

namespace Alvatec.InfiniteRunway
{
	public class UserStats
	{
		public TimeSpan TotalTime
		{
			get;
			set;
		}

		public float Skills
		{
			get;
			set;
		}

		float standing;
		public float Standing
		{
			get
			{
				return standing;
			}
			set
			{
				this.standing = value;
				// Standing is a fraction: 0.456 becomes 45.6, floored to "45%"; negatives round
				// down, so -0.001 gives "-1%".
				this.StandingText = String.Format("{0}%", Math.Floor(this.Standing * 100d));
			}
		}
		
		public string StandingText
		{
			get;
			set;
		}
	
		public bool Ghosted
		{
			get;
			set;
		}
	}
}
