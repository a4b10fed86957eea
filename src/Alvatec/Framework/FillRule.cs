namespace Alvatec.Framework
{
    /// <summary>
    /// Which points a path geometry fills: those inside an odd number of figures, or those with
    /// a nonzero winding count.
    /// </summary>
    public enum FillRule { EvenOdd, NonZero }
}
