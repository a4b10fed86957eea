/*
 * How the camera rotates: around an object, which is 0 and the default, or in place.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum CameraRotationType
    {
        RotatingAroundObject,
        RotatingInPlace,
    }
}
