using Alvatec.InfiniteRunway.UI;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Weight units</summary>
    [DataContract]
    public enum WeightUnits
    {
        /// <summary>Kilograms (SI)</summary>
        [PropertyName("Kilograms (Kg)", "", 0)]
        [EnumMember]
        Kilograms,
        /// <summary>Pounds (USC)</summary>
        [PropertyName("Pounds (lbs)", "", 1)]
        [EnumMember]
        Pounds
    }
}
