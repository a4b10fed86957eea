/*
 * Data contract for one active ATC facility: its frequency and user GUIDs, user and facility
 * names, an integer type code, a float position and a start time.
 */
namespace Alvatec.InfiniteRunway
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public partial class ActiveATCFacility
    {
        [DataMember]
        public Guid FrequencyID { set; get; }

        [DataMember]
        public Guid UserID { set; get; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Name { set; get; }

        /// <summary>
        /// Type is a bare integer code, and no meaning for its values is defined in this type.
        /// </summary>
        [DataMember]
        public int Type { set; get; }

        [DataMember]
        public float Latitude { set; get; }

        [DataMember]
        public float Longitude { set; get; }

        [DataMember]
        public DateTime StartTime { get; set; }
    }
}
