namespace Alvatec.InfiniteRunway
{
	using Alvatec.Framework;
	using Microsoft.Xna.Framework;

	/// <summary>
	/// The most basic type of view.  Allows children to render in ease.
	/// </summary>
	public class Canvas : ContainerControl
	{
		private Color backgroundColor;
		private Color borderColor;

		private bool background;
		private bool outline;

		public Color BackgroundColor { get { return this.backgroundColor; } set { this.backgroundColor = value; } }
		public Color BorderColor { set { this.borderColor = value; } }

		public Canvas()
		{
			BackgroundColor = Color.Transparent;
			BorderColor = Color.Transparent;
		}

		public override void Update(float p)
		{
			base.Update(p);

			// Hidden children are neither updated nor rendered.
			for (int i = 0; i < children.Count; i++)
				if (children[i].Visibility)
					children[i].Update(p);
		}


		protected override void OnBoundsChanged()
		{
			foreach (UIControl control in children)
			{
				// The canvas's move is added to each child's current bounds. A child at (5,5) in
				// a canvas moved from (0,0) to (100,50) ends up at (105,55).
				control.Bounds = new Rectangle(Bounds.X - placedAt.X + control.Bounds.X, Bounds.Y - placedAt.Y + control.Bounds.Y, control.Bounds.Width, control.Bounds.Height);
			}
			placedAt = Bounds.Location;
		}

		private Point placedAt;

		public override void Render(RenderingContext context)
		{
			if (Visibility)
			{
				// Background and outline are both off unless ShowBackground or ShowOutline is set.
				if (background)
					context.DrawRectangle(Bounds, backgroundColor);

				if (outline)
					context.DrawRectangle(Bounds, Color.Transparent, borderColor, 1);

				for (int i = 0; i < children.Count; i++)
					if (children[i].Visibility)
						children[i].Render(context);
			}
		}

		public bool ShowOutline { set { outline = value; } }
		public bool ShowBackground { set { background = value; } }
	}
}
