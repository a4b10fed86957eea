/*
 * Package states; Downloadable is 0, and DownloadPending (3) is declared after Downloaded (2).
 */
namespace Alvatec.InfiniteRunway {
	public enum PackageStatus {
		Downloadable, 
		Downloading, 
		Downloaded,
		DownloadPending,
		Installing,
		Failed
	}
}
