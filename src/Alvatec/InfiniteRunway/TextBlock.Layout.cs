using System;
using System.Collections.Generic;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The text block's layout: the font it draws with, its text split into lines, where it is
    /// drawn, and the edit state its text input keeps.
    /// </summary>
    public partial class TextBlock
    {
        private StringBuilder sb;
        private string oldValue;
        private string oldText;
        private string alternativeText;
        private bool isEditableInputOpen;
        private bool lastLineOutsideVisibleBounds;
        private bool clippingRectangleEnabled;
        private bool enableLongPress;
        private int font;
        private Color activeForegroundColor = Color.White;
        private Color oldActiveForegroundColor = Color.Transparent;
        private Point currentPosition;
        private Rectangle currentBounds;
        private Point oldContainerScreenPosition;
        private Func<string> contentDelegate;
        private RichText richText;

        public TextBlock(string text)
            : this()
        {
            Text = text;
        }

        public Rectangle BoundsInScreenSpace
        {
            get { return Bounds; }
        }

        private ContainerControl Container
        {
            get { return Parent as ContainerControl; }
        }

        private System.Diagnostics.Stopwatch fade;
        private float fadeDuration, fadeDelay;

        /// <summary>
        /// Shows the rich text's characters in its font, size and colour.
        /// </summary>
        public RichText RichText
        {
            get { return richText; }
            set
            {
                richText = value;
                Text = value.ToString();
                FontFamily = value.DefaultFont;
                FontSize = value.DefaultFontSize;
                Foreground = value.DefaultColor;
            }
        }

        /// <summary>
        /// After the delay, the text fades out over the duration, both in seconds.
        /// </summary>
        public void FadeOut(float duration, float delay)
        {
            fadeDuration = duration;
            fadeDelay = delay;
            fade = System.Diagnostics.Stopwatch.StartNew();
        }

        /// <summary>
        /// How much of the text's colour shows: 1 until a fade begins, 0 once it ended.
        /// </summary>
        private float FadeFactor
        {
            get
            {
                if (fade == null)
                    return 1;
                float t = (float)fade.Elapsed.TotalSeconds - fadeDelay;
                return fadeDuration <= 0 ? (t < 0 ? 1 : 0) : MathHelper.Clamp(1 - t / fadeDuration, 0, 1);
            }
        }

        /// <summary>
        /// Lays the text out again on the next draw.
        /// </summary>
        public void Redraw()
        {
            textDirty = true;
        }

        /// <summary>
        /// The control's font family (the theme's by default) at its size (the normal text size
        /// by default), scaled for this screen's dpi when asked.
        /// </summary>
        private int MeasureFont(HorizontalAlignment alignment, bool scaled)
        {
            string family = FontFamily ?? Theme.DefaultFontFamily;
            float size = FontSize > 0 ? FontSize : Theme.TextSizes.Normal;
            return scaled ? UIUtils.GetFontForCurrentDpi(family, (int)size) : UIUtils.GetFont(family, size);
        }

        private static float LineSpacing(RenderingContext context, int font)
        {
            return context.MeasureString(font, string.Empty).Y;
        }

        /// <summary>
        /// The width of the part of line that the text before the cursor covers.
        /// </summary>
        private float GetOffsetBetweenStrings(string beforeCursor, string line)
        {
            return RenderingContext.Instance.MeasureString(Font, line.Substring(0, Math.Min(beforeCursor.Length, line.Length))).X;
        }

        /// <summary>
        /// The lines drawn: the text is split at line breaks and, when it wraps, after the last
        /// word that fits the width. visibleTextWidth is the widest line, at most the width;
        /// charOffset is how many characters a single line too wide to wrap hides at its start
        /// so that its end shows.
        /// </summary>
        private List<string> WordWrap(string value, int font, int width, int height, out int charOffset, out int visibleTextWidth)
        {
            var context = RenderingContext.Instance;
            var result = new List<string>();
            charOffset = 0;
            visibleTextWidth = 0;
            foreach (string paragraph in value.Split('\n'))
            {
                var line = new StringBuilder();
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (textWrapping != TextWrapping.NoWrap && line.Length > 0 && context.MeasureString(font, candidate).X > width)
                    {
                        result.Add(line.ToString());
                        line.Clear().Append(word);
                    }
                    else
                        line.Clear().Append(candidate);
                }
                result.Add(line.ToString());
            }
            foreach (string line in result)
                visibleTextWidth = Math.Max(visibleTextWidth, (int)Math.Min(width, context.MeasureString(font, line).X));
            if (result.Count == 1)
                while (charOffset < result[0].Length && context.MeasureString(font, result[0].Substring(charOffset)).X > width)
                    charOffset++;
            return result;
        }

        /// <summary>
        /// Draws one line in the box, aligned as asked (a stretched line starts at the left and
        /// is centred vertically), inside the padding when renderWithPadding is set, and clipped
        /// to the box while clipping is on.
        /// </summary>
        private void DrawString(RenderingContext context, int font, string value, Rectangle bounds, Color color, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Padding padding, bool withPadding)
        {
            if (withPadding)
                bounds = new Rectangle(bounds.X + padding.Left, bounds.Y + padding.Top, bounds.Width - padding.Left - padding.Right, bounds.Height - padding.Top - padding.Bottom);
            TextFormatFlags flags = clippingRectangleEnabled ? TextFormatFlags.Default : TextFormatFlags.NoClipping;
            flags |= horizontalAlignment == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : horizontalAlignment == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
            flags |= verticalAlignment == VerticalAlignment.Top ? TextFormatFlags.Top : verticalAlignment == VerticalAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter;
            context.DrawString(isPassword ? new string('*', value.Length) : value, bounds.X, bounds.Y, bounds.Width, bounds.Height, font, color * FadeFactor * opacity, flags);
        }
    }
}
