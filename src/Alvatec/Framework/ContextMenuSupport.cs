using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// The device the game runs on: a desktop, paused while its window is in the background.
    /// </summary>
    public class Device
    {
        public static Device Instance { get; } = new Device();

        public bool IsPaused => Alvatec.InfiniteRunway.InfiniteRunwayGame.Instance?.IsActive == false;

        public bool IsPhone => false;

        public bool IsMobile => false;
    }
}

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// Named drawing settings: a glyph's box and scale; a brush by its name.
    /// </summary>
    public class StyleSheet
    {
        public class StyleRule
        {
            public Rectangle Font { get; set; }

            public float Scale { get; set; }
        }

        public class NamedBrushAssociation
        {
            public string BrushName { get; set; }
        }
    }

    public static class Timeout
    {
        /// <summary>
        /// Runs the action once on the game's thread, the milliseconds later.
        /// </summary>
        public static void Set(int milliseconds, Action action)
        {
            Dispatcher.BeginInvoke(action, milliseconds);
        }
    }

    public static class Utilities
    {
        /// <summary>
        /// A copy of the value: a value type as it is boxed again, a cloneable object cloned.
        /// </summary>
        public static object GetClone(object value)
        {
            return value is ICloneable cloneable ? cloneable.Clone() : value;
        }
    }

    public static class ApplicationViewController
    {
        public static Size FrameSize => new Size(PlatformManager.ScreenWidth, PlatformManager.ScreenHeight);
    }

    public static class ElementFactory
    {
        /// <summary>
        /// A menu whose first entries are the headers of its columns.
        /// </summary>
        public static ContextMenuEx CreateContextMenu(float[] columnWidths, int rowHeight, int columns, string[] headers, int selectedIndex, bool selectable)
        {
            var menu = new ContextMenuEx();
            menu.Elements.AddRange(headers);
            return menu;
        }
    }

    public static class RenderingContextExtensions
    {
        public static void DrawRectangle(this RenderingContext context, int x, int y, int width, int height, Color color)
        {
            context.DrawRectangle(new Rectangle(x, y, width, height), color);
        }

        /// <summary>
        /// Draws the glyph centred in the rule's box, in the font at the rule's scale.
        /// </summary>
        public static void DrawGlyph(this RenderingContext context, int font, string glyph, StyleSheet.StyleRule rule)
        {
            var size = context.MeasureString(font, glyph) * rule.Scale;
            context.DrawString(glyph, rule.Font.Center.X - size.X / 2, rule.Font.Center.Y - size.Y / 2, font, Color.White);
        }

        extension(Core.InfiniteRunwayCore core)
        {
            /// <summary>
            /// The game that runs; this program runs one.
            /// </summary>
            public ATCViz CurrentGame => InfiniteRunwayGame.Instance;

            public bool IsPortraitOrientation => PlatformManager.ScreenHeight > PlatformManager.ScreenWidth;

            public float GameTime => (float)InfiniteRunwayGame.UptimeInSeconds;
        }
    }
}
