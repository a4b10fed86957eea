using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
namespace Alvatec.InfiniteRunway
{
	public class AxisValueControl : Grid
	{
		private FlightCommandAxis axis;

		public FlightCommandAxis Axis
		{
			set
			{
				if (this.axis != value)
				{
					this.axis = value;
				}
			}
		}

		/// <summary>
		/// Copies the axis background each frame, so color changes on the axis show without
		/// rebinding. With no axis, or none set on it, the background is transparent.
		/// </summary>
		public override void Render(RenderingContext context)
		{
			Color? backgroundColor;
			if (this.axis != null)
			{
				backgroundColor = this.axis.BackgroundColor;
			}
			else
			{
				Color? color = default(Color?);
				backgroundColor = color;
			}
			this.BackgroundColor = backgroundColor ?? Color.Transparent;
		}

		public AxisValueControl()
		{
		}
	}
}
