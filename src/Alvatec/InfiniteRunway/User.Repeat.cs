/*
 * Data contract for a user account record. Most properties have public setters and private
 * getters, so code outside the class can fill them but not read them; Status and DiscourseUser can
 * be read as well.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class User
    {
        [DataMember]
        public Guid Id { private get; set; }
        [DataMember]
        public string Callsign { private get; set; }
        [DataMember]
        public string Username { private get; set; }
        [DataMember]
        public string LoginId { private get; set; }
        [DataMember]
        public AuthProvider Provider { private get; set; }
        [DataMember]
        public string Email { private get; set; }
        [DataMember]
        public DateTime Created { private get; set; }
        [DataMember]
        public DateTime Updated { private get; set; }
        [DataMember]
        public UserStatus Status { get; set; }
        [DataMember]
        public bool IsLinked { get; }
        /// <summary>
        /// Only this member gets an explicit wire name; the others use their property names.
        /// </summary>
        [DataMember(Name = "discourseUser")]
        public DiscourseUser DiscourseUser { get; set; }
        [DataMember]
        public List<UserRole> UserRoles { private get; set; }
        public User()
        {
        }
    }
}
