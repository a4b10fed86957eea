namespace Alvatec.InfiniteRunway
{
	using System;
	using System.Linq;
	using Microsoft.Xna.Framework;

	/// <summary>
	/// The container's transition state, its screen area and page look-up.
	/// </summary>
	public partial class WindowContainer
	{
		/// <summary>
		/// A page change that takes frames to finish; navigation waits in the queue until it does.
		/// </summary>
		public class PageTransition
		{
			public bool IsFinished { get; set; }
		}

		private PageTransition currentTransition;

		public bool IsInTransition { get; private set; }

		/// <summary>
		/// The usable window area: inside the touch safe zone.
		/// </summary>
		public Rectangle Bounds
		{
			get { return new Rectangle(_touchSafeZone.Left, _touchSafeZone.Top, adjustedWindowWidth, adjustedWindowHeight); }
		}

		public PageBase FindPage(Type type)
		{
			return pages.FirstOrDefault(p => p.GetType() == type);
		}
	}
}
