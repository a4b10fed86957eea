/*
 * Holds a RegionInfo array so it serializes as one data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [Serializable]
    [DataContract]
    public class RegionList
    {
        [DataMember]
        public RegionInfo[] Regions { get; set; }
    }
}
