/*
 * Two data contracts with camelCase wire names: DiscourseUser, holding a user id, username and
 * virtual organization, and LinkUserAccountRequest, holding a social access token and an
 * AuthProvider. All properties have private getters, so outside code can only assign them.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class DiscourseUser
    {
        [DataMember(Name = "userId")]
        public long UserId { private get; set; }
        [DataMember(Name = "username")]
        public string Username { private get; set; }
        [DataMember(Name = "virtualOrganization")]
        public string VirtualOrganization { private get; set; }
        public DiscourseUser()
        {
        }
    }

    [DataContract]
    public class LinkUserAccountRequest
    {
        [DataMember(Name = "socialAccessToken")]
        public string SocialAccessToken { private get; set; }
        [DataMember(Name = "provider")]
        public AuthProvider Provider { private get; set; }
        public LinkUserAccountRequest()
        {
        }
    }
}
