/*
 * Pattern hands with None last, so the zero default is Right, not None.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum PatternHand
    {
        Right,
        Left,
        None,
    }
}
