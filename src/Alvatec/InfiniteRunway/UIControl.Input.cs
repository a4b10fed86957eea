using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// How a control takes part in the UI manager's frame: its place in the tree, hit tests, and
	/// the fingers it owns from the press that landed on it until their release.
	/// </summary>
	public partial class UIControl
	{
		private static readonly List<UIControl> noChildren = new List<UIControl>();
		private static int lastUniqueID;
		private readonly List<int> ownedTouches = new List<int>();

		/// <summary>
		/// A control without children answers an empty list.
		/// </summary>
		public virtual List<UIControl> Children
		{
			get { return noChildren; }
			set { }
		}

		public int UniqueID { get; } = ++lastUniqueID;

		public bool IsHitTestVisible { get; set; } = true;

		/// <summary>
		/// The UI manager hands the control the fingers that land on it; one that reads the
		/// screen's fingers itself says false.
		/// </summary>
		public bool InterpretsFinger { get; set; } = true;

		public bool HasPriority { get; set; }

		/// <summary>
		/// A hidden or disabled control, and everything below it, takes no touches.
		/// </summary>
		public bool IsAbsoluteInputEnabled
		{
			get { return IsVisible && Enabled; }
		}

		public Rectangle TransformedBounds
		{
			get { return Bounds; }
		}

		public Rectangle ScreenBounds
		{
			get { return Bounds; }
		}

		/// <summary>
		/// The control's own area, from its top-left corner.
		/// </summary>
		public Rectangle LocalBounds
		{
			get { return new Rectangle(0, 0, Bounds.Width, Bounds.Height); }
		}

		/// <summary>
		/// Controls draw straight to the screen; none draws into a target of its own.
		/// </summary>
		public bool IsRenderingOffScreen
		{
			get { return false; }
		}

		public virtual void RenderOffScreen(RenderingContext context)
		{
			Render(context);
		}

		/// <summary>
		/// A picture drawn over the control's bounds before its content.
		/// </summary>
		public Microsoft.Xna.Framework.Graphics.Texture2D BackgroundImage { get; set; }

		/// <summary>
		/// Sizes the control by a rectangle meant for a screen of that width and height, scaled to
		/// this screen.
		/// </summary>
		public void PercentSetup(Rectangle rectangle, float totalWidth, float totalHeight)
		{
			float sx = PlatformManager.ScreenWidth / totalWidth, sy = PlatformManager.ScreenHeight / totalHeight;
			Bounds = new Rectangle((int)(rectangle.X * sx), (int)(rectangle.Y * sy), (int)(rectangle.Width * sx), (int)(rectangle.Height * sy));
		}

		/// <summary>
		/// The top-left corner; moving it keeps the size.
		/// </summary>
		public float X
		{
			get { return Bounds.X; }
			set { Bounds = new Rectangle((int)value, Bounds.Y, Bounds.Width, Bounds.Height); }
		}

		public float Y
		{
			get { return Bounds.Y; }
			set { Bounds = new Rectangle(Bounds.X, (int)value, Bounds.Width, Bounds.Height); }
		}

		/// <summary>
		/// How far the control is moved from where it was laid out; changing it moves the bounds.
		/// </summary>
		public float TransformX
		{
			get { return transformX; }
			set { Bounds = new Rectangle(Bounds.X + (int)value - (int)transformX, Bounds.Y, Bounds.Width, Bounds.Height); transformX = value; }
		}

		public float TransformY
		{
			get { return transformY; }
			set { Bounds = new Rectangle(Bounds.X, Bounds.Y + (int)value - (int)transformY, Bounds.Width, Bounds.Height); transformY = value; }
		}

		private float transformX, transformY;

		/// <summary>
		/// From the control's coordinates to the screen's: none, as bounds are screen pixels.
		/// </summary>
		public Matrix TotalTransform
		{
			get { return Matrix.Identity; }
		}

		public bool ClipToBounds { get; set; }

		public bool ObserverActionResult { get; set; }

		public void RequestUpdateForPresentation()
		{
			InvalidateLayout();
		}

		/// <summary>
		/// Places the control in its parent by fractions of the parent's size.
		/// </summary>
		public void SetRelativeBounds(float x, float y, float width, float height)
		{
			if (Parent != null)
				Bounds = new Rectangle(Parent.Bounds.X + (int)(x * Parent.Bounds.Width), Parent.Bounds.Y + (int)(y * Parent.Bounds.Height), (int)(width * Parent.Bounds.Width), (int)(height * Parent.Bounds.Height));
		}

		/// <summary>
		/// Puts the control's top that far below its parent's top.
		/// </summary>
		public void AlignTop(int offset)
		{
			if (Parent != null)
				Bounds = new Rectangle(Bounds.X, Parent.Bounds.Y + offset, Bounds.Width, Bounds.Height);
		}

		public Vector2 Position
		{
			get { return new Vector2(Bounds.X, Bounds.Y); }
			set { Bounds = new Rectangle((int)value.X, (int)value.Y, Bounds.Width, Bounds.Height); }
		}

		public bool HitTest(Vector2 position)
		{
			return IsHitTestVisible && IsVisible && TouchBounds.Contains(position);
		}

		/// <summary>
		/// How many parents are above this control.
		/// </summary>
		public int GetDepth()
		{
			return Parent == null ? 0 : Parent.GetDepth() + 1;
		}

		public void Update(float dt, int width, int height)
		{
			Update(dt);
		}

		public virtual void UpdateLayout()
		{
		}

		public void LostFocus()
		{
			if (IsFocused)
			{
				focusedControl = null;
				OnFocusedControlChanged();
			}
		}

		/// <summary>
		/// Takes each finger pressed this frame (activeIDs) that lands inside this control.
		/// </summary>
		internal void SetState(List<int> activeIDs, int depth, List<TouchActionEventArgs> events)
		{
			Depth = depth;
			foreach (var e in events)
				if (activeIDs.Contains(e.ID) && e.State == TouchLocationState.Pressed && !ownedTouches.Contains(e.ID) && IsAbsoluteInputEnabled && InterpretsFinger && HitTest(e.Position))
					ownedTouches.Add(e.ID);
		}

		/// <summary>
		/// Passes on the press, moves and release of the fingers this control owns.
		/// </summary>
		internal void SendMessages(List<TouchActionEventArgs> events)
		{
			foreach (var e in events)
			{
				if (!ownedTouches.Contains(e.ID))
					continue;
				if (e.State == TouchLocationState.Pressed)
					OnFingerPressed(e);
				else if (e.State == TouchLocationState.Moved)
					OnFingerMoved(e);
				else if (e.State == TouchLocationState.Released)
				{
					ownedTouches.Remove(e.ID);
					OnFingerReleased(e);
				}
			}
		}
	}
}
