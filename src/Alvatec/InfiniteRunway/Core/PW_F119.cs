/*
 * An engine type that takes all its behaviour from GenericAdvancedJetEngine; its Update only calls
 * the base class.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public class PW_F119 : GenericAdvancedJetEngine
    {
        private bool isLeft = false;

        public PW_F119(IAircraftSystems aircraftSystems, EngineDefinition definition) : base(aircraftSystems, definition)
        {
        }

        public override void Update(float dt)
        {
            base.Update(dt);
        }
    }
}
