/*
 * Data contracts for registering store purchases. A request carries an array of PurchaseInfo
 * records, each tying a platform, user, receipt and product together, and the reply carries only a
 * response code.
 */
using System;
using System.Runtime.Serialization;

using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class PurchaseInfo
    {
        [DataMember]
        public Alvatec.InfiniteRunway.ATC.PlatformID PlatformID { get; set; }
        [DataMember]
        public string UserID { get; set; }
        [DataMember]
        public string Receipt { get; set; }
        [DataMember]
        public string ProductID { get; set; }
        [DataMember]
        public string UserData { get; set; }
    }

    [DataContract]
    public class PurchaseRegistrationResult
    {
        [DataMember]
        public PurchaseRegistrationResponseCode ResponseCode { get; set; }
    }

    [DataContract]
    public class PurchasesRegistrationRequest
    {
        [DataMember]
        public PurchaseInfo[] Purchases { get; set; }
    }
}
