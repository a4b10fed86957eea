using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Instrument faults in force; an instrument asks whether its fault is set.
    /// </summary>
    public static class InstrumentFaults
    {
        public enum InstrumentFault
        {
            GyroSpinning
        }

        static readonly HashSet<InstrumentFault> faults = new HashSet<InstrumentFault>();

        public static bool Get(InstrumentFault fault)
        {
            lock (faults)
                return faults.Contains(fault);
        }

        public static void Set(InstrumentFault fault, bool value)
        {
            lock (faults)
            {
                if (value)
                    faults.Add(fault);
                else
                    faults.Remove(fault);
            }
        }
    }
}
