/*
 * Holds one aircraft camera's settings as a data object that DataContract serializers and
 * protobuf-net can both read and write, and that notifies listeners through its base class when a
 * value really changes. Apart from ParentCameraType, each setter follows the same order: compare
 * the new value with the stored one, call PropertyChanging with the property name, store the
 * value, then call OnPropertyChanged with the same name. Assigning a value equal to the current
 * one skips both calls, so repeating an assignment notifies only once.
 */
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using ProtoBuf;
using Newtonsoft.Json;
using Alvatec.Framework;
using System.Runtime.CompilerServices;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A serializable camera placement for an aircraft. Properties with ProtoMember numbers take
    /// part in protobuf serialization, and those tags must stay stable for stored data to keep
    /// loading. Inside and the properties after it carry only DataMember, so protobuf skips them.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class AircraftCameraDefinition : NotifyPropertyChangedObject
    {
        /// <summary>
        /// Backing fields for the properties below. Only the setters in this class write them,
        /// which keeps each stored value in step with the notifications raised for it.
        /// </summary>
        string cameraName;
        Vector3 position;
        float angleY;
        float angleX;
        float shakeRatio;
        bool isVisible;

        /// <summary>
        /// Held as a string, apart from the enum-typed cameraType field; no code in this class
        /// relates the two values.
        /// </summary>
        string parentCameraType;

        /// <summary>
        /// Stored limits only: no setter here clamps AngleX or AngleY against them, so an angle
        /// larger than its maximum is kept as given.
        /// </summary>
        float maxAngleY;
        float maxAngleX;

        bool inside;

        /// <summary>
        /// Keeps the array reference passed to HideObjects, so editing that array's elements
        /// afterwards changes what this object holds without any notification.
        /// </summary>
        string[] hide;
        float defaultFov;
        bool hideAircraft;

        /// <summary>
        /// Starts at the enum's zero value on a new instance until a setter or a deserializer
        /// assigns it.
        /// </summary>
        CameraType cameraType;

        bool impactedByGForces;

        /// <summary>
        /// The ProtoMember numbers from 1 to 9 identify fields on the wire. Renumbering or reusing
        /// one breaks previously serialized data.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string CameraName
        {
            get { return cameraName; }
            set
            {
                // String inequality compares characters, not references, so an equal string in a
                // new object causes no notification; null against null also counts as equal.
                if (cameraName != value)
                {
                    // Called before the store, so anything it triggers that reads CameraName still
                    // sees the old name.
                    PropertyChanging("CameraName");
                    cameraName = value;

                    // Called after the store, so listeners reading CameraName get the new value.
                    OnPropertyChanged("CameraName");
                }
            }
        }

        [DataMember]
        [ProtoMember(2)]
        public Vector3 Position
        {
            get { return position; }
            set
            {
                // Vector3 inequality compares X, Y and Z exactly, so even a tiny float difference
                // in one component counts as a change and notifies.
                if (position != value)
                {
                    PropertyChanging("Position");
                    position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        [DataMember]
        [ProtoMember(3)]
        public float AngleY
        {
            get { return angleY; }
            set
            {
                // Exact float comparison: setting NaN notifies every time, because NaN never
                // equals itself, while 0.0 and -0.0 compare equal and do not notify.
                if (angleY != value)
                {
                    PropertyChanging("AngleY");
                    angleY = value;
                    OnPropertyChanged("AngleY");
                }
            }
        }

        [DataMember]
        [ProtoMember(4)]
        public float AngleX
        {
            get { return angleX; }
            set
            {
                if (angleX != value)
                {
                    PropertyChanging("AngleX");
                    angleX = value;
                    OnPropertyChanged("AngleX");
                }
            }
        }

        [DataMember]
        [ProtoMember(5)]
        public float ShakeRatio
        {
            get { return shakeRatio; }
            set
            {
                if (shakeRatio != value)
                {
                    PropertyChanging("ShakeRatio");
                    shakeRatio = value;
                    OnPropertyChanged("ShakeRatio");
                }
            }
        }

        [DataMember]
        [ProtoMember(6)]
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    PropertyChanging("IsVisible");
                    isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        [DataMember]
        [ProtoMember(7)]
        public string ParentCameraType
        {
            get { return parentCameraType; }
            // Unlike the other setters, this one raises no change notifications.
            set
            {
                if (parentCameraType != value)
                {
                    parentCameraType = value;
                }
            }
        }

        [DataMember]
        [ProtoMember(8)]
        public float MaxAngleY
        {
            get { return maxAngleY; }
            set
            {
                if (maxAngleY != value)
                {
                    PropertyChanging("MaxAngleY");
                    maxAngleY = value;
                    OnPropertyChanged("MaxAngleY");
                }
            }
        }

        [DataMember]
        [ProtoMember(9)]
        public float MaxAngleX
        {
            get { return maxAngleX; }
            set
            {
                if (maxAngleX != value)
                {
                    PropertyChanging("MaxAngleX");
                    maxAngleX = value;
                    OnPropertyChanged("MaxAngleX");
                }
            }
        }

        /// <summary>
        /// This property has no ProtoMember tag, so protobuf-net leaves it out.
        /// </summary>
        [DataMember]
        public bool Inside
        {
            get { return inside; }
            set
            {
                if (inside != value)
                {
                    PropertyChanging("Inside");
                    inside = value;
                    OnPropertyChanged("Inside");
                }
            }
        }

        [DataMember]
        public string[] HideObjects
        {
            get { return hide; }
            set
            {
                // This is a reference comparison. Setting a new array with the same contents still
                // raises the change notifications.
                if (hide != value)
                {
                    PropertyChanging("HideObjects");
                    hide = value;
                    OnPropertyChanged("HideObjects");
                }
            }
        }

        [DataMember]
        public float DefaultFov
        {
            get { return defaultFov; }
            set
            {
                if (defaultFov != value)
                {
                    PropertyChanging("DefaultFov");
                    defaultFov = value;
                    OnPropertyChanged("DefaultFov");
                }
            }
        }

        [DataMember]
        public bool HideAircraft
        {
            get { return hideAircraft; }
            set
            {
                if (hideAircraft != value)
                {
                    PropertyChanging("HideAircraft");
                    hideAircraft = value;
                    OnPropertyChanged("HideAircraft");
                }
            }
        }

        [DataMember]
        public CameraType CameraType
        {
            get { return cameraType; }
            set
            {
                // Enum values compare by their underlying number, so switching between two named
                // members that share a number raises no notification.
                if (cameraType != value)
                {
                    PropertyChanging("CameraType");
                    cameraType = value;
                    OnPropertyChanged("CameraType");
                }
            }
        }

        [DataMember]
        public bool ImpactedByGForces
        {
            get { return impactedByGForces; }
            // The internal setter means only this assembly can change the flag, but DataContract
            // deserialization can still fill it.
            internal set
            {
                if (impactedByGForces != value)
                {
                    PropertyChanging("ImpactedByGForces");
                    impactedByGForces = value;
                    OnPropertyChanged("ImpactedByGForces");
                }
            }
        }
    }
}
