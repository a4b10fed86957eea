namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Members carry implicit values from 0, so a stored or compared value changes meaning if they
    /// are reordered. The autopilot holds its speed by the throttle (BySpeed, the IAS the PFDs
    /// show, or ByThrottle) or by the pitch.
    /// </summary>
    public enum SpeedHoldMode { IAS, Mach, ByThrottle, ByPitch, BySpeed = IAS }
}
