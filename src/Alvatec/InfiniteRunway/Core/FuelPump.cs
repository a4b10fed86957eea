/*
 * An electrically powered fuel pump built on ElectricalPoweredSubSystem. Its power hooks and
 * per-frame Update pass straight to the base, so it behaves as the base class does.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public class FuelPump : ElectricalPoweredSubSystem
    {
        /// <summary>
        /// Typed as the concrete PistonEngine class, whereas Alternator holds an IAircraftEngine.
        /// </summary>
        PistonEngine _engine;

        public FuelPump(IAircraftSystems aircraftSystems)
            : base(aircraftSystems)
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Properties                                                     ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Gets or sets the engine this fuel pump is on.
        /// </summary>
        PistonEngine Engine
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
            // Runs from the inherited IsOn setter when IsOn turns true; the base hook is empty.
            base.OnPowerOn();
        }

        public override void OnPowerOff()
        {
            base.OnPowerOff();
        }

        public override void Update(float dt)
        {
            // The base Update adds nothing beyond AircraftSubSystemsBase.
            base.Update(dt);
        }
    }
}
