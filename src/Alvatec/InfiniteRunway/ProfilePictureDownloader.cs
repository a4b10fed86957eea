using System;
using System.IO;
using System.Net;
using System.Text;

using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway
{
	public class ProfilePictureDownloader
	{
		private StringBuilder str;

		public bool Available { get; set; }

		public ProfilePictureDownloader()
		{
			str = new StringBuilder();
		}

		public async void Download (string md5String)
		{
			try
			{
				// The file path is built before the empty check, so Filename is set even when no
				// download happens; the shared builder is cleared before each use.
				Filename = str.Clear ().Append(Framework.FileSystem.AppDataRoot).Append("User_").Append(md5String).ToString();

				if (!string.IsNullOrEmpty(md5String))
				{
					var fileUri = str.Clear ().Append ("https://www.gravatar.com/avatar/").Append (md5String).ToString ();

					if (!string.IsNullOrEmpty(fileUri))
					{
						// An existing copy is reused without contacting the service.
						if (Framework.FileSystem.FileExists (Filename))
						{
							Available = true;
						}
						else
						{
							Available = false;

							fileUri = fileUri.Replace (" ", "%20");

							var wc = new WebClient ();

							// The target path is passed as user state, so a second Download before
							// completion does not redirect the write.
							wc.OpenReadCompleted += DownloadFileCompleted;
							wc.OpenReadAsync (new Uri (fileUri), Filename);
						}
					}
				}
			}
			catch
			{
			}
		}

		private void DownloadFileCompleted (object sender, OpenReadCompletedEventArgs e)
		{
			// OpenReadAsync is called with the target path as user state, so this callback is null here.
			var finishedCallback = e.UserState as System.Action;
			var target = e.UserState as string ?? Filename;

			try
			{
				if (e.Error == null)
				{
					var buffer = new MemoryStream ();
					e.Result.CopyTo (buffer);
					var stream = Framework.FileSystem.CreateFile (target);
					buffer.WriteTo (stream);
					stream.Dispose ();

					Available = true;
				}

				if (finishedCallback != null) 
				{
					finishedCallback ();
				}
			}
			catch
			{
			}
		}

		public string Filename { get; set; }
	}
}
