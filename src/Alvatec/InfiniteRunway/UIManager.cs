/*
 * Runs the screen's tree of UI controls each frame. Update reads raw touches and keys, raises the
 * finger events, then walks each root and its descendants depth-first to hand every control the
 * touches with its depth, and finally updates the roots. Render draws visible roots in list order,
 * each under its own renderer, then raises the overlay event. Modal dialogs form a chain; SetModal
 * swaps the current one into the roots, and while it is visible only it receives touches. The
 * modal control and the dragged-over controls are static, so all instances share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
	public struct Size
	{
		public float Width;
		public float Height;

		public float Y => Height;

		/// <summary>
		/// Lets an integer width be passed with a float height; the width is widened to float.
		/// </summary>
		public Size(int width, float height) : this((float)width, height)
		{ }

		public Size(float width, float height)
		{
			this.Width = width;
			this.Height = height;
		}
	}

	public partial class UIManager
	{
		class InvertedDuplicateKeyComparer<TKey> : IComparer<TKey>
			where TKey : IComparable
		{
			public InvertedDuplicateKeyComparer()
			{
			}

			/// <summary>
			/// Larger keys first; equal keys never compare equal, so duplicates are kept.
			/// </summary>
			public int Compare(TKey x, TKey y)
			{
				// Example: Compare(5, 3) is 3.CompareTo(5) = -1, so 5 sorts before 3. Compare(4,
				// 4) gives 1 instead of 0, so SortedList.Add never meets an equal key and never
				// throws, but lookups by key cannot find an entry.
				int result = y.CompareTo(x);
				return result == 0 ? 1 : result;
			}
		}

		/// <summary>
		/// The constructor leaves this null while Update, Render and AddChild read it, so it has to
		/// be filled, for example through Children, before they run.
		/// </summary>
		List<UIControl> rootControls;
		/// <summary>
		/// Touch IDs that went down this frame; UpdateInputs clears and refills it, and
		/// DispatchMessages passes it to each control's SetState.
		/// </summary>
		List<int> activeIDs;

		protected static Dictionary<int, UIControl> capturedControls; //Necessary so dragged data can be carried
		/// <summary>
		/// Static, so every UIManager sees the same modal control; while it is set, ProcessEvents
		/// takes focus from the last root each frame.
		/// </summary>
		private static UIControl currentModalControl;

		/// <summary>
		/// The finger events start with an empty handler; RenderOverlay starts with none.
		/// </summary>
		public static event EventHandler<TouchActionEventArgs> FingerPressed = delegate { };
		public static event EventHandler<TouchActionEventArgs> FingerMoved = delegate { };
		public static event EventHandler<TouchActionEventArgs> FingerReleased = delegate { };

		public static event EventHandler ModalDialogChanged = delegate { };
		public static event EventHandler<OverlayRenderEventArgs> RenderOverlay;
		public List<UIControl> Children
		{
			get
			{
				return this.rootControls;
			}
			set
			{
				this.rootControls = value;
			}
		}
		/// <summary>
		/// Index of the last visible root drawn by Render, or -1 when none is visible.
		/// </summary>
		private int renderingIndex;

		/// <summary>
		/// Dialogs in the order they were first shown; CloseDialog moves forward through it and
		/// wraps to the start.
		/// </summary>
		private List<UIControl> modalControlList;
		/// <summary>
		/// Touch IDs held down across frames: added on a finger's first press or move, removed on
		/// release or cancel.
		/// </summary>
		private List<int> pressedItems;

		/// <summary>
		/// Turned on when the first dialog of the chain is shown; CloseDialog hides it only when
		/// the chain holds a single dialog.
		/// </summary>
		private RectangleShape modalDialogBackground;
		/// <summary>
		/// The dialog SetModal last placed among the roots; ProcessEvents routes touches to it
		/// alone while it is visible and still a root.
		/// </summary>
		private UIControl currentDialogControl;

		public static UIControl ModalControl
		{
			get
			{
				return currentModalControl;
			}
			set
			{
				currentModalControl = value;
			}
		}

		public UIManager()
		{
			this.activeIDs = new List<int>();
			this.pressedItems = new List<int>();
			this.modalControlList = new List<UIControl>();
			this.modalDialogBackground = new RectangleShape();
		}

		public void Initialize()
		{
		}

		public void Resize(int width, int height)
		{
		}

		/// <summary>
		/// UpdateInputs refills activeIDs before ProcessEvents passes them to the controls;
		/// swapping the two calls would hand controls the previous frame's new presses.
		/// </summary>
		public void Update(float dt, int width, int height)
		{
			UpdateInputs(dt);
			ProcessEvents();

			foreach (UIControl child in rootControls)
			{
				child.Update(dt, width, height);
			}
		}

		private void UpdateInputs(float dt)
		{
			activeIDs.Clear();

			object inputSession = InputManager.Manager.BeginInput();

			while (InputManager.Manager.NextEvent(inputSession, out TouchInput touch))
			{
				// Only presses are dropped while input is blocked, so a finger already down keeps
				// being tracked and its release still ends it.
				if (UserInterfaceManager.Manager.AllowInput || touch.State != TouchInputState.Pressed)
				{
					// A finger enters both lists on its first Pressed or Moved event and only
					// then, so activeIDs holds the fingers newly down this frame. Example: in
					// frame one a Pressed for ID 3 adds it to both lists; in frame two a Moved for
					// ID 3 adds nothing. A press dropped while input was blocked is picked up at
					// the finger's first move.
					if (!pressedItems.Contains(touch.ID) && (touch.State == TouchInputState.Moved || touch.State == TouchInputState.Pressed))
					{
						pressedItems.Add(touch.ID);
						activeIDs.Add(touch.ID);
					}

					// Release or cancel ends tracking, so the same ID pressed again later counts
					// as new.
					if (pressedItems.Contains(touch.ID) && (touch.State == TouchInputState.Released || touch.State == TouchInputState.Cancelled))
					{
						pressedItems.Remove(touch.ID);
					}
				}
			}

			// The touch session is ended before the key session begins; each Begin call is paired
			// with its End.
			InputManager.Manager.EndInput(inputSession);

			inputSession = InputManager.Manager.BeginKeyInput();

			while (InputManager.Manager.NextKeyEvent(inputSession, out KeyEvent keyEvent))
			{
				// X or Y flips the performance overlay and S flips the general stats; only the
				// Pressed state counts, so one press flips once.
				if (keyEvent.State == KeyInputState.Pressed && (keyEvent.Key == Keys.X || keyEvent.Key == Keys.Y))
				{
					RenderStats.ShowPerfStats = !RenderStats.ShowPerfStats;
				}

				if (keyEvent.State == KeyInputState.Pressed && keyEvent.Key == Keys.S)
				{
					RenderStats.ShowStats = !RenderStats.ShowStats;
				}

				// The platform's back key (Escape on the desktop) goes to the page shown.
				if (keyEvent.State == KeyInputState.Pressed && keyEvent.Key == Keys.Escape)
				{
					CurrentPanel.OnBackKeyPressed();
				}
			}

			InputManager.Manager.EndKeyInput(inputSession);
		}

		private void ProcessEvents()
		{
			object session;

			List<TouchActionEventArgs> events;

			Dictionary<TouchActionEventArgs, UIControl> eventOwners;

			// First pass: every captured touch raises the matching finger event, and any state
			// other than Moved counts as new input.
			session = InputManager.Manager.BeginCapture();

			TouchActionEventArgs capture = new TouchActionEventArgs();

			var inputChanged = false;

			while (InputManager.Manager.NextCapture(session, ref capture))
			{
				if (capture.State == TouchLocationState.Pressed)
				{
					FingerPressed?.Invoke(this, capture);
				}

				if (capture.State == TouchLocationState.Moved)
				{
					FingerMoved?.Invoke(this, capture);
				}

				if (capture.State == TouchLocationState.Released)
				{
					FingerReleased?.Invoke(this, capture);
				}

				if (capture.State != TouchLocationState.Moved)
				{
					inputChanged = true;
				}
			}

			// Needs both a true result from EndCapture and a capture that was not a move, so a
			// frame of pure moves doesn't reset the idle time below.
			if (InputManager.Manager.EndCapture(session) && inputChanged)
			{
				UserInterfaceManager.Manager.InputReceived = true;
			}

			var index = 0;
			// Read before the snapshot below, so count - 1 is the last root in it even if
			// dispatching changes rootControls.
			var count = rootControls.Count;

			// A touch can open or close a root (a menu), so the walk goes over the roots as they
			// stood when it began.
			foreach (var root in rootControls.ToArray())
			{
				session = InputManager.Manager.BeginOutput();

				events = new List<TouchActionEventArgs>();
				eventOwners = new Dictionary<TouchActionEventArgs, UIControl>();

				var orderedEvents = new SortedList<int, TouchActionEventArgs>(new InvertedDuplicateKeyComparer<int>());

				var received = false;

				// Each finger's event args are fetched by ID and added once, however many outputs
				// it has in this pass; moving and hovering alone don't count as received input.
				while (InputManager.Manager.NextOutput(session, out TouchInput touch))
				{
					var touchArgs = InputManager.Manager.Find(touch.ID);

					if (!events.Contains(touchArgs))
					{
						events.Add(touchArgs);
					}

					if (touch.State != TouchInputState.Moved && touch.State != TouchInputState.Hovering)
					{
						received = true;
					}
				}

				if (InputManager.Manager.EndOutput(session) && received)
				{
					UserInterfaceManager.Manager.InputReceived = true;
				}

				if (index == (count - 1) && currentModalControl != null)
				{
					root.LostFocus();
				}

				// Example: a root at depth 2 gives its children depth 3 and their children depth
				// 4.
				int depth = root.GetDepth();

				// Children start one level below the root's own depth, and each nesting level adds
				// one. While a modal dialog is up, it alone takes the touches.
				if (currentDialogControl == null || !currentDialogControl.Visibility || !rootControls.Contains(currentDialogControl) || root == currentDialogControl)
					DispatchMessages(root.Children, depth + 1, events);

				// AddEvent keeps the first root that saw each event as its owner; orderedEvents
				// sorts the events by Order, largest first, and keeps equal orders.
				foreach (TouchActionEventArgs touchEvent in events)
				{
					AddEvent(eventOwners, touchEvent, root);
					orderedEvents.Add(touchEvent.Order, touchEvent);
				}

				index++;
			}

			// Resets the idle timer and clears the flag, so each frame must set it again to count
			// as input.
			if (UserInterfaceManager.Manager.InputReceived)
			{
				UserInterfaceManager.Manager.InputIdleTime = 0;
				UserInterfaceManager.Manager.InputReceived = false;
			}
		}

		/// <summary>
		/// Pre-order walk: a control gets its state and messages before any of its children. A
		/// control whose IsVisible is false still gets its own, and only its children are skipped.
		/// Example of the clip filter: for a viewer covering x 0–100, a press at x 150 is withheld
		/// from its children. Moves and releases pass wherever they fall, so a finger that pressed
		/// inside and slid out still reaches them.
		/// </summary>
		private void DispatchMessages(List<UIControl> Children, int depth, List<TouchActionEventArgs> events)
		{
			foreach (UIControl child in Children)
			{
				child.SetState(this.activeIDs, depth, events);

				child.SendMessages(events);

				// A hidden control's children take no touches; a control that clips its children (a
				// scroll viewer) lets them take only the fingers pressed inside it.
				if (child.IsVisible)
					DispatchMessages(child.Children, depth + 1, child.ClipToBounds ? events.FindAll(e => e.State != TouchLocationState.Pressed || child.Bounds.Contains(e.Position)) : events);
			}
		}

		/// <summary>
		/// An event that already has an owner keeps it; later adds for it are ignored.
		/// </summary>
		private void AddEvent(Dictionary<TouchActionEventArgs, UIControl> events, TouchActionEventArgs @event, UIControl child)
		{
			if (!events.ContainsKey(@event))
			{
				events.Add(@event, child);
			}
		}

		/// <summary>
		/// Every root, visible or not, goes through DetectControlsInside. A visible root is drawn
		/// under the renderer for its own type, and the previous renderer's type is restored right
		/// after, so the next root starts from it. Roots later in the list draw after earlier ones,
		/// and the overlay event fires after all of them.
		/// </summary>
		public void Render(RenderingContext context)
		{
			renderingIndex = -1;
			for (int i = 0; i < rootControls.Count; i++)
			{
				var child = rootControls[i];

				UserInterfaceManager.Manager.RenderingQueue.DetectControlsInside(child);

				if (child.Visibility)
				{
					this.renderingIndex = i;

					BaseRenderer previousRenderer = RenderManager.Manager.CurrentRenderer;

					RenderManager.Manager.SetRenderer(child.GetType());
					child.Render(context);
					RenderManager.Manager.SetRenderer(previousRenderer.GetType());
				}
			}
			RenderOverlay?.Invoke(this, new OverlayRenderEventArgs());
		}

		/// <summary>
		/// A root already shown (a menu opened again) stays once.
		/// </summary>
		internal void AddChild(UIControl control)
		{
			if (!rootControls.Contains(control))
				rootControls.Add(control);
		}

		/// <summary>
		/// Removing a control that isn't a root does nothing.
		/// </summary>
		internal void RemoveChild(UIControl control)
		{
			rootControls.Remove(control);
		}

		internal void UpdateLayout()
		{
			foreach (UIControl item in rootControls)
			{
				UpdateLayout(item);
			}
		}

		/// <summary>
		/// Depth-first: a control's UpdateLayout runs before those of its children.
		/// </summary>
		private void UpdateLayout(UIControl item)
		{
			item.UpdateLayout();
			foreach (UIControl child in item.Children)
			{
				UpdateLayout(child);
			}
		}

		/// <summary>
		/// Unloads every texture asset found, walking the list from its end, and then the
		/// application's asset file.
		/// </summary>
		internal void Dispose()
		{
			List<string> textureAssets = AssetManager.Manager.GetContainedAssetsThatContain(ApplicationInfo.AssetTypes.Texture);

			for (int i = textureAssets.Count - 1; i >= 0; i--)
			{
				ArrayElement asset = AssetManager.Manager.GetAsset(textureAssets[i]);

				AssetManager.Manager.UnloadAsset(asset);
			}

			AssetManager.Manager.UnloadFile(ApplicationInfo.AssetFile);
		}

		/// <summary>
		/// Pending touches are dropped first so a tap that opened the dialog cannot also land on
		/// it. A dialog shown for the first time joins the end of the chain.
		/// </summary>
		internal void ShowDialog(ContainerControl control)
		{
			InputManager.Manager.ClearTouchInputs();

			if (!modalControlList.Contains(control))
				modalControlList.Add(control);

			UIManager.ModalControl = control;

			currentModalControl.IsHitTestVisible = true;

			SetModal(currentModalControl);

			// Only the first dialog of the chain turns the background on: with [A, B], showing A
			// shows it and showing B leaves it as it was.
			if (control == modalControlList[0])
			{
				modalDialogBackground.IsHitTestVisible = true;
				modalDialogBackground.Visibility = true;
			}
		}

		/// <summary>
		/// At most one dialog sits in rootControls at a time; the previous one is removed and
		/// hidden before the new one is added (a dialog shown again stays as it is).
		/// </summary>
		internal void SetModal(UIControl control)
		{
			if (currentDialogControl != null && currentDialogControl != control)
			{
				rootControls.Remove(currentDialogControl);
				currentDialogControl.Visibility = false;
			}

			currentDialogControl = control;

			if (!rootControls.Contains(currentDialogControl))
			{
				rootControls.Add(currentDialogControl);
			}

			// Subscribers receive null event arguments.
			ModalDialogChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Clearing ModalControl makes ProcessEvents stop taking focus from the last root, and
		/// CloseDialog then moves currentDialogControl along the chain. The background is set
		/// visible here, and CloseDialog hides it again only when the chain holds one dialog.
		/// </summary>
		internal void ResetModal()
		{
			if (currentModalControl == null)
			{
				return;
			}

			modalDialogBackground.Visibility = true;

			currentModalControl.IsHitTestVisible = false;
			UIManager.ModalControl = null;
			CloseDialog();
		}

		/// <summary>
		/// Needs at least one dialog in the chain, since modalControlList[0] throws on an empty
		/// list. Examples with [A, B, C]: closing B shows C, and closing C wraps to A while the
		/// background stays. With [A] alone, closing A sets A again and hides the background.
		/// </summary>
		internal void CloseDialog()
		{
			int currentIndex = modalControlList.IndexOf(currentDialogControl);

			if (currentIndex < modalControlList.Count - 1)
			{
				SetModal(modalControlList[currentIndex + 1]);
			}
			else
			{
				SetModal(modalControlList[0]);

				if (currentIndex == 0)
				{
					modalDialogBackground.IsHitTestVisible = false;
					modalDialogBackground.Visibility = false;
				}
			}
		}

		private object draggedObject;

		public object DraggedObject { set { draggedObject = value; } }
		public Vector2 DragPosition { set { } }

		/// <summary>
		/// Forgets every held finger, so each one counts as newly pressed at its next move. It then
		/// records the controls under the point by UniqueID; two hit controls sharing a UniqueID
		/// make Dictionary.Add throw.
		/// </summary>
		internal void StartDrag(Vector2 vector2, object tag)
		{
			pressedItems.Clear();

			capturedControls = new Dictionary<int, UIControl>();

			var controls = new List<UIControl>(4);

			GetControlsAtLocation(ref vector2, controls);

			foreach (UIControl control in controls)
			{
				capturedControls.Add(control.UniqueID, control);
			}
		}

		/// <summary>
		/// Clears the dictionary StartDrag created; called before any StartDrag, capturedControls
		/// is still null and Clear throws.
		/// </summary>
		internal void EndDrag(Vector2 vector2, UIControl originControl, object tag)
		{
			capturedControls.Clear();

			var controls = new List<UIControl>(4);

			GetControlsAtLocation(ref vector2, controls);
		}

		internal void UpdateDrag(Vector2 vector2, object tag)
		{
			var controls = new List<UIControl>(4);

			GetControlsAtLocation(ref vector2, controls);
		}

		/// <summary>
		/// Clears the list first, so callers can reuse one list across calls.
		/// </summary>
		internal void GetControlsAtLocation(ref Vector2 position, List<UIControl> controls)
		{
			controls.Clear();

			GetControlsAtLocation(rootControls, ref position, controls);
		}

		/// <summary>
		/// A control with IsAbsoluteInputEnabled false is skipped together with all its
		/// descendants. The others are tested, and their children are searched even when the parent
		/// misses, so the list runs from outer to inner controls in tree order.
		/// </summary>
		private void GetControlsAtLocation(List<UIControl> children, ref Vector2 position, List<UIControl> controls)
		{
			foreach (UIControl child in children)
			{
				if (!child.IsAbsoluteInputEnabled)
				{
					continue;
				}

				if (child.HitTest(position))
				{
					controls.Add(child);
				}

				GetControlsAtLocation(child.Children, ref position, controls);
			}
		}

		private float inputIdleTime;

		public float InputIdleTime { set { inputIdleTime = value; } }
	}
}
