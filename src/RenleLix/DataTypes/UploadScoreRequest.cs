/*
 * Request to post a score to the leaderboard identified by LeaderboardID, sending three double
 * values, a timestamp and a free-form data string on top of RequestBase.
 */
using System;
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class UploadScoreRequest : RequestBase
    {
        private Guid _LeaderboardID;
        [DataMember]
        public Guid LeaderboardID
        {
            set { }
        }

        private double _Value1;
        [DataMember]
        public double Value1
        {
            set { }
        }

        private double _Value2;
        [DataMember]
        public double Value2
        {
            set { }
        }

        private double _Value3;
        [DataMember]
        public double Value3
        {
            set { }
        }

        private DateTimeOffset _Time;	
        [DataMember]
        public DateTimeOffset Time
        {
            set {}
        }

        /// <summary>
        /// Data is serialized as a plain string; this class imposes no format on its contents.
        /// </summary>
        private string _Data;
        [DataMember]
        public string Data
        {
            set{}
        }
    }
}
