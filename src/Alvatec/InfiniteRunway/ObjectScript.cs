/*
 * Base class for per-object scripts. Update takes a time step and Render draws, and both do
 * nothing unless a subclass overrides them.
 */
namespace Alvatec.InfiniteRunway
{
    public class ObjectScript
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Update(float dt)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Render()
        {
        }
    }
}
