using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The button's content state: its text split into measured lines, a pending press, the
    /// flashing background, and the images and label it shows.
    /// </summary>
    public partial class Button
    {
        /// <summary>
        /// One line of the button's text, measured in the button's font.
        /// </summary>
        protected class Word
        {
            public string Text;
            public int Font;
            public Size Area;
        }

        private bool _showImage = true;
        private bool _hasOutstandingMoveEvents;
        private Word[] lines = new Word[0];
        private string linesText;
        private float linesFontSize;
        private TextBlock textBlock;
        private Texture2D pressedImage;

        protected int BoundFontSize { get; set; }

        /// <summary>
        /// The theme's font at the button's font size.
        /// </summary>
        public override int Font
        {
            get { return UIUtils.GetFont(Theme.DefaultFontFamily, FontSize); }
        }

        /// <summary>
        /// The text's lines, measured again when the text or the font size changed.
        /// </summary>
        protected Word[] words
        {
            get
            {
                string current = Text ?? string.Empty;
                if (current != linesText || FontSize != linesFontSize)
                {
                    linesText = current;
                    linesFontSize = FontSize;
                    string[] parts = current.Length == 0 ? new string[0] : current.Split('\n');
                    lines = new Word[parts.Length];
                    int font = Font;
                    for (int i = 0; i < parts.Length; i++)
                    {
                        Vector2 size = RenderingContext.Instance.MeasureString(font, parts[i]);
                        lines[i] = new Word { Text = parts[i], Font = font, Area = new Size(size.X, size.Y) };
                    }
                }
                return lines;
            }
        }

        /// <summary>
        /// The label's layout settings: its top padding moves the text down.
        /// </summary>
        public TextBlock TextBlock
        {
            get { return textBlock ?? (textBlock = new TextBlock()); }
        }

        /// <summary>
        /// The image by asset name, e.g. "UI/Buttons/menubtn_social_tw".
        /// </summary>
        public string ImageName
        {
            set { Image = AssetManager.Manager.LoadTexture(ApplicationInfo.AssetFile, value); }
        }

        /// <summary>
        /// The image shown while the button is held down.
        /// </summary>
        public string PressedImageName
        {
            set { pressedImage = AssetManager.Manager.LoadTexture(ApplicationInfo.AssetFile, value); }
        }

        /// <summary>
        /// Draws one line; with an outline colour, the line is first drawn one pixel off in each
        /// direction in that colour.
        /// </summary>
        private void DrawText(RenderingContext context, Word word, Rectangle bounds, object style, Color color, Color? outlineColor)
        {
            float y = bounds.Y + (textBlock != null ? textBlock.Padding.Top : 0);
            if (outlineColor.HasValue)
            {
                context.DrawString(word.Text, bounds.X - 1, y, word.Font, outlineColor.Value);
                context.DrawString(word.Text, bounds.X + 1, y, word.Font, outlineColor.Value);
                context.DrawString(word.Text, bounds.X, y - 1, word.Font, outlineColor.Value);
                context.DrawString(word.Text, bounds.X, y + 1, word.Font, outlineColor.Value);
            }
            context.DrawString(word.Text, bounds.X, y, word.Font, color);
        }

        private bool ShouldBeginFlashing()
        {
            return enableFlashing && !backupBackgroundColor.HasValue;
        }

        /// <summary>
        /// Keeps the resting background, so EndFlashing can put it back.
        /// </summary>
        private void BeginFlashing()
        {
            backupBackgroundColor = BackgroundColor;
            flashingTimer = 0;
        }

        private void EndFlashing()
        {
            if (backupBackgroundColor.HasValue)
            {
                BackgroundColor = backupBackgroundColor.Value;
                backupBackgroundColor = null;
            }
        }

        /// <summary>
        /// Shows the bound property's value as the button's text.
        /// </summary>
        protected void RefreshFromBoundValue()
        {
            if (boundProperty != null)
                Text = GetBoundValueString();
        }

        protected string GetBoundValueString()
        {
            return boundProperty?.GetValue(boundInstance, null)?.ToString();
        }
    }
}
