namespace Alvatec.InfiniteRunway
{
    /// <summary>Specifies the part type supported by the specified plane</summary>
    public enum PartType
    {
        Body,
        Cockpit,
        Wheel,
        Blade,
        Mate,
        Instruments,
        /// <summary>
        /// Count is 6, the number of part kinds declared before it; keep it last.
        /// </summary>
        Count
    }
}
