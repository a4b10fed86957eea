/*
 * Lists replays from the local folder only. GetFiles turns every recording file there into an
 * entry through ReplayFileEntry.FromRecording and hands the array to the callback within the call.
 * ShareAction reports no success and no entries.
 */
using System;
using System.IO;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Replays: the ones in the replay folder; the cloud server keeps and shares none.
    /// </summary>
    public partial class RenleLixCloudService
    {
        public void GetFiles(string folder, bool includeLocal, Action<ReplayFileEntry[]> completed)
        {
            // The callback runs synchronously; it gets an empty array when includeLocal is false
            // or the folder does not exist.
            completed(includeLocal && Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*" + ReplayFileEntry.FlightRecordingExtension).Select(ReplayFileEntry.FromRecording).ToArray()
                : new ReplayFileEntry[0]);
        }

        public void ShareAction(string ids, bool makePrivate, string comment, Action<bool, ReplayFileEntry[]> completed, Action cancelled, Action<object, string> failed)
        {
            completed(false, null);
        }

        public void UploadFilesAsync(string folder, string[] files)
        {
        }

        public void DefaultErrorCallback(object request, string message)
        {
            // Errors are shown to the user as a modal alert with the given message.
            ModalAlert.Show(message);
        }
    }
}
