namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The controller's page as the game page holds it. Its tabs, job board and camera are in
	/// AirTrafficControllerPage.cs, which isn't built yet; nothing creates the page until then.
	/// </summary>
	partial class AirTrafficControllerPage : Grid
	{
	}
}
