/*
 * Pattern entry points from RightDownwind = 0 to Final = 4, with no Unknown member.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum PatternEntryStage
    {
        RightDownwind,
        LeftDownwind,
        RightBase,
        LeftBase,
        Final
    }
}
