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
	/// <summary>
	/// Plain width/height pair in float units; the int overload only widens the width before
	/// delegating.
	/// </summary>
	public struct Size
	{
		public float Width;
		public float Height;

		public Size(int width, float height) : this((float)width, height)
		{ }

		public Size(float width, float height)
		{
			this.Width = width;
			this.Height = height;
		}
	}

	/// <summary>
	/// Owns a page's root controls: finds them by name, hands each frame's touches to the controls
	/// under the finger, draws them, and keeps the modal dialog shown over them.
	/// </summary>
	public class UIManager
	{
		List<UIControl> rootControls;

		public static UIManager Instance { get; private set; }

		public static event EventHandler<TouchActionEventArgs> FingerPressed = delegate { };
		public static event EventHandler<TouchActionEventArgs> FingerMoved = delegate { };
		public static event EventHandler<TouchActionEventArgs> FingerReleased = delegate { };

		public static event EventHandler ModalDialogChanged = delegate { };

		public List<UIControl> Children
		{
			get { return this.rootControls; }
			set { this.rootControls = value; }
		}

		private static UIControl currentModalControl;

		public static UIControl ModalControl
		{
			get { return currentModalControl; }
			set { currentModalControl = value; }
		}

		public UIManager()
		{
			this.rootControls = new List<UIControl>();
			Instance = this;
		}

		/// <summary>
		/// Touches go to the modal dialog alone while one is shown, else to every root.
		/// </summary>
		public void Update(float dt, int width, int height)
		{
			ProcessEvents(TouchLayer.Instance.ListTouchEvents());

			foreach (UIControl child in rootControls.ToArray())
			{
				child.Update(dt);
			}
		}

		/// <summary>
		/// Each touch goes to the controls whose touch area holds it, parent before children. A
		/// release also goes to the control that saw the press, so it can finish a click.
		/// </summary>
		private void ProcessEvents(List<TouchActionEventArgs> events)
		{
			foreach (var touch in events)
			{
				var controls = new List<UIControl>(4);
				var position = touch.Position;
				if (currentModalControl != null)
					GetControlsAtLocation(new List<UIControl>() { currentModalControl }, ref position, controls);
				else
					GetControlsAtLocation(rootControls, ref position, controls);

				switch (touch.State)
				{
					case TouchLocationState.Pressed:
						FingerPressed(this, touch);
						foreach (var control in controls)
							control.OnFingerPressed(touch);
						break;
					case TouchLocationState.Moved:
						FingerMoved(this, touch);
						foreach (var control in controls)
							control.OnFingerMoved(touch);
						break;
					case TouchLocationState.Released:
						FingerReleased(this, touch);
						foreach (var control in controls)
							control.OnFingerReleased(touch);
						break;
				}
			}
		}

		public void Render(RenderingContext context)
		{
			foreach (var child in rootControls)
			{
				if (child.IsVisible)
					child.Render(context);
			}
		}

		/// <summary>
		/// The first control with this name, searching every root depth-first.
		/// </summary>
		public UIControl FindControl(string name)
		{
			return FindControl(rootControls, name);
		}

		private static UIControl FindControl(IEnumerable<UIControl> controls, string name)
		{
			foreach (var control in controls)
			{
				if (control.Name == name)
					return control;
				var container = control as ContainerControl;
				if (container != null && container.Children != null)
				{
					var found = FindControl(container.Children, name);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		internal void AddChild(UIControl control)
		{
			rootControls.Add(control);
		}

		internal void RemoveChild(UIControl control)
		{
			rootControls.Remove(control);
		}

		public void AddPage(PageBase page)
		{
			WindowContainer.Instance.Navigate(page);
		}

		/// <summary>
		/// Only the page on top can leave; a page further down stays.
		/// </summary>
		public void RemovePage(PageBase page)
		{
			if (WindowContainer.Instance.CurrentPage == page)
				WindowContainer.Instance.GoBack();
		}

		public void PopCurrentPage()
		{
			WindowContainer.Instance.GoBack();
		}

		/// <summary>
		/// Pending touches are dropped first so a tap that opened the dialog cannot also land on
		/// it.
		/// </summary>
		internal void ShowDialog(ContainerControl control)
		{
			foreach (var touch in TouchLayer.Instance.ListTouchEvents())
				TouchLayer.Instance.ReleaseTouchEvent(touch);
			SetModal(control);
		}

		/// <summary>
		/// At most one dialog sits in rootControls at a time; the previous one is removed before
		/// the new one is added.
		/// </summary>
		internal void SetModal(UIControl control)
		{
			if (currentModalControl != null)
				rootControls.Remove(currentModalControl);

			currentModalControl = control;

			if (control != null && !rootControls.Contains(control))
				rootControls.Add(control);

			ModalDialogChanged?.Invoke(this, null);
		}

		internal void ResetModal()
		{
			if (currentModalControl == null)
				return;
			CloseDialog();
		}

		internal void CloseDialog()
		{
			SetModal(null);
		}

		/// <summary>
		/// Hidden or disabled controls are skipped together with their whole subtree. Otherwise
		/// hits are collected parent first, then children.
		/// </summary>
		private void GetControlsAtLocation(List<UIControl> children, ref Vector2 position, List<UIControl> controls)
		{
			foreach (UIControl child in children)
			{
				if (!child.IsVisible || !child.Enabled)
					continue;

				if (child.TouchBounds.Contains(position))
					controls.Add(child);

				var container = child as ContainerControl;
				if (container != null && container.Children != null)
					GetControlsAtLocation(container.Children, ref position, controls);
			}
		}
	}
}
