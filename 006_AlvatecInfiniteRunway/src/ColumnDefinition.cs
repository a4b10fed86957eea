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

        public bool HasStar { set { hasStar = value; } }
        public double Percentage { get { return percentage; } set { percentage = value; } }
    }

    /// <summary>
    /// A column's start, requested width and measured width; all are write-only here.
    /// </summary>
    public class ColumnDefinition : GridDefinitionBase
    {
        int start;
        int width;
        int actualWidth;

        public int Start { set { start = value; } }
        public int Width { set { width = value; } }
        public int ActualWidth { set { actualWidth = value; } }
    }
}
