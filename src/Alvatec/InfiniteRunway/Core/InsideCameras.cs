namespace Alvatec.InfiniteRunway.Core
{
	/// <summary>
	/// Represents a collection of cameras located inside the aircraft cabin.
	/// </summary>
	public class InsideCameras : CameraContainer
	{
		public InsideCameras()
		{
			Name = "Inside";
			AddCamera(new HUDCockpitCamera());
		}
	}
}
