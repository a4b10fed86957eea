// Stand-in for BEPUphysics' Vehicle and Wheel: the vehicle's body, its wheels and the wheel settings the callers set.
using System.Collections.Generic;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Vehicle
{
    public class Vehicle : ISpaceObject
    {
        public Entity Body { get; }
        public List<Wheel> Wheels { get; } = new List<Wheel>();

        public Space Space
        {
            get => Body.Space;
            set => Body.Space = value;
        }

        public Vehicle(Entity body)
        {
            Body = body;
            body.Wheels = Wheels;
        }

        public void AddWheel(Wheel wheel)
        {
            Wheels.Add(wheel);
        }
    }

    public class WheelSuspension
    {
        public float StiffnessConstant { get; set; }
        public float DampingConstant { get; set; }
        public float RestLength { get; set; }
    }

    public class WheelSlidingFriction
    {
        public float DynamicCoefficient { get; set; }
    }

    public class WheelBrake
    {
        public bool IsBraking { get; set; }
        public float RollingFrictionCoefficient { get; set; } = 0.02f;
    }

    public class WheelShape
    {
        /// <summary>
        /// Radians about the body's up axis; positive turns the rolling direction to the left.
        /// </summary>
        public float SteeringAngle { get; set; }
    }

    /// <summary>
    /// A wheel hangs RestLength below its attachment point along the body's down axis; its lowest
    /// point is Radius below that. It has support while that point is on the ground.
    /// </summary>
    public class Wheel
    {
        public WheelSuspension Suspension { get; } = new WheelSuspension();
        public WheelSlidingFriction SlidingFriction { get; } = new WheelSlidingFriction();
        public WheelBrake Brake { get; } = new WheelBrake();
        public WheelShape Shape { get; } = new WheelShape();
        public Vector3 LocalAttachmentPoint { get; }
        public float Radius { get; }
        public bool HasSupport { get; internal set; }

        public Wheel(Vector3 localAttachmentPoint, float radius)
        {
            LocalAttachmentPoint = localAttachmentPoint;
            Radius = radius;
        }

        internal Vector3 LocalContactPoint => LocalAttachmentPoint - new Vector3(0f, Suspension.RestLength + Radius, 0f);
    }
}
