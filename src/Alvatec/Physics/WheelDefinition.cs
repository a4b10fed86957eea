/*
 * Describes one wheel as data: its names and linked nodes, brake and steering behaviour,
 * suspension, radius and friction, and it can be serialized both as a data contract and with
 * protobuf-net. Each setter stores its value and reports the change, either through the base
 * SetField or by comparing values and raising OnPropertyChanged with the property's name. The
 * physics reads these values: suspension and friction are copied to the simulated wheel every
 * step, while radius and attachment axis are used only when the wheel is built.
 */
namespace Alvatec.Physics
{
    using ProtoBuf;
    using System.Runtime.Serialization;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Protobuf tags identify fields in stored data, so each number must stay unique and unchanged,
    /// and a new member needs a number that is not yet in use.
    /// </summary>
    [DataContract, ProtoContract]
    public class WheelDefinition : Alvatec.Framework.NotifyPropertyChangedObject
    {
        private string _name;
        private string _nodeName;
        private string linkedObject;
        private bool isAffectedByBrakes;
        private bool isSteeringWheel;
        private float steeringLimit;
        private bool invertSteering;
        private float brakeTorque;
        private float defaultWheelTorque;
        private float suspensionSpring;
        private float suspensionDamper;
        private float suspensionTravel;
        private float _radius;
        private float friction;
        private bool disablePhysicsSynchronization;
        private string group;
        private Vector3 linkedObjectAxis;
        private string[] suspensionNodes;
        private string[] steeringNodes;
        private int index;

        [DataMember, ProtoMember(1)]
        public string Name
        {
            get => _name;
            set => SetField(ref _name, value);
        }

        [DataMember, ProtoMember(2)]
        public string NodeName
        {
            get => _nodeName;
            set => SetField(ref _nodeName, value);
        }

        [DataMember, ProtoMember(3)]
        public string LinkedObject
        {
            get => linkedObject;
            set => SetField(ref linkedObject, value);
        }

        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it is false; only wheels with
        /// this set receive the brake state.
        /// </summary>
        [DataMember, ProtoMember(4, IsRequired = true)]
        public bool IsAffectedByBrakes
        {
            get => isAffectedByBrakes;
            set
            {
                // An equal value returns early, so no change is reported; the name passed to
                // OnPropertyChanged is a literal and must match the property's name.
                if (isAffectedByBrakes == value)
                {
                    return;
                }

                isAffectedByBrakes = value;
                base.OnPropertyChanged("IsAffectedByBrakes");
            }
        }

        [DataMember, ProtoMember(5, IsRequired = true)]
        public bool IsSteeringWheel
        {
            get => isSteeringWheel;
            set
            {
                if (isSteeringWheel == value)
                {
                    return;
                }
                isSteeringWheel = value;
                base.OnPropertyChanged("IsSteeringWheel");
            }
        }

        /// <summary>
        /// The -30..30 steering range is mapped onto -SteeringLimit..SteeringLimit for this wheel.
        /// </summary>
        [DataMember, ProtoMember(6)]
        public float SteeringLimit
        {
            get => steeringLimit;
            set
            {
                // Floats are compared exactly, so any tiny difference counts as a change, and NaN
                // never equals itself, so setting NaN is reported every time.
                if (steeringLimit == value)
                {
                    return;
                }

                steeringLimit = value;
                base.OnPropertyChanged("SteeringLimit");
            }
        }

        [DataMember, ProtoMember(7, IsRequired = true)]
        public bool InvertSteering
        {
            get => invertSteering;
            set
            {
                if (invertSteering == value)
                {
                    return;
                }
                invertSteering = value;
                base.OnPropertyChanged("InvertSteering");
            }
        }

        [DataMember, ProtoMember(8)]
        public float BrakeTorque
        {
            get => brakeTorque;
            set
            {
                if (brakeTorque == value)
                {
                    return;
                }
                brakeTorque = value;
                base.OnPropertyChanged("BrakeTorque");
            }
        }

        [DataMember, ProtoMember(9)]
        public float DefaultWheelTorque
        {
            get => defaultWheelTorque;
            set
            {
                if (defaultWheelTorque == value)
                {
                    return;
                }
                defaultWheelTorque = value;
                base.OnPropertyChanged("DefaultWheelTorque");
            }
        }

        /// <summary>
        /// SuspensionSpring, SuspensionDamper, SuspensionTravel and Friction are copied onto the
        /// simulated wheel every step, so edits take effect on the next update.
        /// </summary>
        [DataMember, ProtoMember(12)]
        public float SuspensionSpring
        {
            get => suspensionSpring;
            set
            {
                if (suspensionSpring == value)
                {
                    return;
                }
                suspensionSpring = value;
                base.OnPropertyChanged("SuspensionSpring");
            }
        }

        [DataMember, ProtoMember(13)]
        public float SuspensionDamper
        {
            get => suspensionDamper;
            set
            {
                if (suspensionDamper == value)
                {
                    return;
                }
                suspensionDamper = value;
                base.OnPropertyChanged("SuspensionDamper");
            }
        }

        /// <summary>
        /// Travel becomes the suspension's rest length.
        /// </summary>
        [DataMember, ProtoMember(15)]
        public float SuspensionTravel
        {
            get => suspensionTravel;
            set
            {
                if (suspensionTravel == value)
                {
                    return;
                }
                suspensionTravel = value;
                base.OnPropertyChanged("SuspensionTravel");
            }
        }

        /// <summary>
        /// Radius is read only when the simulated wheel is built.
        /// </summary>
        [DataMember, ProtoMember(26)]
        public float Radius
        {
            get => _radius;
            set
            {
                if (_radius == value)
                {
                    return;
                }
                _radius = value;
                base.OnPropertyChanged("Radius");
            }
        }

        [DataMember, ProtoMember(27)]
        public float Friction
        {
            get => friction;
            set
            {
                if (friction == value)
                {
                    return;
                }
                friction = value;
                base.OnPropertyChanged("Friction");
            }
        }

        [DataMember, ProtoMember(28, IsRequired = true)]
        public bool DisablePhysicsSynchronization
        {
            get => disablePhysicsSynchronization;
            set => SetField(ref disablePhysicsSynchronization, value);
        }

        [DataMember, ProtoMember(29)]
        public string Group
        {
            get => group;
            set => SetField(ref group, value);
        }

        /// <summary>
        /// Used as the wheel's attachment point on the body when the wheel is built.
        /// </summary>
        [DataMember, ProtoMember(30)]
        public Vector3 LinkedObjectAxis
        {
            get => linkedObjectAxis;
            set => SetField(ref linkedObjectAxis, value);
        }

        [DataMember, ProtoMember(31)]
        public string[] SuspensionNodes
        {
            get => suspensionNodes;
            set => SetField(ref suspensionNodes, value);
        }

        /// <summary>
        /// A non-empty array marks the wheel as one that steering turns.
        /// </summary>
        [DataMember, ProtoMember(32)]
        public string[] SteeringNodes
        {
            get => steeringNodes;
            set => SetField(ref steeringNodes, value);
        }

        /// <summary>
        /// Has no serialization attributes, so it is not stored; the physics code sets it to the
        /// wheel's position in the definition list each time an aircraft is created.
        /// </summary>
        public int Index
        {
            get => index;
            internal set => SetField(ref index, value);
        }
    }
}
