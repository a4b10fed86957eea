/*
 * Describes where a session starts, as a named runway end or ramp at an airport, with its
 * coordinate. Only the identifying values and the location go into the data contract. The airport
 * and runway definitions are looked up from them when first read and then cached, and
 * DetailedDescription builds its text from the name, the runway found and the airport identifier.
 * Neither serializer keeps the ramp attributes or Id.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using ProtoBuf;
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Start spot for a session. Its data contract keeps where it is (the settings' copy); protobuf
    /// writes none of its values.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SituationStartLocation : IWaypoint
    {
        private bool rampTypeSet = default(bool);

        private string name;

        private string airportIdentifier;

        private bool isFinalApproach = default(bool);

        private RunwayEnd runwayEnd;

        private bool isParking = default(bool);

        [ProtoIgnore]
        private AirportDefinition airportDefinition;

        [ProtoIgnore]
        private RunwayDefinition runwayDefinition;

        private RampEquipmentType equipmentTypes;

        private RampOperationType operationType;

        private RampStartType startType;

        private RampSize size;

        public bool IsCompatibleWithCurrentPlane { get; }

        [DataMember]
        [ProtoIgnore]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        [DataMember]
        [ProtoIgnore]
        public string AirportIdentifier
        {
            get
            {
                return this.airportIdentifier;
            }
            set
            {
                this.airportIdentifier = value;
            }
        }

        [DataMember]
        [ProtoIgnore]
        public bool IsFinalApproach
        {
            get
            {
                return this.isFinalApproach;
            }
            set
            {
                this.isFinalApproach = value;
            }
        }

        [DataMember]
        [ProtoIgnore]
        public RunwayEnd RunwayEnd
        {
            get
            {
                return this.runwayEnd;
            }
            set
            {
                this.runwayEnd = value;
            }
        }

        [DataMember]
        [ProtoIgnore]
        public bool IsParking
        {
            get
            {
                return this.isParking;
            }
            set
            {
                this.isParking = value;
            }
        }

        public AirportDefinition AirportDefinition
        {
            get
            {
                // A kept start location has its airport's identifier; the airport is looked up.
                if (this.airportDefinition == null && this.airportIdentifier != null)
                    this.airportDefinition = Core.SimInterface.Instance?.AviationData?.GetAirportDefinition(this.airportIdentifier);
                return this.airportDefinition;
            }
            set
            {
                this.airportDefinition = value;
            }
        }

        /// <summary>
        /// The runway of a runway start, which the world map sets. The runway part of
        /// DetailedDescription appears only while this is non-null.
        /// </summary>
        [ProtoIgnore]
        public RunwayDefinition RunwayDefinition
        {
            get
            {
                // A kept runway start has its runway end's identifier as its name.
                if (this.runwayDefinition == null && !this.isParking && this.AirportDefinition?.Runways != null)
                    this.runwayDefinition = this.AirportDefinition.Runways.FirstOrDefault(runway => (this.runwayEnd == RunwayEnd.High ? runway.HighEnd : runway.LowEnd)?.Identifier == this.name);
                return this.runwayDefinition;
            }
            set
            {
                this.runwayDefinition = value;
            }
        }

        [ProtoIgnore]
        public string DetailedDescription
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(this.Name);
                // Reading RunwayDefinition can trigger the airport and runway lookups, and a
                // runway found on the first read is cached for the second. The text reads "Name,
                // runway (identifier)" when a runway is found and "Name (identifier)" otherwise. A
                // null Name or identifier adds nothing.
                if (this.RunwayDefinition != null)
                {
                    stringBuilder.Append(", ");
                    StringBuilder stringBuilder2 = stringBuilder;
                    RunwayDefinition runwayDefinition = this.RunwayDefinition;
                    stringBuilder2.Append(runwayDefinition.ToString());
                }
                stringBuilder.Append(" (");
                stringBuilder.Append(this.AirportIdentifier);
                stringBuilder.Append(')');
                return stringBuilder.ToString();
            }
        }

        [DataMember]
        [ProtoIgnore]
        public Coordinate Location { get; set; }

        public SituationStartLocation()
        {
        }

        public void ResetLocation()
        {
            // default(Coordinate) marks no location, and Situation.Runway turns a start location
            // in this state into null when it is assigned.
            this.Location = default(Coordinate);
        }

        /// <summary>
        /// ICAO and AirportIdentifier share one field. Only AirportIdentifier is a data member, so
        /// the value is saved under that name.
        /// </summary>
        public string ICAO
        {
            get
            {
                return this.airportIdentifier;
            }
            set
            {
                this.airportIdentifier = value;
            }
        }

        /// <summary>
        /// The ramp attributes can be set only inside this assembly and have no serializer
        /// attributes, so a loaded start location has them at their defaults.
        /// </summary>
        public RampEquipmentType EquipmentTypes
        {
            get
            {
                return this.equipmentTypes;
            }
            internal set
            {
                this.equipmentTypes = value;
            }
        }

        public RampOperationType OperationType
        {
            get
            {
                return this.operationType;
            }
            internal set
            {
                this.operationType = value;
            }
        }

        public RampStartType StartType
        {
            get
            {
                return this.startType;
            }
            internal set
            {
                this.startType = value;
            }
        }

        public RampSize Size
        {
            get
            {
                return this.size;
            }
            internal set
            {
                this.size = value;
            }
        }

        public uint Id { get; set; }
    }
}
