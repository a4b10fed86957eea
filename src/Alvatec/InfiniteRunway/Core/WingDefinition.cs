/*
 * Holds one wing's layout as data, serialized both as a data contract and with protobuf field
 * numbers 1 to 12. It covers the wing's position, span, side, rotation angles, area, drag
 * coefficient, names, parts and flex multiplier. Wing builds its sections from it, reading the
 * rotation angles in degrees, mirroring yaw and roll for a left side, and taking the aspect ratio
 * as 2 × span² / area. The part list is kept internally as a List and handed out as an array, and
 * every part given through the setter or AddWingPartDefinition gets its PropertyChanged handler
 * attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using ProtoBuf;
using ProtoBuf.Meta;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    [DataContract]
    [ProtoContract]
    public class WingDefinition : NotifyPropertyChangedObject
    {
        public WingDefinition()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public Vector3 LocalPositionInMeters { get; set; }
        
        double _span;

        [DataMember]
        [ProtoMember(2)]
        public double Span
        {
            get { return _span; }
            set { _span = value; }
        }

        bool _isLeftSide;

        /// <summary>
        /// IsRequired makes protobuf-net write this field even when it is false, so a right-side
        /// wing's false is stored explicitly.
        /// </summary>
        [DataMember]
        [ProtoMember(3, IsRequired = true)]
        public bool IsLeftSide
        {
            get { return _isLeftSide; }
            set { _isLeftSide = value; }
        }
        
        double _xRotationAngle;

        [DataMember]
        [ProtoMember(4)]
        public double XRotationAngle
        {
            get { return _xRotationAngle; }
            set { _xRotationAngle = value; }
        }
        
        double _yRotationAngle;

        [DataMember]
        [ProtoMember(5)]
        public double YRotationAngle
        {
            get { return _yRotationAngle; }
            set { _yRotationAngle = value; }
        }
        
        double _zRotationAngle;

        [DataMember]
        [ProtoMember(6)]
        public double ZRotationAngle
        {
            get { return _zRotationAngle; }
            set { _zRotationAngle = value; }
        }
        
        double _area;

        /// <summary>
        /// Wing divides by this to get the aspect ratio and also copies it into each section's
        /// WingArea.
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        public double Area
        {
            get { return _area; }
            set { _area = value; }
        }
        
        double _dragCoeficient;

        /// <summary>
        /// Wing copies this into each section's ConstantCoefficient.
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public double DragCoeficient
        {
            get { return _dragCoeficient; }
            set { _dragCoeficient = value; }
        }

        string _name;

        [DataMember]
        [ProtoMember(9)]
        public string Name
        { get { return _name; } set { _name = value; } }
        
        string _airfoilTypeName;

        [DataMember]
        [ProtoMember(10)]
        public string AirfoilTypeName
        {
            get { return _airfoilTypeName; }
            set { _airfoilTypeName = value; }
        }

        List<WingPartDefinition> _wingPartDefinitions;

        [DataMember]
        [ProtoMember(11)]
        public WingPartDefinition[] WingPartDefinitions
        {
            // Each get returns a new array, so changing its slots leaves the stored list alone,
            // though the parts themselves are shared; null stays null.
            get { return _wingPartDefinitions?.ToArray(); }
            set
            { 
                // The setter copies the incoming array into a fresh list and then subscribes to
                // each part's changes.
                _wingPartDefinitions = value != null ? value.ToList() : null;

                if (_wingPartDefinitions != null)
                {
                    foreach (var def in _wingPartDefinitions)
                    {
                        def.PropertyChanged += WingPartDefinitionPropertyChanged;
                    }
                }
            }
        }

        float _wingFlexMultiplier;

        [DataMember]
        [ProtoMember(12)]
        public float WingFlexMultiplier
        {
            get { return _wingFlexMultiplier; }
            set
            {
                _wingFlexMultiplier = value;
            }
        }

        /// <summary>
        /// Creates the list on first use, so adding works on a definition whose parts were never
        /// set.
        /// </summary>
        internal void AddWingPartDefinition(WingPartDefinition definition)
        {
            if (_wingPartDefinitions == null)
            {
                _wingPartDefinitions = new List<WingPartDefinition>();
            }

            definition.PropertyChanged += WingPartDefinitionPropertyChanged;
            _wingPartDefinitions.Add(definition);
        }

        void WingPartDefinitionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
        }
    }
}
