using System;
using System.Runtime.Serialization;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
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
            get { return _X; }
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
            get { return _Y; }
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

                // Walks X's length and skips indices past the end of Y. For example, X {0, 10, 5}
                // gives minX 0 and maxX 10.
                for (var i = 0; i < _X.Length; i++)
                {
                    if (_X[i] > maxX)
                        maxX = _X[i];

                    if (_X[i] < minX)
                        minX = _X[i];

                    if (i < _Y.Length && _Y[i] > maxY)
                        maxY = _Y[i];

                    if (i < _Y.Length && _Y[i] < minY)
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
            get
            {
                return _flapDeflection;
            }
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

        /// <summary>
        /// A wing section's state in flight, carried with its lift and drag parameters: where it
        /// sits on the aircraft and how the air meets it, its shape, its control surface's angle,
        /// the multipliers and angle its lift and drag are taken at, and its last lift force.
        /// </summary>
        public Vector3 Position { get; set; }
        public Vector3 FluidVelocityVector { get; set; }
        public Vector3 LocalVelocityVector { get; set; }
        public float ConstantCoefficient { get; set; }
        public double Twist { get; set; }
        public double Camber { get; set; }
        public double XRotationAngle { get; set; }
        public double YRotationAngle { get; set; }
        public double ZRotationAngle { get; set; }
        public double Thickness { get; set; }
        public double FlapDragCoeficient { get; set; }
        public double ControlSurfaceAngle { get; set; }
        public double LiftMultiplier { get; set; }
        public float Multiplier { get; set; }
        public bool Enabled { get; set; }
        public float Angle { get; set; }
        public float LiftForce { get; set; }

        LiftTableInterpolator liftInterpolator;

        /// <summary>
        /// The lift coefficient at an angle of attack in degrees, read from the table, which holds
        /// a value for each whole degree from -90 to 90.
        /// </summary>
        internal double GetLiftCoefficient(double angle)
        {
            liftInterpolator ??= new LiftTableInterpolator(X, Y);
            return liftInterpolator.GetValue(angle);
        }

        /// <summary>
        /// A copy that shares the tables.
        /// </summary>
        public PartLiftParameters Clone()
        {
            return (PartLiftParameters)MemberwiseClone();
        }

        /// <summary>
        /// A copy taken at the angle of attack.
        /// </summary>
        public PartLiftParameters Interpolate(float angle)
        {
            PartLiftParameters parameters = Clone();
            parameters.Angle = angle;
            return parameters;
        }

        /// <summary>
        /// A copy amount of the way from these parameters to other (0 these, 1 other) in angle and
        /// lift force, with table's lift table.
        /// </summary>
        public PartLiftParameters Interpolate(PartLiftParameters other, float amount, PartLiftParameters table)
        {
            PartLiftParameters parameters = Clone();
            parameters.Angle = MathHelper.Lerp(Angle, other.Angle, amount);
            parameters.LiftForce = MathHelper.Lerp(LiftForce, other.LiftForce, amount);
            parameters.X = table.X;
            parameters.Y = table.Y;
            parameters.liftInterpolator = table.liftInterpolator;
            return parameters;
        }
    }
}
