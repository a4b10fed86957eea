/*
 * Stores four independent side lengths as doubles. The uniform constructor and the implicit
 * conversion from double give all sides one value, so Margin m = 8; sets Left, Top, Right and
 * Bottom to 8.
 */
namespace Alvatec.InfiniteRunway
{
    public partial class Margin
    {
        double left;
        double top;
        double right;
        double bottom;

        public Margin(double uniformLength)
		{
			this.Left = (this.Top = (this.Right = (this.Bottom = uniformLength)));
		}

		public Margin(double left, double top, double right, double bottom)
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}

		/// <summary>
		/// Lets a bare number be assigned wherever a Margin is expected.
		/// </summary>
		public static implicit operator Margin(double uniformLength) => new Margin(uniformLength);

		public double Bottom
		{
			get { return this.bottom; }
			set { this.bottom = value; }
		}

		public double Left
		{
			get { return this.left; }
			set { this.left = value; }
		}

		public double Right
		{
			get { return this.right; }
			set { this.right = value; }
		}

		public double Top
		{
			get { return this.top; }
			set { this.top = value; }
		}
    }
}
