/*
 * Holds a user's ID, virtual organization, discourse username and error code as they pass to and
 * from JSON. The data-contract serializer reads and writes the four public DataMember properties,
 * which store into the private fields below.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Only members marked DataMember are serialized, under the given camel-case JSON names.
    /// VirtualOrganizationIdentifier is excluded.
    /// </summary>
    [DataContract]
    public class UserInfo
    {
        /// <summary>
        /// The serializer goes through the properties, so these fields are never read or written
        /// under their own names.
        /// </summary>
        [IgnoreDataMember]
        string virtualOrganization;
        [IgnoreDataMember]
        string virtualOrganizationIdentifier;
        string discourseUsername;
        ErrorCode errorCode;

        /// <summary>
        /// UserID is an auto-property, so none of the fields above backs it.
        /// </summary>
        [DataMember(Name="userId")]
        public Guid UserID { get; set; }

        [DataMember(Name="virtualOrganization")]
        public string VirtualOrganization
        {
            get { return virtualOrganization; }
            set
            {
                virtualOrganization = value;
            }
        }

        /// <summary>
        /// It has no getter, so a value set here can't be read back through this class.
        /// </summary>
        [IgnoreDataMember]
        public string VirtualOrganizationIdentifier
        {
            set
            {
                virtualOrganizationIdentifier = value;
            }
        }

        [DataMember(Name="discourseUsername")]
        public string DiscourseUsername
        {
            get { return discourseUsername; }
            set
            {
                discourseUsername = value;
            }
        }

        /// <summary>
        /// The error code travels in the same JSON object as the user fields.
        /// </summary>
        [DataMember(Name="errorCode")]
        public ErrorCode ErrorCode
        {
            get { return errorCode; }
            set
            {
                errorCode = value;
            }
        }
    }
}
