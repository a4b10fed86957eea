/*
 * Downloads a URL on a thread-pool task only when the server's Last-Modified header is newer than
 * a reference date, and reports the outcome through a callback instead of returning. A reference
 * of DateTime.MinValue forces the download. The first overload writes to a local file and stamps
 * it with the server time. The second hands back the bytes with that time. Any exception,
 * including a five-second HEAD timeout or an unparsable header, is reported as false rather than
 * thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;
using System.Threading;
using System.Globalization;

namespace Alvatec.Framework
{
    public class FileDownloader
    {
        public static void DownloadFileAsync(string url, DateTime referenceDate, string localFile, Action< bool> result)
        {
            // The callback runs on the pool thread, not on the caller's thread.
            Task.Run(delegate {
                try {
                    // Stays at the current UTC time when no HEAD request is made, so an
                    // unconditional download is stamped with the download time.
                    DateTime newTimeStamp = DateTime.UtcNow;
                    if (referenceDate != DateTime.MinValue) {
                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        webRequest.Timeout = 5000;
                        webRequest.Method = "HEAD";
                        using (var webResponse = (HttpWebResponse)webRequest.GetResponse()) {
                            var lastModified = webResponse.GetResponseHeader("Last-Modified");
                            // Expects the RFC 1123 form ending in a literal GMT. Any other form
                            // throws, which ends in result(false).
                            newTimeStamp = DateTime.ParseExact(lastModified, "ddd, dd MMM yyyy HH:mm:ss 'GMT'K", CultureInfo.InvariantCulture);
                        }
                    }
                    if (referenceDate == DateTime.MinValue ||  newTimeStamp > referenceDate) {
                        // download the modified file
                        using (WebClient client = new WebClient()) {
                            client.DownloadFile(url, localFile);
                        }
                        FileSystem.SetLastModificationTime(localFile, newTimeStamp);
                        result(true);                                  
                        return;
                    }
                    result(false);
                } catch (Exception) {
                    result(false);
                }
            });
        }

        public static void DownloadFileAsync(string url, DateTime referenceDate, Action<bool, byte[], DateTime > result)
        {
            Task.Run(delegate {
                try {
                    // Unlike the file overload, the HEAD request is made even for
                    // DateTime.MinValue, so a missing or odd header fails the download.
                    var webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Timeout = 5000;
                    webRequest.Method = "HEAD";
                    DateTime newTimeStamp;
                    using (var webResponse = (HttpWebResponse)webRequest.GetResponse()) {
                        var lastModified = webResponse.GetResponseHeader("Last-Modified");
                        newTimeStamp = DateTime.ParseExact(lastModified, "ddd, dd MMM yyyy HH:mm:ss 'GMT'K", CultureInfo.InvariantCulture);
                    }
                    if (newTimeStamp > referenceDate ||  referenceDate == DateTime.MinValue) {
                        using (WebClient client = new WebClient()) {
                            byte[] data = client.DownloadData(url);
                            result(true, data, newTimeStamp);
                            return;
                        }
                    }                    
                    // Not newer: the reference date is passed back unchanged, and the data is
                    // null.
                    result(false, null, referenceDate);                    
                } catch (Exception) {
                    result(false, null, referenceDate);
                }
            });
        }
    }
}
