namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Shared sizing options for grid rows and columns: star sizing, or a fraction of the available
    /// space.
    /// </summary>
    public class GridDefinitionBase
    {
        bool hasStar;
        double percentage;

        public bool HasStar { get { return hasStar; } set { hasStar = value; } }
        public double Percentage { get { return percentage; } set { percentage = value; } }
        public bool IsAbsolute { get; set; }
    }

    /// <summary>
    /// A column's start, requested width and measured width.
    /// </summary>
    public partial class ColumnDefinition : GridDefinitionBase
    {
        int start;
        int width;
        int actualWidth;

        public ColumnDefinition()
        {
        }

        /// <summary>
        /// Auto and Relative columns share the free width (Relative by its weight), Pixel ones
        /// are that wide.
        /// </summary>
        public ColumnDefinition(GridUnit unit, float size = 0)
        {
            HasStar = unit != GridUnit.Pixel;
            Percentage = unit == GridUnit.Relative ? size : 0;
            width = unit == GridUnit.Pixel ? (int)size : 0;
        }

        public int Start { get { return start; } set { start = value; } }
        public int Width { get { return width; } set { width = value; } }
        public int ActualWidth { get { return actualWidth; } set { actualWidth = value; } }

        /// <summary>
        /// The column's share of the free width when it is a star column, else its width.
        /// </summary>
        public int Size
        {
            set
            {
                if (HasStar)
                    Percentage = value;
                else
                    width = value;
            }
        }
    }
}
