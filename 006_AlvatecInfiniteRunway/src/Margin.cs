namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Space around a control's four sides, stored as doubles.
    /// </summary>
    public class Margin
    {
        double left;
        double top;
        double right;
        double bottom;

        public Margin(double uniformLength)
		{
			// The chained assignment gives all four sides the same length.
			this.Left = (this.Top = (this.Right = (this.Bottom = uniformLength)));
		}

		public Margin(double left, double top, double right, double bottom)
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}

		public double Bottom
		{
			set { this.bottom = value; }
		}

		public double Left
		{
			set { this.left = value; }
		}

		public double Right
		{
			set { this.right = value; }
		}

		public double Top
		{
			set { this.top = value; }
		}
    }
}
