using System;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.Framework;

namespace Alvatec.Physics
{
    /// <summary>
    /// Load station with size, position and mass limits, serialized both as a data contract and by
    /// protobuf-net with fixed member numbers.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class WeightPointDefinition : NotifyPropertyChangedObject
    {
        public event EventHandler ShapeChanged;

        private string name;
        /// <summary>
        /// Protobuf numbers 1 to 8 identify the stored fields; renumbering one breaks data already
        /// written.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string Name
        {
            get { return name; }
            set
            {
                // Setting the same name again skips the change notification.
                if (name == value)
                    return;

                name = value;
                OnPropertyChanged();
            }
        }

        [DataMember]
        [ProtoMember(2)]
        public Vector3 Dimensions
        {
            get;
            set;
        }

        /// <summary>
        /// The box the point's mass fills; the same value as Dimensions.
        /// </summary>
        public Vector3 Size
        {
            get { return Dimensions; }
            set { Dimensions = value; }
        }

        /// <summary>
        /// The share of the aircraft's weight this point carries, 1.0 being all of it. Not stored.
        /// </summary>
        public double PercentageLoad { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public Vector3 LocalPosition
        {
            get;
            set;
        }

        /// <summary>
        /// NonSerialized only affects formatters that honour it; Mass still carries this value
        /// through DataMember and ProtoMember 4.
        /// </summary>
        [NonSerialized]
        private float _mass;
        [DataMember]
        [ProtoMember(4)]
        public float Mass
        {
            get
            {
                return _mass;
            }
            // Assignment raises neither PropertyChanged nor ShapeChanged.
            set
            {
                _mass = value;
            }
        }

        [DataMember]
        [ProtoMember(5)]
        public bool IsConfigurable
        {
            get;
            set;
        }

        [DataMember]
        [ProtoMember(6)]
        public float MaxMass
        {
            get;
            set;
        }

        [DataMember]
        [ProtoMember(7)]
        public float MinMass
        {
            get;
            set;
        }

        [DataMember]
        [ProtoMember(8)]
        public WeightPointType WeightPointType { get; set; }

        /// <summary>
        /// A tank's capacity, its weight, its place and box on the aircraft, and the rate (kg/min)
        /// it dumps fuel at. Not stored.
        /// </summary>
        public float Capacity => MaxMass;
        public float Weight => Mass;
        public Vector3 Position => LocalPosition;
        public BoundingBox Region => new BoundingBox(LocalPosition - Dimensions / 2, LocalPosition + Dimensions / 2);
        public float DumpRate { get; set; }

        public WeightPointDefinition(Vector3 localPosition, Vector3 dimensions, float mass)
        {
            LocalPosition = localPosition;
            Dimensions = dimensions;
            // Writes the field directly, so building the object raises no notification.
            _mass = mass;
        }

        public WeightPointDefinition(Vector3 localPosition, Vector3 dimensions, float mass, string name) : this(localPosition, dimensions, mass)
        {
            // Runs after the base constructor sets position, size and mass; goes through the
            // setter so it notifies.
            Name = name;
        }

        /// <summary>
        /// Parameterless constructor for serializers; every field keeps its default.
        /// </summary>
        public WeightPointDefinition()
        {
        }

        protected void UpdateWeight()
        {
    
        }
    }
}
