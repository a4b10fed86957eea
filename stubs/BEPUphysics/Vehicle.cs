// Stand-in for BEPUphysics' Vehicle and Wheel: the vehicle's body and the wheel settings the callers set.
using BEPUphysics.Entities;

namespace BEPUphysics.Vehicle
{
    public class Vehicle : ISpaceObject
    {
        public Entity Body { get; }

        public Space Space
        {
            get => Body.Space;
            set => Body.Space = value;
        }

        public Vehicle(Entity body)
        {
            Body = body;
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
    }

    public class WheelShape
    {
        public float SteeringAngle { get; set; }
    }

    public class Wheel
    {
        public WheelSuspension Suspension { get; } = new WheelSuspension();
        public WheelSlidingFriction SlidingFriction { get; } = new WheelSlidingFriction();
        public WheelBrake Brake { get; } = new WheelBrake();
        public WheelShape Shape { get; } = new WheelShape();
    }
}
