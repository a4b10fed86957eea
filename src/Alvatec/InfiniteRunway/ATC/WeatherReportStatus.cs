using System.ComponentModel.DataAnnotations.Schema;

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// WeatherReportStatus
	/// </summary>
    public enum WeatherReportStatus
    {
		/// <summary>
		/// Unknown
		/// </summary>
        Unknown,

		/// <summary>
		/// Downloading
		/// </summary>
        Downloading,

		/// <summary>
		/// Unavailable
		/// </summary>
        Unavailable,

		/// <summary>
		/// Available
		/// </summary>
        Available
    }
}
