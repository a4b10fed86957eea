/*
 * Data-contract description of a named region: an id, a free flag and a latitude/longitude
 * bounding box. Available has no DataMember attribute, so data-contract serialization leaves it
 * out.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [System.Serializable]
    [DataContract]
    public class RegionInfo
    {
        [DataMember]
        public System.Guid ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool Free { get; set; }

        [DataMember]
        public double MinLatitude { get; set; }

        [DataMember]
        public double MaxLatitude { get; set; }

        [DataMember]
        public double MinLongitude { get; set; }

        [DataMember]
        public double MaxLongitude { get; set; }

        public bool Available { get; set; }
    }
}
