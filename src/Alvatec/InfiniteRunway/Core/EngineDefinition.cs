/*
 * Describes one engine as loadable data: its position, the model node names for its spinning and
 * cone parts, thrust and fuel figures, and lookup tables linking throttle, N1, N2, RPM and
 * pressure altitude. Properties that carry a ProtoMember tag go into both the DataContract and the
 * protobuf form. Those marked only with DataMember stay out of the protobuf form. ThrustDirection,
 * Index and the two has-nodes flags are in neither form. The class only holds values and computes
 * nothing from them.
 */
namespace Alvatec.InfiniteRunway.Core
{
    using System;

    using Microsoft.Xna.Framework;

    using Alvatec.Framework;
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Tags 1 to 16 are each used once. In the protobuf stream the tag number, not the declaration
    /// order, identifies a member, so renumbering a tag makes previously stored data unreadable.
    /// </summary>
    [DataContract, ProtoContract]
    public class EngineDefinition : NotifyPropertyChangedObject
    {
        private string engineTypeName;

        [DataMember, ProtoMember(1)]
        public string EngineTypeName
        {
            get
            {
                return this.engineTypeName;
            }
            set
            {
                this.engineTypeName = value;
            }
        }

        private Vector3 position;

        [DataMember, ProtoMember(2)]
        public Vector3 Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
            }
        }

        /// <summary>
        /// Names of the model nodes that belong to this engine; null until set.
        /// </summary>
        private string[] nodes;

        [DataMember, ProtoMember(3)]
        public string[] Nodes
        {
            get
            {
                return this.nodes;
            }
            set
            {
                this.nodes = value;
            }
        }

        private string[] highSpeedSpinningNodes;

        /// <summary>
        /// Declared before tag 13 but numbered 14. Only the tag number matters in the stream.
        /// </summary>
        [DataMember, ProtoMember(14)]
        public string[] HighSpeedSpinningNodes
        {
            get
            {
                return this.highSpeedSpinningNodes;
            }
            set
            {
                this.highSpeedSpinningNodes = value;
            }
        }

        private string[] lowSpeedSpinningNodes;

        [DataMember, ProtoMember(13)]
        public string[] LowSpeedSpinningNodes
        {
            get
            {
                return this.lowSpeedSpinningNodes;
            }
            set
            {
                this.lowSpeedSpinningNodes = value;
            }
        }

        private string[] lowSpeedConeNodes;

        [DataMember, ProtoMember(15)]
        public string[] LowSpeedConeNodes
        {
            get { return lowSpeedConeNodes; }
            set
            {
                this.lowSpeedConeNodes = value;
            }
        }

        private string[] highSpeedConeNodes;

        [DataMember, ProtoMember(16)]
        public string[] HighSpeedConeNodes
        {
            get { return highSpeedConeNodes; }
            set
            {
                this.highSpeedConeNodes = value;
            }
        }

        /// <summary>
        /// Starts at 0 when no value is assigned.
        /// </summary>
        private float maxThrust = 0;

        [DataMember, ProtoMember(4)]
        public float MaxThrust
        {
            get
            {
                return this.maxThrust;
            }
            set
            {
                this.maxThrust = value;
            }
        }

        /// <summary>
        /// Starts at 1 rather than 0 when no value is assigned.
        /// </summary>
        private float maxThrustFuelBurn = 1;

        [DataMember, ProtoMember(5)]
        public float MaxThrustFuelBurn
        {
            get
            {
                return this.maxThrustFuelBurn;
            }
            set
            {
                this.maxThrustFuelBurn = value;
            }
        }

        /// <summary>
        /// A TableInterpolator of the engine powr rating (%) as a function of
        /// the throttle (%)
        /// </summary>
        private TableInterpolator n1ByThrottle;

        [DataMember, ProtoMember(6)]
        public TableInterpolator N1ByThrottle
        {
            get
            {
                return this.n1ByThrottle;
            }
            set
            {
                this.n1ByThrottle = value;
            }
        }

        /// <summary>
        /// Maps N1 to N2; null until assigned.
        /// </summary>
        private TableInterpolator n2ByN1;

        [DataMember, ProtoMember(7)]
        public TableInterpolator N2ByN1
        {
            get
            {
                return this.n2ByN1;
            }
            set
            {
                this.n2ByN1 = value;
            }
        }

        /// <summary>
        /// A TableInterpolator of the engine RPM as a function of engine power rating (%)
        /// </summary>
        private TableInterpolator rpmByN1;

        [DataMember, ProtoMember(8)]
        public TableInterpolator RPMByN1
        {
            get
            {
                return this.rpmByN1;
            }
            set
            {
                this.rpmByN1 = value;
            }
        }

        /// <summary>
        /// A TableInterpolator of the engine thrust (kN) as a function of the pressure
        /// altitude (m)
        /// </summary>
        private TableInterpolator thrustByPressureAltitude;

        [DataMember, ProtoMember(9)]
        public TableInterpolator ThrustByPressureAltitude
        {
            get
            {
                return this.thrustByPressureAltitude;
            }
            set
            {
                this.thrustByPressureAltitude = value;
            }
        }


        /// <summary>
        /// A Crossmultiplied vector, that is perpedicular to the node rotation axis and the node direction axis.
        /// This is used to calculate RPM graphical rotations.
        /// </summary>
        private Vector3 nodeRotationAxis;

        /// <summary>
        /// Stored exactly as given; nothing here normalizes it.
        /// </summary>
        [DataMember, ProtoMember(10)]
        public Vector3 NodeRotationAxis
        {
            get
            {
                return this.nodeRotationAxis;
            }
            set
            {
                this.nodeRotationAxis = value;
            }
        }

        private ReverseThrustRestrictions reverseThrustRestrictions;

        [DataMember, ProtoMember(11)]
        public ReverseThrustRestrictions ReverseThrustRestrictions
        {
            get
            {
                return this.reverseThrustRestrictions;
            }
            set
            {
                this.reverseThrustRestrictions = value;
            }
        }

        /// <summary>
        /// Parameterless, so serializers and object initializers can create an instance and fill in
        /// its properties afterwards. Every field keeps its initializer value.
        /// </summary>
        public EngineDefinition()
        {        }

        /// <summary>
        /// Null means the direction was never set, and the getter then falls back to the default
        /// direction.
        /// </summary>
        private Vector3? thrustDirection;

        /// <summary>
        /// Unit direction of the thrust in the aircraft's frame; forward (-Z) unless an engine
        /// model turns it, as a helicopter rotor does to point it up. Not stored.
        /// </summary>
        public Vector3 ThrustDirection
        {
            // The setter stores the vector without normalizing it, so the caller has to supply
            // unit length.
            get { return thrustDirection ?? Vector3.Forward; }
            set { thrustDirection = value; }
        }

        private double propDiskDragCoeficient;

        [DataMember, ProtoMember(12)]
        public double PropDiskDragCoeficient
        {
            get
            {
                return this.propDiskDragCoeficient;
            }
            set
            {
                this.propDiskDragCoeficient = value;
            }
        }

        private FuelBurnData fuelBurnData;
        /// <summary>
        /// Marked only with DataMember, so fuel burn data is not part of the protobuf form.
        /// </summary>
        [DataMember]
        public FuelBurnData FuelBurnData 
        {
            get
            {
                return this.fuelBurnData;
            }
            set
            {
                this.fuelBurnData = value;
            }
        }

        /// <summary>
        /// Not serialized, so it is false on every new instance until assigned.
        /// </summary>
        private bool hasLowSpeedNodes = false;
        public bool HasLowSpeedNodes
        {
            get
            {
                return this.hasLowSpeedNodes;
            }
            set
            {
                this.hasLowSpeedNodes = value;
            }
        }

        private bool hasHighSpeedNodes = false;
        public bool HasHighSpeedNodes
        {
            get
            {
                return this.hasHighSpeedNodes;
            }
            set
            {
                this.hasHighSpeedNodes = value;
            }
        }

        /// <summary>
        /// Anyone can read it, but only code in this assembly can set it. It has no protobuf tag.
        /// </summary>
        [DataMember]
        public int MaxRPM { get; internal set; }

        /// <summary>
        /// Not serialized; it reads 0 until code in this assembly sets it.
        /// </summary>
        private int index;
        public int Index {
            get { return index; }
            internal set { index = value; }
        }

        /// <summary>
        /// UseAnimations, Inputs, StaticMaxRPM, StartupDuration and MaximumHorsepower carry no
        /// ProtoMember tag, so only the DataContract form keeps them.
        /// </summary>
        [DataMember]
        public bool UseAnimations { get; internal set; }
        [DataMember]
        public String[] Inputs { get; set; }
        [DataMember]
        public float StaticMaxRPM { get; internal set; }
        [DataMember]
        public float StartupDuration { get; internal set; }
        /// <summary>
        /// A piston engine's power, which its propeller's thrust in flight is limited by.
        /// </summary>
        [DataMember]
        public float MaximumHorsepower { get; set; }
    }
}
