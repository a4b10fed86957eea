/*
 * Receives a time-zone name and a float UTC offset as a contract; both properties are set-only,
 * and because the class shares its name with System.TimeZoneInfo, the short name means this class
 * inside this namespace.
 */
using System;
using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class TimeZoneInfo
    {
        private string timeZone;
        private float utcOffset;

        [DataMember]
        public string TimeZone { set { timeZone = value; } }

        [DataMember]
        public float UTCOffset { set { utcOffset = value; } }
    }
}
