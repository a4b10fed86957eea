namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// WeatherFlightRule
	/// </summary>
	public enum WeatherFlightRule
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Visual Flight Rules
		/// </summary>
		VFR = 1,

		/// <summary>
		/// Marginal Visual Flight Rules
		/// </summary>
		MVFR = 2,

		/// <summary>
		/// Instrument Flight Rules
		/// </summary>
		IFR = 3
	}
}
