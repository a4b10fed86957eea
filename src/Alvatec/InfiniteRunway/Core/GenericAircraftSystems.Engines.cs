using System.Linq;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// What an engine's start works with: the starter, the fuel valve and the ground power receptacle.
    /// </summary>
    public partial class GenericAircraftSystems
    {
        public StarterSystem StarterSystem { get; } = new StarterSystem();

        public FuelSystem FuelSystems { get; } = new FuelSystem();

        public ReceptacleSystem ReceptacleSystem { get; } = new ReceptacleSystem();

        /// <summary>
        /// Without ground power and with no engine running, only the battery gives power.
        /// </summary>
        public bool RunningOnBattery => !ReceptacleSystem.Extended && !engines.Any(e => e.EngineState == EngineState.Running);
    }

    /// <summary>
    /// The starter turns the engine it is engaged on for its duration.
    /// </summary>
    public class StarterSystem
    {
        float time;

        public float Duration { get; set; }

        public IAircraftEngine Engine { get; private set; }

        public bool Engaged => Engine != null;

        public void Engage(IAircraftEngine engine)
        {
            Engine = engine;
            time = 0;
        }

        public void Disengage()
        {
            Engine = null;
        }

        public void Update(float dt)
        {
            time += dt;
            if (Engaged && time >= Duration)
                Disengage();
        }
    }

    public class FuelSystem
    {
        public float FuelValve { get; set; }
    }

    /// <summary>
    /// The ground power receptacle, extended while an engine starts.
    /// </summary>
    public class ReceptacleSystem
    {
        public bool Extended { get; private set; }

        public void SetReceptacleExtended(bool extended)
        {
            Extended = extended;
        }
    }
}
