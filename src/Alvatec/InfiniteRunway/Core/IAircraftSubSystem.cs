/*
 * A subsystem with a settable link to its IAircraftSystems, advanced through Update(dt).
 */
namespace Alvatec.InfiniteRunway.Core
{
    public interface IAircraftSubSystem
    {
        IAircraftSystems AircraftSystems { get; set; }

        void Update(float dt);
    }
}
