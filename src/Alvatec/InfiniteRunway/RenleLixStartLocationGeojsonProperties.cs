namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The "renlelix_startlocation" property of a start location (gate, ramp or runway start) feature.
    /// </summary>
    public class RenleLixStartLocationGeojsonProperties
    {
        public string Terminal { get; set; }
        public RampOperationType OperationType { get; set; }
        public RampSize Size { get; set; }
        public RampStartType StartType { get; set; }
        public byte EquipmentTypes { get; set; }
        public GateStop[] Stops { get; set; }
        public string StandGuidanceRef { get; set; }
    }
}
