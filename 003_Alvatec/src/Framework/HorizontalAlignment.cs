namespace Alvatec.Framework
{
    /// <summary>
    /// The horizontal counterpart of VerticalAlignment, in the same order.
    /// </summary>
    public enum HorizontalAlignment { Left, Right, Center, Stretch }
}
