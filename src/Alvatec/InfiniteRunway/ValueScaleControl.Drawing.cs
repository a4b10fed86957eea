using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// What the scale's drawing asks of its control: its size share, background, tick style and
    /// drawn area.
    /// </summary>
    public partial class ValueScaleControl
    {
        float sizeProporton;
        bool showBackground;
        readonly RegionStyle regionStyle = new RegionStyle();

        Color background { set { Background = value; } }

        Rectangle GetRenderableBounds()
        {
            return Bounds;
        }

        class RegionStyle
        {
            /// <summary>
            /// The thickness of the minor ticks.
            /// </summary>
            public float ItemHeight;
        }
    }

    /// <summary>
    /// The scale's labels in the HUD font.
    /// </summary>
    public class ScaleResources
    {
        public static readonly ScaleResources Instance = new ScaleResources();

        public ScaleFont CalendarFont { get; } = new ScaleFont();
    }

    public class ScaleFont
    {
        public int Font => UIUtils.GetFontForCurrentResolution(Theme.DefaultFontFamily, Theme.TextSizes.Small);

        public Vector2 MeasureString(string text)
        {
            return RenderingContext.Instance.MeasureString(Font, text);
        }
    }

    /// <summary>
    /// The drawing calls of the scale on this build's rendering context: a move of the origin is a
    /// pushed translation (the control's moves add up to none, and each is popped after it draws),
    /// rings are circles, rounded marks rectangles, bordered labels shadowed text.
    /// </summary>
    public static class ValueScaleDrawing
    {
        extension(RenderingContext context)
        {
            public ScaleResources Resources => ScaleResources.Instance;

            public void Translate(float x, float y)
            {
                context.PushTranslation(x, y);
            }

            public void DrawCircleRing(Rectangle bounds, int thickness, Color color = default, bool antiAliasing = false, double angle = 0)
            {
                context.DrawCircle(bounds.Center.X, bounds.Center.Y, bounds.Width / 2, color, thickness);
            }

            public void DrawRoundRect(Rectangle bounds, Color color, float radius)
            {
                context.DrawRectangle(bounds, color, color);
            }

            public void DrawString(ScaleFont font, string text, Vector2 position, Color color, bool drawBorder = false)
            {
                context.DrawString(text, position.X, position.Y, font.Font, color, drawBorder, Color.Black, 1);
            }
        }
    }
}
