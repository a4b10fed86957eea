using System;
using Alvatec.Framework;
using System.IO;
using System.Net;
using Alvatec.InfiniteRunway.Cloud;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
	public static class DailySplashscreenDownloader
	{

        /// <summary>
        /// Gibt an ob das Splashscreen Bild verfügbar ist
        /// </summary>
        public static bool Available { get; set; } = false;

        /// <summary>
        /// Startet den Download der Datei
        /// </summary>
        public async static void DownloadFile()
        {
			// The download finishes after this method returns, so its errors arrive through
			// e.Error rather than this catch.
			try
			{
				// ApplicationSetting auslesen

				GlobalConfiguration globalConfiguration = InfiniteRunwayGame.Instance.GlobalConfiguration;

				// Dateipfad setzen
				Filename = FileSystem.AppDataRoot + "DailySplashscreen.jpg";

				// URL auslesen und Datei runterladen
				if (globalConfiguration != null && globalConfiguration.Configuration != null && globalConfiguration.Configuration.Any())
					{
					string pictureUrl = string.Empty;
					pictureUrl = globalConfiguration.GetValue("SplashScreenURL");

                
	                // An empty or missing setting starts no download and leaves Available
	                // unchanged.
	                if (!string.IsNullOrEmpty(pictureUrl))
						{
	                    // Neuer Download notwendig?
	                    if (!string.IsNullOrEmpty(ApplicationSettings.Instance.LastSplashScreenUrl) && pictureUrl == ApplicationSettings.Instance.LastSplashScreenUrl && FileSystem.FileExists(Filename))
	                    {
	                        // Bild bereits in den Appdaten vorhanden.
	                        Available = true;
	                    }
	                    else
	                    {
	                        // Nur downloaden wenn die URL sich geändert hat ODER  das downgeladene Foto einen fehler hatte, file not found , access denied etc
	                        ApplicationSettings.Instance.LastSplashScreenUrl = pictureUrl;
	                        // Available stays false until the completion handler has written the
	                        // file. The URL is saved before the download finishes, so a failed
	                        // download leaves no file, and the missing-file check forces a retry
	                        // on the next call.
	                        Available = false;
	                        //Leerzeichen ersetzen
	                        pictureUrl = pictureUrl.Replace(" ", "%20");
	                        WebClient webClient = new WebClient();
	                        webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(DownloadFileCompleted);
	                        webClient.OpenReadAsync(new Uri(pictureUrl));
	                    }
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Löscht die Daily Splashscreen Datei
		/// </summary>
		public static void DeleteFile()
        {
			try
            {
				Available = false;
				Filename = FileSystem.AppDataRoot + "DailySplashscreen.jpg";
				if (FileSystem.FileExists(Filename))
					FileSystem.DeleteFile(Filename);
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Fertiger Datei Downlaod
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		static void DownloadFileCompleted(object sender, OpenReadCompletedEventArgs e)
        {
			Action completed = e.UserState as Action;
			try
			{
				// On error nothing is written and Available stays false.
				if (e.Error == null)
				{
					// Datei speichern
					Stream stream = FileSystem.CreateFile(Filename);
					// Writes to the path in Filename at completion time, which must match the path
					// built in DownloadFile and DeleteFile.
					e.Result.CopyTo(stream);

					stream.Dispose();
					Available = true;
				}

				if (completed != null)
					completed();

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Null until DownloadFile or DeleteFile sets it.
		/// </summary>
		public static string Filename { get; set; }
	}
}
