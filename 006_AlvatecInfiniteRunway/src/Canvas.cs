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

		public Color BackgroundColor { set { this.backgroundColor = value; } }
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
			foreach (InfiniteRunwayUIControl control in children)
			{
				// The canvas position is added to each child's current bounds. A child at (5,5) in
				// a canvas at (100,50) ends up at (105,55).
				control.Bounds = new Rectangle(Bounds.X + control.Bounds.X, Bounds.Y + control.Bounds.Y, control.Bounds.Width, control.Bounds.Height);
			}
		}

		public override void Render(RenderingContext context)
		{
			if (Visibility)
			{
				// Background and outline are both off unless ShowBackground or ShowOutline is set.
				if (background)
					ImageRenderer.Render(TextureLibrary.WhiteElement, Bounds, null, context, backgroundColor, Rotation);

				if (outline)
					ImageRenderer.Render(TextureLibrary.BlackHole, Bounds, null, context, borderColor, Rotation);

				for (int i = 0; i < children.Count; i++)
					if (children[i].Visibility)
						children[i].Render(context);
			}
		}

		public bool ShowOutline { set { outline = value; } }
		public bool ShowBackground { set { background = value; } }
	}
}
