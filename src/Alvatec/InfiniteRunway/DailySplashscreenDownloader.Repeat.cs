/*
 * Holds an availability flag and a filename for a daily splash screen in static fields, so every
 * caller sees the same state. It offers static entry points to download and delete the file, and a
 * handler whose signature matches WebClient's OpenReadCompleted event.
 */
using System.Collections.Concurrent;
using System.Runtime.Serialization.Json;
using System.Net;

namespace Alvatec.InfiniteRunway
{
    public static class DailySplashscreenDownloader
    {
        #region Private Variables

        private static bool m_bAvailable;
        private static string m_szFilename;

        #endregion

        #region Public Properties

        public static bool Available { set { } }

        public static string Filename { set { } }

        #endregion


        #region Public Methods

        public async static void DownloadFile()
        {
        }


        public static void DeleteFile()
        {
        }

        #endregion

        #region Private Methods

        static void DownloadFileCompleted(object sender, OpenReadCompletedEventArgs e)
        {
        }
        #endregion
    }
}
