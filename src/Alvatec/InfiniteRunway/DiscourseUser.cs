/*
 * Forum account data carried as a data contract. AvatarTemplate has no explicit name, so its
 * serialized key is the property name itself.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class DiscourseUser
    {
        [DataMember(Name="userId")]
        public long UserId { get; set; }

        [DataMember(Name="username")]
        public string Username { get; set; }

        [DataMember(Name="virtualOrganization")]
        public string VirtualOrganization { get; set; }

        [DataMember]
        public string AvatarTemplate { get; set; }

    }
}
