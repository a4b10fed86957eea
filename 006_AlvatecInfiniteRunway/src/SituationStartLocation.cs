using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using ProtoBuf;
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Start spot for a session. It has no ProtoMember or DataMember, so neither serializer writes
    /// any of these values.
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

        /// <summary>
        /// The airport and runway definitions are runtime lookups. ProtoIgnore keeps protobuf-net
        /// from ever writing them.
        /// </summary>
        [ProtoIgnore]
        private AirportDefinition airportDefinition;

        [ProtoIgnore]
        private RunwayDefinition runwayDefinition;

        private RampEquipmentType equipmentTypes;

        private RampOperationType operationType;

        private RampStartType startType;

        private RampSize size;

        public bool IsCompatibleWithCurrentPlane { get; }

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
                // Example: Name "Gate 5", no runway, AirportIdentifier "ABCD" gives "Gate 5
                // (ABCD)". With a runway it gives "Gate 5, <runway name> (ABCD)". A null Name or
                // identifier adds nothing, so both null gives " ()".
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(this.Name);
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

        [ProtoIgnore]
        public Coordinate Location { get; set; }

        public SituationStartLocation()
        {
        }

        /// <summary>
        /// After this, a cleared location looks the same as one that was never set.
        /// </summary>
        public void ResetLocation()
        {
            this.Location = default(Coordinate);
        }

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
        /// The ramp classification setters are internal, so only this assembly can set them and
        /// other code can only read them.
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
