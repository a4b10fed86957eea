namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Members carry implicit values 0 and 1, so a stored or compared value changes meaning if they
    /// are reordered.
    /// </summary>
    public enum SpeedHoldMode { IAS, Mach }
}
