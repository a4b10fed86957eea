/*
 * Response that adds one serialized member, an array of UserDataContract records, to whatever
 * ResponseBase carries.
 */
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class GetUsersResponse : ResponseBase
    {
        private UserDataContract[] _Users;	
        [DataMember]
        public UserDataContract[] Users
        {
            set {}			
        }
    }
}
