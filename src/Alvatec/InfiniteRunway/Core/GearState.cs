namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Where the landing gear is; instruments read it as an integer state, so the order is fixed.
    /// </summary>
    public enum GearState
    {
        Up,
        MovingDown,
        Down,
        MovingUp,
    }
}
