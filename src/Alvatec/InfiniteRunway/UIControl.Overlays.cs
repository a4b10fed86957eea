using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The game page's panels as another UI generation names them: a control goes over the others
    /// by its depth or by coming last among its parent's children, the selected one is the focused
    /// one, and a panel can keep its buttons from taking touches.
    /// </summary>
    public partial class UIControl
    {
        public int ZIndex { get { return Depth; } set { Depth = value; } }

        public bool IsSelected
        {
            get { return IsFocused; }
            set
            {
                if (value)
                    SetFocus();
                else
                    LostFocus();
            }
        }

        public void BringToFront()
        {
            var siblings = Parent?.Children;
            if (siblings != null && siblings.Remove(this))
                siblings.Add(this);
        }

        /// <summary>
        /// Whether the buttons in the panel take touches.
        /// </summary>
        public void UpdateButtonsOnly(bool enabled)
        {
            foreach (UIControl child in Children)
            {
                if (child is Button)
                    child.IsHitTestVisible = enabled;
                child.UpdateButtonsOnly(enabled);
            }
        }

        public float PercentWidth(float percent)
        {
            return Bounds.Width * percent / 100;
        }
    }

    public static class ContainerControlLookup
    {
        public static T Get<T>(this ContainerControl container, string name) where T : UIControl
        {
            return container.FindControl(name) as T;
        }
    }

    public partial class Button
    {
        /// <summary>
        /// The side of its panel the button keeps to.
        /// </summary>
        public Dock Alignment
        {
            set { HorizontalAlignment = value == Dock.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left; }
        }

        public bool ScaleToFit { get; set; }

        public float PreferredWidth { set { Width = value; } }

        /// <summary>
        /// The most the button grows to; its padding and margins size it below that.
        /// </summary>
        public float PreferredHeight { get; set; }
    }

    public partial class TextBlock
    {
        /// <summary>
        /// Whether a fade is under way.
        /// </summary>
        public bool IsProcessingVisibility
        {
            get { return fade != null && fade.Elapsed.TotalSeconds < fadeDelay + fadeDuration; }
        }

        /// <summary>
        /// The text shows for the time shown, then fades over the duration, both in seconds.
        /// </summary>
        public void FadeOutIn(float duration, float shown)
        {
            FadeOut(duration, shown);
        }
    }

    /// <summary>
    /// Pages as the game page keeps them: a page opens over the current one on the page stack; an
    /// overlay (the wait dialog) is one of the manager's controls, over the page's, until removed;
    /// an alert shows from its making. The manager's container (the screen) is where its controls
    /// are found.
    /// </summary>
    public partial class UIManager
    {
        public List<UIControl> Pages => Children;

        public UIControl CurrentPage => Children[Children.Count - 1];

        public UIManager Container => this;

        public Rectangle ContainerBounds => new Rectangle(0, 0, PlatformManager.ScreenWidth, PlatformManager.ScreenHeight);

        public UIControl SelectedControl => UIControl.FocusedControl;

        public UIControl Get(string name)
        {
            return FindControl(name);
        }

        internal void AddPage(ModalAlert alert)
        {
        }

        public void RemovePage(UIControl page, Action removed = null)
        {
            RemoveChild(page);
            removed?.Invoke();
        }

        public void RemovePage(UIControl page, Action<UIControl> removed)
        {
            RemoveChild(page);
            removed(page);
        }
    }
}
