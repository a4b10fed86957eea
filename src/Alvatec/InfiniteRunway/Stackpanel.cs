namespace Alvatec.InfiniteRunway
{
	using Microsoft.Xna.Framework;

	/// <summary>
	/// A container that allows it's children to be layed out in a vertical or horizontal fashion.
	/// </summary>
	public class Stackpanel : ContainerControl
	{
		public enum StackPanelAlignment
		{
			Horizontal,
			Vertical
		}

		// Used to determine how to layout the controls.
		private StackPanelAlignment alignment;
		/// <summary>
		/// The alignment is only stored here.
		/// </summary>
		public StackPanelAlignment Alignment
		{
			set { alignment = value; }
		}

		/// <summary>
		/// Nothing is drawn, not even the children, so a Stackpanel shows nothing.
		/// </summary>
		public override void Render(Alvatec.Framework.RenderingContext context)
		{

		}

		public Stackpanel()
		{

		}
	}
}
