/*
 * Start location item that its constructor tags as StartLocation. It adds a terminal, orientation,
 * ramp size, start and operation types, an equipment byte, gate stops and a stand guidance
 * reference. Of these, only Size has an internal setter.
 */
using System.Collections.Generic;

using Alvatec.Framework;
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{

    public class SceneryManagerStartLocation :  SceneryManagerItemBase
    {
        public SceneryManagerStartLocation()
        {
            ObjectType = SceneryObjectType.StartLocation;
        }

        [PropertyName("Terminal", "", -1)]
        public string Terminal { get; set; }

        [PropertyName("Orientation", "", 1)]
        public float Orientation { get; set; }

        [PropertyName("Ramp Size", "", 1)]
        public RampSize Size { get; internal set; }

        [PropertyName("Ramp Start Type", "", 1)]
        public RampStartType StartType { get; set; }

        [PropertyName("Ramp Operation Type", "", 1)]
        public RampOperationType OperationType { get; set; }

        [PropertyName("Equipment Types", "", 1)]
        public byte EquipmentTypes { get; set; }

        [PropertyName("Gate Stops", "", 1)]
        public GateStop[] Stops { get; set; }

        [PropertyName("Stand Guidance", "", 1)]
        public string StandGuidanceRef { get; set; }

        /// <summary>
        /// Created empty with each instance, so lookups and additions need no null check. It is a
        /// field without PropertyName, so it carries no caption.
        /// </summary>
        public Dictionary<string, TaxiwayGraphState> TaxiwayGraphState = new Dictionary<string, TaxiwayGraphState>();
   
    }
   
    
}
