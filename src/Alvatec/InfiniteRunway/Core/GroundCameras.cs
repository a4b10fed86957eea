using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The cameras that watch the aircraft from outside it: one following 30 m behind and 5 m
    /// above it, looking down at it, one set down ahead of it that it flies by, a spotter's, and
    /// the views down from above the earth and from space.
    /// </summary>
    public class GroundCameras : CameraContainer
    {
        public GroundCameras()
        {
            Name = "Ground";
            Index = 1;
            AddCamera(new OnboardSubCamera(new AircraftCameraDefinition { CameraName = "Follow", Position = new Vector3(0, 5, 30), AngleX = -(float)System.Math.Atan2(5, 30) }));
            AddCamera(new FixedCamera1("Flyby", new Vector3D(30, 5, -300)));
            AddCamera(new SpottingCamera());
            AddCamera(new EarthCamera());
            AddCamera(new SpaceCamera());
        }
    }
}
