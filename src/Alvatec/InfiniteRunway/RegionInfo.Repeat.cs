/*
 * A region of the map with a name and latitude and longitude bounds, plus a free flag and an
 * availability flag. The class carries both Serializable and DataContract, and every public
 * property but Available is marked DataMember, so a data-contract serializer writes and reads all
 * but that one. ID has no backing field here.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;
using ProtoBuf;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    //----------------------------------------------------------------------------
    //
    //  class RegionInfo
    //
    //----------------------------------------------------------------------------
    [Serializable]
    [DataContract]
    public class RegionInfo
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string name = "";
        private bool free = false;
        /// <summary>
        /// All four bounds start at zero, so a fresh region spans no area until they are set.
        /// </summary>
        private double minLatitude = 0d;
        private double maxLatitude = 0d;
        private double minLongitude = 0d;
        private double maxLongitude = 0d;
        private bool available = false;

        [DataMember]
        public Guid ID { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
        [DataMember]
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
        [DataMember]
        public bool Free { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
        [DataMember]
        public double MinLatitude { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
        [DataMember]
        public double MaxLatitude { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
        [DataMember]
        public double MinLongitude { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
        [DataMember]
        public double MaxLongitude { [MethodImpl(MethodImplOptions.NoInlining)] set {} }

        /// <summary>
        /// Has no DataMember, so it is left out of the serialized contract.
        /// </summary>
        public bool Available { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
    }
}
