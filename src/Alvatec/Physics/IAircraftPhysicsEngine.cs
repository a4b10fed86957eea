/*
 * Physics engine contract that adds creation of aircraft physics objects.
 */
namespace Alvatec.Physics
{
    public interface IAircraftPhysicsEngine : IPhysicsEngine
    {
        IAircraftPhysics CreateAircraft();
    }
}
