using Alvatec.Physics.BEPU;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The player's aircraft and the physics it flies in. The aircraft exists during a flight: the
    /// flight's start makes it (its body from the physics engine, then Initialize from the data
    /// model, placed at the start location). Each frame the aircraft updates, then the physics
    /// steps.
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
            PhysicsEngine.Initialize();
        }

        partial void UpdateAircraft(float dt)
        {
            if (Aircraft == null)
                return;
            Aircraft.Update(dt);
            PhysicsEngine.Update(dt);
        }
    }
}
