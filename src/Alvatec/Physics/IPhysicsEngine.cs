/*
 * Physics engine contract: initialize, step by elapsed time, set gravity, time step.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.Physics
{
    public interface IPhysicsEngine
    {
        bool Initialize();

        void Update(float dt);

        void SetGravity(Vector3 vector3);

        float TimeStep { get; set; }
    }
}
