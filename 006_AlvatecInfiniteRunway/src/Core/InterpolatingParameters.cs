using System;
using System.Runtime.Serialization;
using Alvatec.Framework;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A lookup table of paired X and Y arrays; protobuf tag 100 marks PartLiftParameters as a
    /// subtype.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(PartLiftParameters))]
    public class TableParameters
    {
        float[] _X;

        [DataMember]
        [ProtoMember(1)]
        public float[] X
        {
            set
            {
                _X = value;
                // Either setter recomputes the bounds, but only after both arrays are non-null, so
                // they can be deserialized in any order.
                CalculateMinMax();
            }
        }

        float[] _Y;

        [DataMember]
        [ProtoMember(2)]
        public float[] Y
        {
            set
            {
                _Y = value;
                CalculateMinMax();
            }
        }

        TableInterpolator _Interpolator;

        public TableInterpolator Interpolator
        {
            set { _Interpolator = value; }
        }

        protected double maxX;
        protected double maxY;

        protected double minX;
        protected double minY;

        /// <summary>
        /// Must be called after X and Y are set; the interpolator is built from the arrays as they
        /// stand at that moment.
        /// </summary>
        public void CreateInterpolator()
        {
            _Interpolator = new TableInterpolator(_X, _Y);
        }

        public void CalculateMinMax()
        {
            if (_X != null && _Y != null)
            {
                maxY = double.MinValue;
                minY = double.MaxValue;
                maxX = double.MinValue;
                minX = double.MaxValue;

                // Walks X's length and assumes Y is at least as long. For example, X {0, 10, 5}
                // gives minX 0 and maxX 10.
                for (var i = 0; i < _X.Length; i++)
                {
                    if (_X[i] > maxX)
                        maxX = _X[i];

                    if (_X[i] < minX)
                        minX = _X[i];

                    if (_Y[i] > maxY)
                        maxY = _Y[i];

                    if (_Y[i] < minY)
                        minY = _Y[i];
                }
            }
        }
    }

    [DataContract]
    [ProtoContract]
    public class PartLiftParameters : TableParameters
    {
        float _flapDeflection;

        public event EventHandler FlapDeflectionChanged;

        /// <summary>
        /// Tag 1 here is separate from the base class's tag 1, because protobuf-net keeps each
        /// inherited type's fields in their own sub-message.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public float FlapDeflection
        {
            set
            {
                _flapDeflection = value;
                // Raised with null event args.
                if (FlapDeflectionChanged != null)
                {
                    FlapDeflectionChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Angles and Values are other names for X and Y, so setting them also recomputes the
        /// bounds.
        /// </summary>
        /// <summary>
        /// The flap deflection this table belongs to, by which a wing part sorts its tables.
        /// </summary>
        public float RawAngleOf => _flapDeflection;

        public float[] Angles
        {
            set
            {
                X = value;
            }
        }

        public float[] Values
        {
            set
            {
                Y = value;
            }
        }

        internal void SetLiftCoeficient(double angle, float liftCoef)
        {
            
        }
    }
}
