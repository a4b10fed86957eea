using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// The controller boards' look: how table headers, cells and row marks are drawn, their fonts,
    /// the neutral button style and the online/offline colours.
    /// </summary>
    public static class ATCUITheme
    {
        public enum FontSize { Small = 12, Medium = 16 }

        public static Style NeutralButton { get; } = new Style();

        public static Color OFFLINERed = new Color(204, 44, 30);

        public static Color ONLINEGreen = new Color(46, 204, 64);

        public static int UntitledSans(FontSize size)
        {
            return RenderingContext.Instance.GetFont(RenderingContext.FallbackFont, (float)size);
        }

        public static DataGrid.RenderingCellDelegate TableHeader(FontSize size)
        {
            return TableCell(size, HorizontalAlignment.Center);
        }

        public static DataGrid.RenderingCellDelegate TableCell(FontSize size, HorizontalAlignment alignment)
        {
            return (grid, context, item, value, column, rowBounds, columnIndex, cellBounds, foreground) =>
                context.DrawText(UntitledSans(size), value ?? "", new Vector2(alignment == HorizontalAlignment.Center ? cellBounds.Center.X : cellBounds.X, cellBounds.Center.Y), foreground, alignment, VerticalAlignment.Center);
        }

        /// <summary>
        /// The row's mark: a strip of the row's colour (its online colour when live).
        /// </summary>
        public static DataGrid.RenderingCellDelegate TableRowColor(bool live)
        {
            return (grid, context, item, value, column, rowBounds, columnIndex, cellBounds, foreground) =>
                context.DrawRectangle(cellBounds, live ? ONLINEGreen : foreground);
        }
    }
}
