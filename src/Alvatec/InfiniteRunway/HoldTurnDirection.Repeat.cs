namespace Alvatec.InfiniteRunway
{
    /// <summary>Direction of turns for an active flight-plan hold</summary>
    public enum HoldTurnDirection
    {
        /// <summary>Left turns</summary>
        Left,
        /// <summary>Right turns</summary>
        Right,
    }
}
