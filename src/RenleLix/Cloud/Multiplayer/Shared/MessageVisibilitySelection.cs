using System;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// Flags with one bit per member, so selections can combine; Ground | Airborne is 3.
    /// </summary>
    [Flags]
    public enum MessageVisibilitySelection
    {
        Ground = 1,
        Airborne = 2,
        Hidden = 4,
    }
}
