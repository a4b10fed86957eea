using System;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The manager of the page shown, as the game reaches it: the page itself, a loading overlay
	/// while work runs, a window of another size, and the back action.
	/// </summary>
	public partial class UIManager
	{
		/// <summary>
		/// The UI manager of the window container's current page, or null before there is one.
		/// </summary>
		public static UIManager Instance
		{
			get { return WindowContainer.Instance?.Pages?.Count > 0 ? WindowContainer.Instance.CurrentPage.UIManager : null; }
		}

		public PageBase CurrentPanel
		{
			get { return WindowContainer.Instance.CurrentPage; }
		}

		/// <summary>
		/// Runs the work away from the frame, with the loading overlay over the page until it ends.
		/// </summary>
		public void ShowLoading(Action work)
		{
			var root = rootControls.Count > 0 ? rootControls[0] : null;
			root?.BeginAsyncOperation();
			Task.Run(work).ContinueWith(t => root?.EndAsyncOperation());
		}

		public void onWindowSizeChanged(int width, int height)
		{
			Resize(width, height);
			UpdateLayout();
		}

		/// <summary>
		/// The back button goes back a page again.
		/// </summary>
		public void ResetBackAction()
		{
			CurrentPanel.OverrideBackButtonBehaviour = false;
		}
	}
}
