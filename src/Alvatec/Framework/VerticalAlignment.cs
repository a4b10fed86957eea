namespace Alvatec.Framework
{
    /// <summary>
    /// Implicit values run from 0 to 3 in this order, so reordering changes them. Middle is another
    /// name for Center.
    /// </summary>
    public enum VerticalAlignment { Top, Bottom, Center, Stretch, Middle = Center }
}
