/*
 * Response shape that pairs an error code with an array of Purchase items under camelCase keys.
 */
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;
using RenleLix.Cloud.Models.DataTransfer;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class LegacyContentResponse
    {
        [DataMember(Name = "errorCode")]
        public ErrorCode ErrorCode { get; set; }

        [DataMember(Name = "contentItems")]
        public Purchase[] ContentItems { get; set; }
    }
}
