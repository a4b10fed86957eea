using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Placing a control by its parent: a share of the parent's width or height, and an edge
	/// kept a distance from the same edge of the parent (or of another control).
	/// </summary>
	public partial class UIControl
	{
		public void SetRelativeBoundsHeight(float fraction)
		{
			if (Parent != null)
				Height = fraction * Parent.Bounds.Height;
		}

		public void SetRelativeBoundsWidth(float fraction, UIControl relativeTo = null)
		{
			var reference = relativeTo ?? Parent;
			if (reference != null)
				Width = fraction * reference.Bounds.Width;
		}

		public void AlignTop(int offset, UIControl relativeTo)
		{
			var reference = relativeTo ?? Parent;
			if (reference != null)
				Y = reference.Bounds.Top + offset;
		}

		public void AlignBottom(int offset, UIControl relativeTo)
		{
			var reference = relativeTo ?? Parent;
			if (reference != null)
				Y = reference.Bounds.Bottom - offset - Bounds.Height;
		}

		public void AlignLeft(int offset, UIControl relativeTo)
		{
			var reference = relativeTo ?? Parent;
			if (reference != null)
				X = reference.Bounds.Left + offset;
		}

		public void AlignRight(int offset, UIControl relativeTo)
		{
			var reference = relativeTo ?? Parent;
			if (reference != null)
				X = reference.Bounds.Right - offset - Bounds.Width;
		}

		/// <summary>
		/// Sets the values given and keeps the others; without a height the control reaches
		/// down to the bottom edge given.
		/// </summary>
		public void SetBounds(int? x, int? y, int? width, int? height, float bottom)
		{
			int top = y ?? Bounds.Y;
			Bounds = new Rectangle(x ?? Bounds.X, top, width ?? Bounds.Width, height ?? System.Math.Max(0, (int)bottom - top));
		}
	}
}
