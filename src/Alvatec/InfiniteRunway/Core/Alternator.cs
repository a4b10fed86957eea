/*
 * An electrical subsystem that belongs to an engine. It takes its on/off state, voltage, current
 * and load from ElectricalPoweredSubSystem, and its power hooks forward to that base, which calls
 * them whenever IsOn changes.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public class Alternator : ElectricalPoweredSubSystem
    {
        IAircraftEngine _engine;

        /// <summary>
        /// The systems object goes up to AircraftSubSystemsBase, where the AircraftSystems property
        /// exposes it.
        /// </summary>
        public Alternator(IAircraftSystems aircraftSystems)
            : base(aircraftSystems)
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Properties                                                     ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Gets or sets the engine this alternator is on.
        /// </summary>
        private IAircraftEngine Engine
        {
            get { return _engine; }
            set { _engine = value; }
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Overrides                                                      ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public override void OnPowerOn()
        {
            // The base IsOn setter calls this only when IsOn turns from false to true; assigning
            // true again calls nothing.
            base.OnPowerOn();
        }

        public override void OnPowerOff()
        {
            base.OnPowerOff();
        }
    }
}
