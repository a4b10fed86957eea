namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the direction to dock-align an object</summary>
    /// <remarks>docked-aligned objects simply have their edges aligned against certain "wall" edges</remarks>
    public enum Dock
    {
        /// <summary>Align left</summary>
        Left,
        /// <summary>Align right</summary>
        Right,
        /// <summary>Align top</summary>
        Top,
        /// <summary>Align bottom</summary>
        Bottom,
        /// <summary>Do not align, center the object</summary>
        Center,
    }
}
