namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The live replay page as the game page holds it. Its timeline, message log and cameras are in
	/// 004 LiveReplayPage.cs, which isn't built yet (it takes this declaration's place when it is);
	/// nothing creates the page until then.
	/// </summary>
	public partial class LiveReplayPage : Grid
	{
	}
}
