using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The cameras that watch the aircraft from outside it.
    /// </summary>
    public class GroundCameras : CameraContainer
    {
        public GroundCameras()
        {
            Name = "Ground";
            Index = 1;
            AddCamera(new FixedCamera1("Chase", new Vector3D(0, 5, 30)));
            AddCamera(new FixedCamera1("Flyby", new Vector3D(30, 5, -300)));
        }
    }
}
