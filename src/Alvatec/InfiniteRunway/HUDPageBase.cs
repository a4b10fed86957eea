namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// A page laid over the flight beside the HUD: a main column the page fills, then a controller
	/// panel the page may hide or take away (it is the last child); the page's network button and
	/// follow check box.
	/// </summary>
	public class HUDPageBase : Grid
	{
		protected Grid MainStackPanel = new Grid();
		protected UIControl controller = new Grid();
		protected Button networkedButton;
		protected CheckBox follow;

		public HUDPageBase()
		{
			Children.Add(MainStackPanel);
			Children.Add(controller);
		}

		/// <summary>
		/// Called when the page is shown.
		/// </summary>
		public virtual void NavigatedTo()
		{
		}
	}
}
