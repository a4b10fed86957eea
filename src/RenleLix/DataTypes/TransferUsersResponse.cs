/*
 * Reports the outcome of a user transfer as counts of new, total and anonymous users, transferred
 * flights and transferred mission scores, plus a message string, all serialized as data members.
 */
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class TransferUsersResponse : ResponseBase
    {
        /// <summary>
        /// Serialized under the exact name TransferedFlights, while the score count uses
        /// TransferredMissionScores; a peer that matches members by name must use each spelling as
        /// written.
        /// </summary>
        private int _TransferedFlights;
        [DataMember]
        public int TransferedFlights
        {
            set{}
        }

        private int _NewUsers;
        [DataMember]
        public int NewUsers
        {
            set{}
        }

        private int _TotalUsers;
        [DataMember]
        public int TotalUsers
        {
            set{}	
        }

        private int _TransferredMissionScores;
        [DataMember]
        public int TransferredMissionScores
        {
            set{}	
        }

        private int _AnonymousUsers;
        [DataMember]
        public int AnonymousUsers
        {
            set{}	
        }

        private string _Message;
        [DataMember]
        public string Message
        {
            set{}
        }
    }
}
