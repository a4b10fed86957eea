/*
 * A camera type built only through CameraBase's parameterless constructor.
 */
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    public class NoRenderCamera : CameraBase
    {
        public NoRenderCamera()
            : base()
        {
        }
    }
}
