/*
 * Names a package's download and install states; zero is Downloadable.
 */
namespace Alvatec.InfiniteRunway.Utils
{
	public enum PackageStatus
	{
		Downloadable = 0,
		Downloading = 1,
		Downloaded = 2,
		DownloadPending = 3,
		Installing = 4,
	}
}
