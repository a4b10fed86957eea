using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.Framework
{
    /// <summary>
    /// Where a text is placed against the point it is drawn at; flags combine (Right | Middle).
    /// </summary>
    [Flags]
    public enum Alignment
    {
        None = 0,
        Left = 1,
        Center = 2,
        Right = 4,
        Top = 8,
        Middle = 16,
        Bottom = 32,
    }

    /// <summary>
    /// The colours the controls draw their items with; a control sets them before it draws.
    /// </summary>
    public class ColorPalette
    {
        public Color BackgroundColor = Color.Transparent;
        public Color ItemBackgroundColor = Color.Transparent;
        public Color ItemBorderColor = Color.Transparent;
        public Color ForegroundColor = Color.White;
        public Color OverlayForegroundColor = Color.White;
        public Color OuterShadowColor = Color.Transparent;
    }

    /// <summary>
    /// Drawing state set rather than pushed: the palette, the opacity and the current font, and
    /// Save/Restore around the pushes made in between.
    /// </summary>
    public partial class RenderingContext
    {
        private int currentFont = -1;
        private Stack<int> savedDepths = new Stack<int>();

        public ColorPalette Palette { get; } = new ColorPalette();

        public float Opacity
        {
            get { return cachedOpacity; }
            set { cachedOpacity = value; }
        }

        public float CascadingOpacity => cachedOpacity;

        public int CurrentFont => currentFont >= 0 ? currentFont : currentFont = GetFont(FallbackFont, TextAttributes.DefaultUITextSize);

        public int SecondaryFont => CurrentFont;

        public int PrimaryFont => CurrentFont;

        public int TimesNewRoman => GetFont("TimesNewRoman", TextAttributes.DefaultUITextSize);

        public T LoadAsset<T>(string name)
        {
            return Content.Load<T>(name);
        }

        public void SetFont(int font, float size = 0)
        {
            currentFont = font;
        }

        /// <summary>
        /// Keeps the current font for the text (a glyph is drawn with whatever font is set).
        /// </summary>
        public void SetFontUnsafe(string text)
        {
            currentFont = CurrentFont;
        }

        public Vector2 MeasureString(string text)
        {
            return MeasureString(CurrentFont, text);
        }

        public Rectangle MeasureExpandingString(ref StringBuilder text, float size)
        {
            Vector2 measured = MeasureString(CurrentFont, text);
            return new Rectangle(0, 0, (int)Math.Ceiling(measured.X), (int)Math.Ceiling(measured.Y));
        }

        public void DrawAlignedString(string text, int x, int y, Alignment alignment)
        {
            Vector2 size = MeasureString(text);
            float left = (alignment & Alignment.Right) != 0 ? x - size.X : (alignment & Alignment.Left) != 0 ? x : x - size.X / 2;
            float top = (alignment & Alignment.Bottom) != 0 ? y - size.Y : (alignment & Alignment.Top) != 0 ? y : y - size.Y / 2;
            DrawString(text, left, top, CurrentFont, Palette.ForegroundColor);
        }

        public void DrawSprite(Texture2D image, int x, int y)
        {
            DrawImage(image, new Rectangle(x, y, image.Width, image.Height), Color.White);
        }

        /// <summary>
        /// A one pixel rectangle at the mouse pointer.
        /// </summary>
        public Rectangle GetMouseRectangle()
        {
            MouseState mouse = Mouse.GetState();
            return new Rectangle(mouse.X, mouse.Y, 1, 1);
        }

        public void FillRectangle(Rectangle rectangle, Color color)
        {
            FillRectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, color);
        }

        public void DrawLine(ref Vector2 start, ref Vector2 end, Color color)
        {
            DrawLine(ref start, ref end, color, 1);
        }

        /// <summary>
        /// An arc of the circle of that radius round the center, angle degrees long from
        /// startAngle (degrees clockwise from the top); 360 draws the whole ring.
        /// </summary>
        public void DrawRing(Point center, int thickness, int radius, Color color, int angle, int startAngle)
        {
            int segments = Math.Max(1, Math.Abs(angle) / 10);
            Vector2 previous = Vector2.Zero;
            for (int i = 0; i <= segments; i++)
            {
                double a = MathHelper.ToRadians(startAngle + angle * i / (float)segments);
                var point = new Vector2(center.X + radius * (float)Math.Sin(a), center.Y - radius * (float)Math.Cos(a));
                if (i > 0)
                    DrawLine(ref previous, ref point, color, Math.Max(1, thickness));
                previous = point;
            }
        }

        public void AddClippingRectangle(Rectangle rectangle)
        {
            PushClip(rectangle);
        }

        public void Save()
        {
            savedDepths.Push(pushStack.Count);
        }

        /// <summary>
        /// Pops everything pushed since the matching Save.
        /// </summary>
        public void Restore()
        {
            int depth = savedDepths.Pop();
            while (pushStack.Count > depth)
                Pop();
        }
    }
}
