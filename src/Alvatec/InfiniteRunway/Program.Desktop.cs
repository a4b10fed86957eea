namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// The desktop start: the game runs in a window until it exits.
	/// </summary>
	public static class Program
	{
		static void Main(string[] args)
		{
			using (var game = new InfiniteRunwayGame())
			{
				// Closing the window ends the flight flown in it: its session and its recording.
				game.Exiting += (sender, e) => RenleLixAPI.Instance.EndFlight();
				game.Run();
			}
		}
	}
}
