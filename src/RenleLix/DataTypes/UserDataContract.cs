/*
 * Full user record as a data contract that nests the user's transactions and flights as arrays of
 * TransactionDataContract and FlightDataContract, so serializing one user also serializes every
 * one of those child records.
 */
using System;
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public class UserDataContract
    {		
        /// <summary>
        /// In data contract serialization a null array and an empty array differ: a null
        /// Transactions or Flights member is written as nil rather than as a list with zero
        /// elements.
        /// </summary>
        private TransactionDataContract[] _Transactions;
        [DataMember]
        public TransactionDataContract[] Transactions
        {
            set { }
        }

        private FlightDataContract[] _Flights;	
        [DataMember]
        public FlightDataContract[] Flights
        {
            set { }
        }

        private Guid _ID;
        [DataMember]
        public Guid ID
        {
            set { }
        }

        /// <summary>
        /// Coins is a nullable decimal, so a user can be serialized with no balance at all, which
        /// is not the same as a balance of zero.
        /// </summary>
        private decimal? _Coins;
        [DataMember]
        public decimal? Coins
        {
            set { }
        }

        private string _Email;
        [DataMember]
        public string Email
        {
            set { }
        }

        private string _GameCenterID;
        [DataMember]
        public string GameCenterID
        {
            set { }
        }

        private string _IPAddress;
        [DataMember]
        public string IPAddress
        {
            set { }
        }

        /// <summary>
        /// LastLoginDate and RegistrationDate are nullable, so either can be absent; when present,
        /// each keeps its offset from UTC.
        /// </summary>
        private DateTimeOffset? _LastLoginDate;
        [DataMember]
        public DateTimeOffset? LastLoginDate
        {
            set { }
        }

        private string _LiveID;
        [DataMember]
        public string LiveID
        {
            set { }
        }

        private string _Password;
        [DataMember]
        public string Password
        {
            set { }
        }

        private DateTimeOffset? _RegistrationDate;
        [DataMember]
        public DateTimeOffset? RegistrationDate
        {
            set { }
        }

        private UserStatus _Status;
        [DataMember]
        public UserStatus Status
        {
            set { }
        }

        private string _Username;
        [DataMember]
        public string Username
        {
            set { }
        }

        private string _Version;
        [DataMember]
        public string Version
        {
            set { }
        }
    }
}
