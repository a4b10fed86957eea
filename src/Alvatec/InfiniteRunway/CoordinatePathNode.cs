namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A PathNode of Coordinate without the generic type, for writing into a feature's properties.
    /// </summary>
    public class CoordinatePathNode
    {
        public Coordinate Location { get; set; }
        public Coordinate ControlPoint { get; set; }
        public NodeType NodeType { get; set; }
        public LineType PaintLineType { get; set; }
    }
}
