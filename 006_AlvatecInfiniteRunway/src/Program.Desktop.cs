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
				game.Run();
		}
	}
}
