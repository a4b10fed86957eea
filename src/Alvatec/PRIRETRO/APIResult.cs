/*
 * A call's outcome, OK or Error, serialized under those member names.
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
