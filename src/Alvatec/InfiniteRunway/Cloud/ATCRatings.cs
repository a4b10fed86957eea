/*
 * Data-contract record pairing an integer index with a name, serialized under "index" and "name".
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class ATCRatings
    {
        [DataMember(Name = "index")]
        public int Index { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
