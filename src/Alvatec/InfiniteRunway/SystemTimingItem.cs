/*
 * Serializable timing record with min, max, average and call count, plus a per-device container
 * holding an array of timing info. LastModified has no DataMember, so data-contract serialization
 * leaves it out.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class SystemTimingItem
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int MinTime { get; set; }
        [DataMember]
        public int MaxTime { get; set; }
        [DataMember]
        public int Average { get; set; }
        [DataMember]
        public int CallCount { get; set; }
        public DateTime LastModified { get; set; }
    }
    public class SystemTimingInfo
    {
        public string DeviceName { get; set; }
        public SystemTimingInfo[] TimingInfo { get; set; }
    }
}
