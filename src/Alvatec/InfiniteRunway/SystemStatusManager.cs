/*
 * Plain record types hold the status of a system and the timings measured for it; callers fill
 * each field through a setter, and none of the three types computes or checks anything.
 * SystemTimingItem alone is set up for data-contract serialization, while SystemTimingInfo nests
 * further SystemTimingInfo records, so per-device reports form a tree.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

// Suppressed Warnings
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Status record for one system. Every property is write-only.
    /// </summary>
    public class SystemStatusItem
    {
        /// <summary>
        /// Name and Details start as null and Status at its default enum value, since the
        /// constructor sets nothing.
        /// </summary>
        string name;
        SystemStatus status;
        string details;

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { name = value; }
        }
        
        public SystemStatus Status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { status = value; }
        }
        public string Details
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { details = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SystemStatusItem()
        {
        }
    }

    /// <summary>
    /// Only members marked DataMember take part in data-contract serialization. LastModified has no
    /// such mark, so data-contract serialization leaves it out.
    /// </summary>
    [DataContract]
    public class SystemTimingItem
    {
        string name;

        /// <summary>
        /// Each counter holds exactly what the caller stores: nothing here keeps MinTime at or
        /// below MaxTime or derives Average from CallCount.
        /// </summary>
        int minTime, maxTime;
        int average;
        int callCount;

        DateTime lastModified;

        /// <summary>
        /// The getter is private, but data-contract serialization can still read a DataMember
        /// property whose getter is not public. So Name and the counters below are written out,
        /// while ordinary callers cannot read them back.
        /// </summary>
        [DataMember]
        public string Name {
            private get { return name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { name = value;  }
        }
        [DataMember]
        public int MinTime {
            private get { return minTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { minTime = value; }
        }

        [DataMember]
        public int MaxTime
        {
            private get { return maxTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { maxTime = value; }
        }

        [DataMember]
        public int Average
        {
            private get { return average; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { average = value; }
        }

        [DataMember]
        public int CallCount
        {
            private get { return callCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { callCount = value; }
        }

        public DateTime LastModified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { lastModified = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SystemTimingItem()
        {
        }
    }

    /// <summary>
    /// Timing report for one device. TimingInfo holds child records of this same type.
    /// </summary>
    public class SystemTimingInfo
    {
        string deviceName;

        /// <summary>
        /// Each entry is another SystemTimingInfo, so reports can nest to any depth, and the array
        /// stays null until TimingInfo is set.
        /// </summary>
        SystemTimingInfo[] timingInfo;

        public string DeviceName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { deviceName = value; }
        }

        public SystemTimingInfo[] TimingInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { timingInfo = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SystemTimingInfo()
        {
        }
    }
}
