/*
 * Request that declares no members of its own, so only whatever RequestBase carries is serialized.
 */
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class TransferUsersRequest : RequestBase
    {

    }
}
