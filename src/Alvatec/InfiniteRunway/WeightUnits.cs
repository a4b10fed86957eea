/*
 * Weight units; Kilograms is 0 and Pounds is 1, unlike DisplayUnits.Pounds, which is 5.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;
    using Alvatec.InfiniteRunway.UI;

    [DataContract]
    public enum WeightUnits {
        [PropertyName("Kilograms (Kg)", "", 0)]
        [EnumMember]
        Kilograms,

        [PropertyName("Pounds (lbs)", "", 1)]
        [EnumMember]
        Pounds
    }
}
