using Alvatec.Physics.BEPU;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The player's aircraft and the physics it flies in.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public const float PhysicsTimeStep = 1 / 60f;

        public UserAircraft Aircraft { get; private set; }

        /// <summary>
        /// The aircraft the cameras and instruments follow.
        /// </summary>
        public AircraftBase CurrentAircraft => Aircraft;

        public BEPUPhysicsEngine PhysicsEngine { get; private set; }

        partial void InitializeAircraft()
        {
            PhysicsEngine = new BEPUPhysicsEngine { TimeStep = PhysicsTimeStep };
            Aircraft = new UserAircraft(true);
        }

        partial void UpdateAircraft(float dt)
        {
            PhysicsEngine.Update(dt);
            Aircraft.Update(dt);
        }
    }
}
