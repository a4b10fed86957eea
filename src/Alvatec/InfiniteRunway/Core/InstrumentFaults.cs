namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Instrument faults in force, on the flight model's variables ("Fault." and the fault's name).
    /// </summary>
    public static class InstrumentFaults
    {
        public enum InstrumentFault
        {
            GyroSpinning
        }

        public static bool Get(InstrumentFault fault)
        {
            return Alvatec.RenleLix.Native.Core.UserAircraft.Instance.GetVariable("Fault." + fault)?.Value > 0;
        }
    }
}
