/*
 * Minimal aircraft contract: a readable State, a timed Update(dt) and Destroy.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IAircraft
    {
        AircraftState State { get; }

        void Update(float dt);

        void Destroy();
    }
}
