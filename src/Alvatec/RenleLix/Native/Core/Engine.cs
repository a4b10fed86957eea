using Alvatec.InfiniteRunway.Core;

namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// An engine as the flight model sees it; an engine the aircraft does not have flows nothing.
    /// </summary>
    public class Engine
    {
        private readonly IAircraftEngine engine;

        public Engine(IAircraftEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Fuel flow in kg/s (the engine's own is in kg/h).
        /// </summary>
        public double FuelFlow
        {
            get { return engine == null ? 0 : engine.FuelFlow / 3600.0; }
        }
    }
}
