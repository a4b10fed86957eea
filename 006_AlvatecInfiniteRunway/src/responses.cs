using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class LoginResponse
    {
        /// <summary>
        /// Access and refresh tokens map to the lowercase JSON keys "access" and "refresh".
        /// </summary>
        [DataMember(Name = "access")]
        public string Access { private get; set; }
        [DataMember(Name = "refresh")]
        public string Refresh { private get; set; }
        [DataMember(Name = "errorCode")]
        public ErrorCode ErrorCode { private get; set; }
        public LoginResponse()
        {
        }
    }

    [DataContract]
    public class LegacyContentResponse
    {
        [DataMember(Name = "errorCode")]
        public ErrorCode ErrorCode { private get; set; }
        /// <summary>
        /// Legacy content reuses the Purchase shape, so items carry only a transaction ID and a
        /// product ID.
        /// </summary>
        [DataMember(Name = "contentItems")]
        public Purchase[] ContentItems { private get; set; }
        public LegacyContentResponse()
        {
        }
    }
}
