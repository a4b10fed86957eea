/*
 * Holds a runway's two ends, each with its own identifier, heading and ILS flag, plus the airport
 * it belongs to.
 */
namespace Alvatec.InfiniteRunway.ATC {
    public class ATCRunway {
        public string HighEndIdentifier { get; set; }
        public string LowEndIdentifier { get; set; }
        public float LowEndHeading { get; set; }
        public float HighEndHeading { get; set; }

        public ATCAirportDefinition Airport { get; set; }
        public bool LowEndILS { get; set; }
        public bool HighEndILS { get; set; }
    }
}
