/*
 * Keeps a stack of pages for one window, and only the top page is updated and rendered. Navigate
 * pushes a page and GoBack pops one or more; during a transition both requests are queued and
 * replayed at the start of a later Udpate. The window size is stored minus the touch-safe margins.
 * Any change to the size or margins makes the next frame run Resize, which realigns every stacked
 * page.
 */
namespace Alvatec.InfiniteRunway
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Alvatec.Framework;

	/// <summary>
	/// This class is used to manage the context for a given window. 
	/// </summary>
	public partial class WindowContainer
	{
		public static WindowContainer Instance;

		public event EventHandler<PageChangedEventArgs> CurrentPageChanged;

		protected RenderingContext context;

		/// <summary>
		/// The top of the stack is CurrentPage; pages below it stay alive for GoBack.
		/// </summary>
		private Stack<PageBase> pages;
		private Type previousPage;

		private int adjustedWindowHeight;
		private int adjustedWindowWidth;

		public Stack<PageBase> Pages
		{
			get { return pages; }
			// Replacing the stack aligns its top page to the window at once, so the new stack must
			// not be empty.
			set
			{
				pages = value;
				pages.Peek().AlignPageToWindow();
			}
		}

		public Type PreviousPage
		{
			get { return previousPage; }
			set
			{
				previousPage = value;
			}
		}

		public int WindowWidth
		{
			get { return adjustedWindowWidth; }
			set
			{
				// Stored minus the current left and right margins: a width of 1920 with 40 on each
				// side reads back as 1840.
				adjustedWindowWidth = value - _touchSafeZone.Left - _touchSafeZone.Right;
				needsResize = true;
			}
		}

		public int WindowHeight
		{
			get { return adjustedWindowHeight; }
			set
			{
				adjustedWindowHeight = value - _touchSafeZone.Top - _touchSafeZone.Bottom;
				needsResize = true;
			}
		}

		private PaddingRectangle _touchSafeZone;
		public PaddingRectangle TouchSafeZone
		{
			get { return _touchSafeZone; }
			// The old margins are added back before the new ones are taken off, so the raw size
			// survives: 1840 with old margins 40 and 40 returns to 1920, then becomes 1860 with
			// new margins 60 and 0.
			set
			{
				adjustedWindowHeight += _touchSafeZone.Top + _touchSafeZone.Bottom;
				adjustedWindowWidth += _touchSafeZone.Left + _touchSafeZone.Right;

				adjustedWindowHeight -= value.Top + value.Bottom;
				adjustedWindowWidth -= value.Left + value.Right;

				_touchSafeZone = value;

				needsResize = true;
			}
		}

		private bool needsResize;

		public PageBase CurrentPage
		{
			get { return pages.Peek(); }
		}

		private Queue<NavigationCommand> pendingCommands;

		public WindowContainer(int width, int height, PaddingRectangle touchSafeZone)
		{
			Instance = this;

			// The size is set while the margins are still all zero, so the margin setter subtracts
			// them exactly once.
			WindowWidth = width;
			WindowHeight = height;
			TouchSafeZone = touchSafeZone;

			pendingCommands = new Queue<NavigationCommand>();
		}

		public struct PaddingRectangle
		{
			public int Left;
			public int Right;
			public int Top;
			public int Bottom;

			public PaddingRectangle(int left, int right, int top, int bottom)
			{
				Left = left;
				Right = right;
				Top = top;
				Bottom = bottom;
			}
		}

		public class NavigationCommand
		{
			private PageBase page;
			private NavigationCommandType command;
			private bool removeCurrentPageFromStack;
			private Type pageType;

			public PageBase Page { get { return page; } set { page = value; } }
			public NavigationCommandType Command { get { return command; } set { command = value; } }
			public bool RemoveCurrentPageFromStack { get { return removeCurrentPageFromStack; } set { removeCurrentPageFromStack = value; } }
			public Type PageType { get { return pageType; } internal set { pageType = value; } }
		}

		public enum NavigationCommandType
		{
			Navigate,
			GoBack
		}

		void WindowContainer_CurrentPageChanged(object sender, PageChangedEventArgs e)
		{
		}

		/// <summary>
		/// Each frame ends a finished transition, applies a pending resize with the given size,
		/// runs queued navigation, and then updates only the top page.
		/// </summary>
		public virtual void Udpate(float dt, int width, int height)
		{
			if (IsInTransition)
			{
				if (currentTransition.IsFinished)
				{
					currentTransition = null;
					IsInTransition = false;

				}
			}

			if (needsResize)
				Resize(width, height);

			// The loop stops as soon as IsInTransition becomes true, leaving the remaining
			// commands for a later frame.
			while (pendingCommands.Count > 0 && ! IsInTransition)
			{
				var nextCommand = pendingCommands.Dequeue();

				switch (nextCommand.Command)
				{
					case NavigationCommandType.Navigate:
						NavigateInternal(nextCommand.Page, nextCommand.RemoveCurrentPageFromStack);
						break;
					case NavigationCommandType.GoBack:
						GoBackInternal(nextCommand.PageType);
						break;
				}
			}

			pages.Peek().Update(dt);
		}

		/// <summary>
		/// One frame of the game: the pages are laid out in the window's usable area.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			Udpate((float)gameTime.ElapsedGameTime.TotalSeconds, WindowWidth, WindowHeight);
		}

		/// <summary>
		/// Every stacked page is realigned, not just the top one; the display size reaches the
		/// context only after Render has stored one.
		/// </summary>
		internal void Resize(int width, int height)
		{
			needsResize = false;
			if (context != null)
			{
				context.DisplayWidth = width;
				context.DisplayHeight = height;
			}

			foreach (var page in pages)
			{
				page.AlignPageToWindow();
			}
		}

		/// <summary>
		/// The context is kept so a later Resize can pass the display size to it.
		/// </summary>
		public virtual void Render(RenderingContext context)
		{
			if (!Configuration.IsReForJ && CurrentPage.BlurBackground)
				context.SetFilter(Alvatec.Framework.Filter.BackgroundBlur);

			this.context = context;
			pages.Peek().Render(context);
		}

		internal void Navigate(PageBase page)
		{
			Navigate(page, false);
		}

		/// <summary>
		/// Runs at once unless a transition is running; in that case the request is queued together
		/// with its removal flag.
		/// </summary>
		internal void Navigate(PageBase page, bool removeCurrentPageFromStack)
		{
			if (IsInTransition)
				pendingCommands.Enqueue(new NavigationCommand() { Command = NavigationCommandType.Navigate, Page = page, RemoveCurrentPageFromStack = removeCurrentPageFromStack });
			else
				NavigateInternal(page, removeCurrentPageFromStack);
		}

		/// <summary>
		/// A null type pops one page; a given type pops pages until a page of exactly that type is
		/// on top.
		/// </summary>
		internal void GoBack(Type type = null)
		{
			if (IsInTransition)
				pendingCommands.Enqueue(new NavigationCommand() { Command = NavigationCommandType.GoBack, PageType = type });
			else
				GoBackInternal(type);
		}

		private void NavigateInternal(PageBase page, bool removeCurrentPageFromStack)
		{
			Debug.WriteLine("Pages in container: ");
			foreach (var p in pages) {
				Debug.WriteLine("= " + p.GetType().Name + " =");
			}
			Debug.WriteLine("Attempting to navigate to page " + page.GetType().Name);

			// The page navigated from becomes previousPage, whether it is removed or stays below.
			CurrentPage.OnNavigatedFrom(page);
			// For example, with the stack Home, Settings, navigating to About with removal pops
			// Settings, which becomes previousPage, and leaves Home, About.
			if (removeCurrentPageFromStack)
				previousPage = pages.Pop().GetType();
			else
				previousPage = CurrentPage.GetType();

			pages.Push(page);
			page.OnNavigatedTo();
			// The new page is laid out in the window, as the first page is.
			page.AlignPageToWindow();
			CurrentPageChanged?.Invoke(this, new PageChangedEventArgs(previousPage, page.GetType(), removeCurrentPageFromStack));

			// Every touch not marked persistent is released when the page changes.
			foreach (var touchEvent in TouchLayer.Instance.ListTouchEvents())
			{
				if (TouchLayer.Instance.AreTouchesPersistent(touchEvent) == false)
					TouchLayer.Instance.ReleaseTouchEvent(touchEvent);
			}

			Debug.WriteLine("Pages in container after navigate: ");
			foreach (var p in pages)
			{
				Debug.WriteLine("= " + p.GetType().Name + " =");
			}
		}

		private void GoBackInternal(Type typeToGoBackTo)
		{
			Debug.WriteLine("Pages in container: ");
			foreach (var p in pages)
			{
				Debug.WriteLine("= " + p.GetType().Name + " =");
			}
			Debug.WriteLine("Attempting to go back to " + typeToGoBackTo);

			// Captured before popping, so OnNavigatedFrom goes to the page that was on top. With
			// the stack A, B, C, going back to A pops C, then B: leaving is C and previousPage is
			// B.
			var leaving = CurrentPage;
			if (typeToGoBackTo != null)
				while (CurrentPage.GetType() != typeToGoBackTo)
					previousPage = pages.Pop().GetType();
			else
				previousPage = pages.Pop().GetType();

			leaving.OnNavigatedFrom(CurrentPage);
			CurrentPage.OnNavigatedTo();

			CurrentPageChanged?.Invoke(this, new PageChangedEventArgs(previousPage, CurrentPage.GetType()));

			Debug.WriteLine("Pages in container after going back: ");
			foreach (var p in pages)
			{
				Debug.WriteLine("= " + p.GetType().Name + " =");
			}

			ProcessGoBack();
		}

		private void ProcessGoBack()
		{
			// Uses PlatformManager's screen size rather than the margin-reduced WindowWidth and
			// WindowHeight that Udpate passes, and clears needsResize.
			Resize(PlatformManager.ScreenWidth, PlatformManager.ScreenHeight);
		}
	}
}
