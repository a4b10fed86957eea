/*
 * Holds a list of child controls and passes calls on to each of them: visibility, enabled state,
 * layout invalidation, the per-frame Update, Render, data context and Dispose all go from the
 * container to every child. AddChild and RemoveChild keep each child's Parent in step with the
 * list and invalidate layout. FindControl and FindControls search the whole tree below a container
 * depth-first.
 */
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public partial class ContainerControl : UIControl
	{
        /// <summary>
        /// The Children setter can replace this list wholesale, even with null, so most members
        /// check it for null before looping.
        /// </summary>
        protected List<UIControl> children = new List<UIControl>();

        /// <summary>
        /// Whether the children keep their place and size as shares of this container's width
        /// and height; the layout loader sets them.
        /// </summary>
        public bool AutoScaleWidthPercent { get; set; }
        public bool AutoScaleHeightPercent { get; set; }

        public override List<UIControl> Children
        {
            get { return this.children; }
            set { this.children = value; }
        }

		/// <summary>
		/// Only the setter is overridden. The base stores the value first, then each child gets the
		/// same value, so hiding a container hides its whole subtree.
		/// </summary>
		public override bool Visibility {
			set {
				base.Visibility = value;

				if (this.Children != null)
				{
					foreach (var item in children)
					{
						item.Visibility = value;
					}
				}
			}
		}

		/// <summary>
		/// Children are updated before the container itself, the reverse of the order in
		/// Visibility.
		/// </summary>
		public override bool Enabled {
			set {
				if (this.children != null)
				{
					foreach (var item in this.children)
	                {
	                    item.Enabled = value;
	                }
				}
                base.Enabled = value;
			}
		}
    
        public ContainerControl()
		{
		}
    
        /// <summary>
        /// Parent is set and layout invalidated only for a new child. A repeat add returns before
        /// either.
        /// </summary>
        public virtual void AddChild(UIControl control)
        {
            if (this.children == null)
                this.children = new List<UIControl>();
            // A control is a child once, however often it is added.
            if (this.children.Contains(control))
                return;
            this.children.Add(control);
            control.Parent = this;
            this.InvalidateLayout();
        }
    
        /// <summary>
        /// The first control below this one with that name, searching each child before the
        /// next.
        /// </summary>
        public UIControl FindControl(string name)
        {
            foreach (var item in this.children)
            {
                if (item.Name == name)
                    return item;
                var found = (item as ContainerControl)?.FindControl(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Clears Parent and invalidates layout even when the control was not in the list.
        /// </summary>
        public void RemoveChild(UIControl control)
        {
            this.children.Remove(control);
            control.Parent = null;
            this.InvalidateLayout();
        }

        /// <summary>
        /// size is ignored; the call is the same as AddChild(control).
        /// </summary>
        public virtual void AddChild(UIControl control, int size)
        {
            this.AddChild(control);
        }
    
        /// <summary>
        /// Only the children are invalidated, since the base InvalidateLayout does nothing.
        /// </summary>
        internal override void InvalidateLayout()
        {
            if (this.children == null)
                return;
            foreach (var item in this.children)
            {
                item.InvalidateLayout();
            }
        
        }
    
        /// <summary>
        /// Children update before base.Update, so their bindings and long-press checks run ahead of
        /// the container's own.
        /// </summary>
        public override void Update(float p)
        {
            if (this.children != null)
            {
                foreach (var item in this.children)
                {
                    item.Update(p);
                }
            }
            base.Update(p);
        }
    
        /// <summary>
        /// Visible children are drawn in list order. base.Render is not called, so the container's
        /// own background image is not drawn. The loading overlay comes last, on top of the
        /// children, and only when both sides of Bounds are positive.
        /// </summary>
        public override void Render(RenderingContext context)
        {
            if (this.children != null)
            {
                foreach (var item in this.children)
                {
                    if (item.Visibility)
                        item.Render(context);
                }
            }
            if (this.Bounds.Height <= 0 || this.Bounds.Width <= 0)
                return;
            this.RenderAsyncOperationOverlay(context);
        }
    
        /// <summary>
        /// Assigning a child's DataContext runs that child's UpdateDataContext, so a new context
        /// cascades through the whole subtree.
        /// </summary>
        protected override void UpdateDataContext()
        {
            if (this.children == null)
                return;
            foreach (var item in this.children)
            {
                item.DataContext = this.DataContext;
            }
        }
    
        /// <summary>
        /// Searches the given sequence, not this container's list, and adds every control castable
        /// to T in pre-order. A matching container is both added and searched.
        /// </summary>
        public void FindControls<T>(IEnumerable<UIControl> children, List<T> found) where T : class
        {
            foreach (var item in children)
            {
                T obj = item as T;
                if ((object)obj != null)
                    found.Add(obj);
                if (item is ContainerControl && ((ContainerControl)item).Children != null)
                {
                    this.FindControls<T>((IEnumerable<UIControl>)((ContainerControl)item).Children, found);
                }
            }
        }
    
        /// <summary>
        /// base.Dispose runs before the children are disposed.
        /// </summary>
        public override void Dispose()
		{
            base.Dispose();
        
			if (this.children == null)
				return;
			foreach (var item in this.children)
			{
				item.Dispose();
			}
        }
	}
}
