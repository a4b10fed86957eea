using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Utils;
using System.Runtime.Serialization;

namespace Alvatec.RenleLix.Utils.Download_Manager
{
    /// <summary>
    /// This class is the format that the Infinite Runway API expects the content manifst file to be in.
    /// </summary>
    [DataContract]
    internal class ContentManifest
    {
        /// <summary>
        /// Each DataMember name must match the manifest's JSON key exactly, or that field stays
        /// null after deserialization.
        /// </summary>
        [DataMember(Name = "reportReasons")]
        public ReportReason[] ReportReasons { get; set; }

        [DataMember(Name = "callsigns")]
        public CallsignManifest Callsigns { get; set; }

        [DataMember(Name = "tips")]
        public string[] Tips { get; set; }

        /// <summary>
        /// The "regions" key maps to RegionList rather than a same-named property, so renaming the
        /// property is safe but the key must stay.
        /// </summary>
        [DataMember(Name = "regions")]
        public RegionInfo[] RegionList { get; set; }
    }
}
