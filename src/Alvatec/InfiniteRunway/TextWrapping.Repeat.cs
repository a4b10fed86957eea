/*
 * Implicit values NoWrap 0, Wrap 1, WrapWithOverflow 2; NoWrap is default.
 */
namespace Alvatec.InfiniteRunway
{
    /// <summary>Text wrapping mode</summary>
    public enum TextWrapping
    {
        NoWrap,
        Wrap,
        WrapWithOverflow
    }
}
