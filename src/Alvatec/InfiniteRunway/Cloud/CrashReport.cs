/*
 * Gathers a message, version, time, last log text, device and user ID into one serializable
 * report; the string members pass straight through to fields and stay null when unset.
 */
using System;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class CrashReport
    {
        private string message;
        private string version;
        private string lastLog;
        private string device;
        private string userId;

        [DataMember]
        public string Message { get { return message; } set { message = value; } }

        [DataMember]
        public string Version { get { return version; } set { version = value; } }

        /// <summary>
        /// Outside code can set Time but cannot read it back; when never set it holds
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime Time { private get; set; }

        [DataMember]
        public string LastLog { get { return lastLog; } set { lastLog = value; } }

        [DataMember]
        public string Device { get { return device; } set { device = value; } }

        [DataMember]
        public string UserID { get { return userId; } set { userId = value; } }
    }
}
