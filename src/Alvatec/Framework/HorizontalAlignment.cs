namespace Alvatec.Framework
{
    /// <summary>
    /// The horizontal counterpart of VerticalAlignment, in the same order. Middle is Center.
    /// </summary>
    public enum HorizontalAlignment { Left, Right, Center, Stretch, Middle = Center }
}
