/*
 * Response with no members of its own, so after a score upload only whatever ResponseBase carries
 * is serialized.
 */
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class UploadScoreResponse : ResponseBase
    {

    }
}
