using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The log's rows as the built renderer draws them: a row's text through the context's text
    /// host (wrapped at its width, scaled, in its colour), unzoomed, from the list's top.
    /// </summary>
    public partial class MessageLogListBox
    {
        private float MeasuredHeight => 0;

        private float Zoom => 1f;

        private int OffsetRadius => UIUtils.ScaleForCurrentDPI(10);

        private int ScrollPaddingBottom { get; set; }

        private bool AutoScroll => !DisableAutoScroll;

        private float ScrollPosition { set { ScrollOffset = value; } }

        /// <summary>
        /// Moves the rows drawn next through the context's text host.
        /// </summary>
        private static void Translate(RenderingContext context, float x, float y)
        {
            context.Host.Translation += new Vector2(x, y);
        }

        private void RequestLayout()
        {
            InvalidateLayout();
        }

        /// <summary>
        /// A drag is no tap: the list lets the finger go.
        /// </summary>
        private void CancelFingerPressed()
        {
            ReleaseCapture();
        }

        private int HostFont(RenderingContext context)
        {
            return RenderingContext.Instance.GetFont(FontFamily ?? Theme.DefaultFontFamily, (FontSize > 0 ? FontSize : TextAttributes.DefaultUITextSize) * context.Host.FontScale);
        }

        private void Render(RenderingContext context, string text, float x, float y)
        {
            var flags = context.Host.Multiline ? TextFormatFlags.WordBreak : TextFormatFlags.Default;
            context.DrawString(text, Bounds.X + x + context.Host.Translation.X, Bounds.Y + y + context.Host.Translation.Y, Width - x, Height, HostFont(context), context.Host.DefaultColor, flags | TextFormatFlags.Left | TextFormatFlags.Top);
        }

        /// <summary>
        /// The text's width on one line, and the lines it takes wrapped at the host's width.
        /// </summary>
        private float MeasureStringWidth(RenderingContext context, string text, out int lines)
        {
            var width = RenderingContext.Instance.MeasureString(HostFont(context), text).X;
            lines = context.Host.MaxWidth > 0 ? (int)Math.Ceiling(width / context.Host.MaxWidth) : 1;
            return width;
        }

        /// <summary>
        /// A tapped row's tag goes to the logs' ItemClicked handlers as the sender.
        /// </summary>
        private static class EventQueue
        {
            public static void Enqueue(EventArgs e, UIControl source, object tag, EventHandler fallback)
            {
                (UIManager.GetEvent("MessageLog") ?? fallback)(tag, e);
            }
        }
    }

    public partial class WelcomeMessageDialog
    {
        private void RemoveAll()
        {
            foreach (var child in Children.ToList())
                RemoveChild(child);
        }

        /// <summary>
        /// The session's welcome text and whether it is still to be shown; text 1104 is the OK
        /// button's.
        /// </summary>
        private static class Logic
        {
            public static bool PromptWelcomeMessage { get; set; }

            public static string WelcomeMessage { get; set; }

            public static string GetText(int id)
            {
                return id == 1104 ? PageBase.Localizer.Instance.GetString("OK") : string.Empty;
            }
        }
    }

    public partial class UIControl
    {
        protected void FillRect(RenderingContext context, Rect rect, Color color)
        {
            context.FillRectangle(Bounds.X + rect.X + context.Host.Translation.X, Bounds.Y + rect.Y + context.Host.Translation.Y, rect.Width, rect.Height, color);
        }

        protected void FillRect(RenderingContext context, Rectangle rect, Color color, int alpha)
        {
            context.FillRectangle(rect.X, rect.Y, rect.Width, rect.Height, new Color(color, alpha));
        }
    }

    public partial class UIManager
    {
        private static readonly Dictionary<string, EventHandler> namedEvents = new Dictionary<string, EventHandler>();

        /// <summary>
        /// Handlers kept by name, shared by every control that raises that name.
        /// </summary>
        public static void AttachEvent(string name, EventHandler handler)
        {
            namedEvents[name] = GetEvent(name) + handler;
        }

        public static void RemoveEvent(string name, EventHandler handler)
        {
            namedEvents[name] = GetEvent(name) - handler;
        }

        public static EventHandler GetEvent(string name)
        {
            return namedEvents.TryGetValue(name, out var handler) ? handler : null;
        }

        public static UIControl ModalDialog { get { return ModalControl; } set { ModalControl = value; } }
    }

    public struct Rect
    {
        public float X, Y, Width, Height;

        public Rect(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// The text colours of the log: 17 a row, 20 the other rows, 19 the tapped row, 21 the text.
    /// </summary>
    public static class ParsedText
    {
        public static readonly Color[] AllColors = Enumerable.Repeat(Color.Transparent, 17)
            .Concat(new[] { new Color(28, 28, 28), Color.Transparent, new Color(0, 105, 205), new Color(40, 40, 40), Color.White }).ToArray();
    }

    public static partial class Utility
    {
        public static float ConvertDipToPixel(float dip)
        {
            return UIUtils.ScaleForCurrentDPI(dip);
        }
    }
}
