namespace Alvatec.Framework.Networking
{
	/// <summary>
	/// The last log the game sends on: its diagnostics ID and whether a detailed log follows.
	/// </summary>
	public class ClientLog
	{
		public bool detail;
		public string diagnosticsID;
	}
}
