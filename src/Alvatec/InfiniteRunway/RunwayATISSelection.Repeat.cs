/*
 * Groups a runway name, several boolean flags and a linked airport record into one settable object
 * with no logic.
 */
namespace Alvatec.InfiniteRunway
{
    class RunwayATISSelection
    {
        public string Name { get; set; }
        public bool ILS { get; set; }
        public bool GPS { get; set; }
        public bool Visual { get; set; }
        public bool HasILS { get; set; }
        public bool Departure { get; set; }
        public bool Landing { get; set; }
        /// <summary>
        /// Internal setter: only code inside this assembly can assign the airport.
        /// </summary>
        public RenleLix.Cloud.Models.DataTransfer.ATCAirportDefinition Airport { get; internal set; }
    }
}
