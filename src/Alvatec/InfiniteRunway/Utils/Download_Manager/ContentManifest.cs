/*
 * Data contract for the manifest; each DataMember name fixes the serialized key, so renaming a
 * property leaves the stored format unchanged.
 */
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.InfiniteRunway.ATC;

using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Utils.Download_Manager
{
    [DataContract]
    class ContentManifest
    {
        [DataMember(Name = "reportReasons")]
        public ReportReason[] ReportReasons { get; set; }
        [DataMember(Name = "callsigns")]
        public CallsignManifest Callsigns { get; set; }
        /// <summary>
        /// Each key maps to an array of strings; lookups are case-sensitive under the default
        /// comparer.
        /// </summary>
        [DataMember(Name = "tips")]
        public Dictionary<string, string[]> Tips { get; set; }
        [DataMember(Name = "regions")]
        public RegionInfo[] RegionList { get; set; }
    }
}
