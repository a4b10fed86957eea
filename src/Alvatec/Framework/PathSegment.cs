namespace Alvatec.Framework
{
    /// <summary>
    /// A piece of a PathFigure, from the previous segment's end point.
    /// </summary>
    public abstract class PathSegment
    {
        public bool IsStroked { get; set; } = true;
    }
}
