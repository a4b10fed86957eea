/*
 * Downloads a profile picture for an md5String argument, keeping its own availability flag,
 * filename and StringBuilder per instance. It has a handler whose signature matches WebClient's
 * OpenReadCompleted event.
 */
using System.Collections.Concurrent;
using System.Runtime.Serialization.Json;
using System.Net;
using System.Text;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public class ProfilePictureDownloader
    {
        #region Private Variables

        private bool m_bAvailable;
        private StringBuilder str;
        private string m_szFilename;

        #endregion

        #region Public Properties

        public bool Available { set { } }

        public string Filename { set { } }

        #endregion


        #region Public Methods

        /// <summary>
        /// Download is async void, so a caller gets no Task to await and cannot tell from the call
        /// itself when it finishes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async void Download(string md5String)
        {
        }
        #endregion

        #region Private Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadFileCompleted(object sender, OpenReadCompletedEventArgs e)
        {
        }
        #endregion
    }
}
