/*
 * Pattern stages with Unknown = 0; the crosswind stages come after Final, at 6 and 7.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum PatternStage
    {
        Unknown,
        RightDownwind,
        LeftDownwind,
        RightBase,
        LeftBase,
        Final,
        RightCrosswind,
        LeftCrosswind,
    }
}
