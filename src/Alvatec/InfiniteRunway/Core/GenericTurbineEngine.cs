/*
 * A turbine engine type that only forwards its constructor arguments to GenericJetEngine.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public class GenericTurbineEngine : GenericJetEngine
    {
        public GenericTurbineEngine(IAircraftSystems aircraftSystems, EngineDefinition definition) : base(aircraftSystems, definition)
        {
        }
    }
}
