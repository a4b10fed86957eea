using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// One callsign of the callsign manifest: its telephony, its variants (hex key to text, empty
    /// when unused), the first suffix it is issued with (0: the server's last one plus one) and
    /// whether it is global or the game's own.
    /// </summary>
    [DataContract]
    public class Datum
    {
        [DataMember(Name = "callsign")]
        public string Callsign { get; set; }

        [DataMember(Name = "list")]
        public Dictionary<string, string> List { get; set; }

        [DataMember(Name = "suffixStartRange")]
        public int SuffixStartRange { get; set; }

        [DataMember(Name = "global")]
        public bool Global { get; set; }

        [DataMember(Name = "aithrContent")]
        public bool AithrContent { get; set; }
    }
}
