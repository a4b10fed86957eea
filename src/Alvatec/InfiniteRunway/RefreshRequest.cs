/*
 * RefreshToken is the only serialized member. The serializer ignores the user id, status and
 * new-token flag, so those values exist only in memory.
 */
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;
using RenleLix.Cloud.Models.DataTransfer;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class RefreshRequest
    {
        [DataMember]
        public string RefreshToken { get; set; }

        [IgnoreDataMember]
        public string UserId { get; set; }

        [IgnoreDataMember]
        public ErrorCode Status { get; set; }

        [IgnoreDataMember]
        public bool CreateNewRefreshToken { get; set; }
    }
}
