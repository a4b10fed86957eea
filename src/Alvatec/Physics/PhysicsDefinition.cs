using System.Collections.Generic;

namespace Alvatec.Physics
{
    /// <summary>
    /// The physics view of an aircraft configuration: its wheels and weight points as lists the
    /// physics may extend, and the gravity it flies in (m/s², negative is down).
    /// </summary>
    public class PhysicsDefinition
    {
        public List<WheelDefinition> Wheels { get; }
        public List<WeightPointDefinition> WeightPoints { get; }
        public double Gravity { get; set; } = -9.81;

        public PhysicsDefinition(WheelDefinition[] wheels, WeightPointDefinition[] weightPoints)
        {
            Wheels = new List<WheelDefinition>(wheels ?? new WheelDefinition[0]);
            WeightPoints = new List<WeightPointDefinition>(weightPoints ?? new WeightPointDefinition[0]);
        }
    }
}
