/*
 * Serializable wrapper that carries an array of callsign manifests as one data member.
 */
using Alvatec.Framework;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Utils
{
    [DataContract]
    public class CallsignsList
    {
        [DataMember]
        public CallsignManifest[] Callsigns { get; set; }
    }
}
