/*
 * Success or failure status returned by API calls, serialized by member name.
 */
using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
    [DataContract]
    public enum APIResult
    {
        [EnumMember]
        OK,
        [EnumMember]
        Error
    }
}
