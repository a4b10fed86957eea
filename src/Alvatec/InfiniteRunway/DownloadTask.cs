/*
 * Records one package download: its URL and temporary file, progress as a percentage and byte
 * counts, a status, the owning package, and a file length and AutoResetEvent that only this
 * assembly may set.
 */
using System.Threading;

namespace Alvatec.InfiniteRunway
{
	public class DownloadTask
	{
		public string Url
		{
			get;
			set;
		}
		public string TempFilename
		{
			get;
			set;
		}
		public int Percentage
		{
			get;
			set;
		}
		public long TotalBytesToReceive
		{
			get;
			set;
		}
		public long BytesReceived
		{
			get;
			set;
		}
		public PackageStatus Status
		{
			get;
			set;
		}
		public Package Package
		{
			get;
			set;
		}
		public long FileLength
		{
			get;
			internal set;
		}
		public AutoResetEvent EventSet
		{
			get;
			internal set;
		}
	}
}
