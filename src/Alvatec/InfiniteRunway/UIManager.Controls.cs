using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Finding the manager's controls by name, the fingers a control holds on to, the images its
	/// pages show, and leaving the current page.
	/// </summary>
	public partial class UIManager
	{
		public static bool IsMac { get { return System.OperatingSystem.IsMacOS(); } }

		/// <summary>
		/// The first control with that name among the roots and everything below them.
		/// </summary>
		public UIControl FindControl(string name)
		{
			foreach (UIControl root in rootControls)
			{
				if (root.Name == name)
					return root;
				var found = (root as ContainerControl)?.FindControl(name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The control gets the finger's events until it lets go of it.
		/// </summary>
		public static void CaptureInput(int id, UIControl control)
		{
			if (capturedControls == null)
				capturedControls = new Dictionary<int, UIControl>();
			capturedControls[id] = control;
		}

		public static void ReleaseCapture(int id, UIControl control)
		{
			if (capturedControls != null && capturedControls.TryGetValue(id, out UIControl holder) && holder == control)
				capturedControls.Remove(id);
		}

		public static UIControl GetControlCapturedByFingerID(int id)
		{
			return capturedControls != null && capturedControls.TryGetValue(id, out UIControl holder) ? holder : null;
		}

		public static bool IsInputCapturedByFingerID(int id)
		{
			return capturedControls != null && capturedControls.ContainsKey(id);
		}

		public static bool IsInputCaptured()
		{
			return capturedControls != null && capturedControls.Count > 0;
		}

		/// <summary>
		/// A picture by asset name, e.g. "Images/Weather/Rain" is Content/Images/Weather/Rain.png.
		/// </summary>
		public static Texture2D GetImage(string name)
		{
			return AssetManager.Manager.LoadTexture(ApplicationInfo.AssetFile, name);
		}

		/// <summary>
		/// The page opens over the current one (a page this build doesn't have, none);
		/// PopCurrentPage closes it.
		/// </summary>
		public void AddPage(PageBase page, System.Action removed = null)
		{
			if (page != null)
				WindowContainer.Instance.Navigate(page);
		}

		public void PopCurrentPage()
		{
			WindowContainer.Instance.GoBack();
		}
	}
}
