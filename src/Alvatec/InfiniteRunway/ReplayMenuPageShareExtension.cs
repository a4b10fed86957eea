/*
 * Exports and imports replay files on iOS. For export, ShareSelectedButton_ButtonClicked encrypts
 * the selected row into an "enhanced-" copy beside the original and records its path in
 * sharedFile. It then calls ShareFileInternal, which offers Cancel, Save File or Google Drive, and
 * TerminateAsyncShare deletes the copy on cancel or after a save. For import, ImportFileFromUrl
 * and ImportFile(Stream) both end in ImportFile(string). It refuses names of recordings in
 * progress, identical .rpl files, tagged names that contain an untagged log file's name, and other
 * extensions, then decrypts through MultiReplayEncrypter and, for copied sources, removes the
 * source from the import log and deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using ModalAlert;
using Foundation;
using Alvatec.InfiniteRunway;
using UIKit;
using System.Threading.Tasks;
using Google.SignIn;
using System.IO.Compression;
using Alvatec.Framework.Component.Ifc;

namespace Alvatec.InfiniteRunway
{
    partial class ReplayMenuPage
    {
        /// <summary>
        /// Path of the encrypted copy from the latest share. TerminateAsyncShare deletes the file
        /// but leaves this field set; File.Delete does not throw when the file is already gone.
        /// </summary>
        string sharedFile;

        /// <summary>
        /// Encrypts the selected replay into a separate copy, then hands off to ShareFileInternal.
        /// Any encryption failure shows an alert, calls LoginTerminated(false) and returns without
        /// showing the export choices.
        /// </summary>
        void ShareSelectedButton_ButtonClicked(object sender, EventArgs e)
        {
            // Set before encryption; both failure paths end the login flow, but this flag stays
            // set.
            this.awaitingAuthentication = true;

            // Assumes a selected row. SelectedIndex -1 would throw when indexing files.
            var idx = this.replayFilesDataGrid.SelectedIndex;
            var fileEntry = this.files[idx];
            var filePath = fileEntry.FilePath;
            
            // The file name is used only to build the copy's name, and DisplayInfo becomes the
            // remarks embedded by Encrypt.
            var filename = fileEntry.FilePathName;
            var directory = Path.GetDirectoryName(filePath);
            var remarks = fileEntry.DisplayInfo;
            // For example, "x.replay" in dir gives "dir/enhanced-x.rpl", assuming the constants
            // are ".replay" and ".rpl". Stored so TerminateAsyncShare can delete it.
            var encryptedFile = directory + "/enhanced-" + filename.Replace(ReplayFileCore.DOT_REPLAY_FILE_EXTENSION, ReplayFileCore.DOT_RPL_FILE_EXTENSION);
            this.sharedFile = encryptedFile;
            try
            {
                // Only a return of 1 counts as success. Pipe characters are stripped from the
                // remarks before they are passed in.
                if (MultiReplayEncrypter.Encrypt(filePath, encryptedFile, remarks.Replace("|", "")) == 1)
                {
                }
                else
                {
                    ModalAlert.AlertUtil.ShowAlertWithMultipleButtons(
                        "Error",
                        $"The file could not be encrypted."
                        + " This usually happens because the file exceeds the required length. "
                        + "If this problem persists, encode this file manually with IF Utility before sharing.",
                        ModalAlert.AlertButton.FromResource("Okay", (buttonArgs) =>
                        {
                        }));
                    // Ends the login flow as unsuccessful. The copy path is already stored in
                    // sharedFile at this point.
                    this.loginComponent.LoginTerminated(false);
                    return;
                }
            }
            catch(Exception ex)
            {
                // The exception text is appended after a blank line so the user sees the cause.
                ModalAlert.AlertUtil.ShowAlertWithMultipleButtons(
                    "Error",
                    $"Something went wrong sharing this file."
                    + " This is a bug that has been logged."
                    + "\n\n" + ex.Message,
                    ModalAlert.AlertButton.FromResource("Okay", (buttonArgs) =>
                    {
                    }));
                this.loginComponent.LoginTerminated(false);
                return;
            }

            // Reached only after Encrypt returned 1, because both failure paths return first.
            this.ShareFileInternal();
        }

        /// <summary>
        /// Runs on cancel and after a completed export. It deletes the temporary encrypted copy.
        /// </summary>
        void TerminateAsyncShare()
        {
            // Clears the flag that ShareSelectedButton_ButtonClicked set at the start of the
            // share.
            this.awaitingAuthentication = false;
            // The guard skips the delete when no share has recorded a copy yet.
            if (!string.IsNullOrWhiteSpace(this.sharedFile))
            {
                File.Delete(this.sharedFile);
            }
        }

        /// <summary>
        /// Shows the export choice alert for the selected row. Each choice works with the copy
        /// recorded in sharedFile through TerminateAsyncShare.
        /// </summary>
        public void ShareFileInternal()
        {
            // The alert is built on the main thread. The entry is read from the current selection
            // when the block runs.
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                UIAlertView alertView = null;
                // The entry is read once here. SaveFile and PrepareForGoogleDrive receive this
                // same entry even if the selection changes while an alert is open.
                var entry = this.files[this.replayFilesDataGrid.SelectedIndex];
                // onCancel is reused as the only button of the Processing alerts, so cancelling
                // during processing also deletes the copy.
                var onCancel = AlertButton.FromResource(
                    "SystemCancel",
                    (buttonArgs) => this.TerminateAsyncShare()
                );
                var onSaveFile = AlertButton.FromResource(
                    "Save File",
                    (buttonArgs) =>
                    {
                        // Shared by the direct path and the notice's OK button, so both dismiss
                        // the choice alert and run the same save.
                        Action doSave = () =>
                        {
                            // alertView is assigned after these buttons are built, but before any
                            // button can be clicked.
                            alertView.Dismiss(false);

                            var alert = AlertUtil.ShowAlertWithMultipleButtons(
                                null,
                                "Processing export...",
                                onCancel
                            );
                            
                            // On completion the copy is deleted first, then the success alert is
                            // shown.
                            this.SaveFile(entry, () =>
                            {
                                this.TerminateAsyncShare();
                                AlertUtil.ShowAlertWithMultipleButtons(
                                    null,
                                    "Replay successfully saved!",
                                    AlertButton.FromResource("Okay")
                                );
                            });
                        };
                        // The notice is skipped once the preference flag has been set through its
                        // OK button.
                        if (Common.PreferencesOptions.Current.HasFlag(Common.Preferences.ReplayExportNoticeUnderstood))
                        {
                            doSave();
                        }
                        else
                        {
                            // Shown only while the flag is unset. Its Cancel button carries no
                            // action of its own.
                            AlertUtil.ShowAlertWithMultipleButtons(
                                "Replay Share Notice",
                                $"Your file(s) have been prepared for export and can be accessed in the Files.\n\n"
                                + $"Choosing the location Infinite Runway > Share and clicking Save will allow you to share this file through Drive, Mail, or any other sharing method of your choice.\n\n"
                                + $"Do NOT choose a From My iPhone / From My iPad location to save, otherwise these files will not be able to be shared as this folder is protected at the system level.\n\n"
                                + $"After saving, this alert will not be shown again until the next time you use the export functionality.",
                                null,
                                AlertButton.FromResource("Cancel"),
                                AlertButton.FromResource(
                                    "OK",
                                    OSHelper.ConfirmationTone,
                                    (args) =>
                                    {
                                        // The flag is set and saved before doSave runs, so the
                                        // next export goes straight to the save.
                                        Common.PreferencesOptions.Current |= Common.Preferences.ReplayExportNoticeUnderstood;
                                        Common.PreferencesOptions.Save();
                                        doSave();
                                    }
                                )
                            );
                        }
                    }
                );
                // Dismisses the choice alert, shows a Processing alert and passes
                // TerminateAsyncShare to PrepareForGoogleDrive as its callback.
                var onDrive = AlertButton.FromResource(
                    "Google Drive",
                    (buttonArgs) =>
                    {
                        alertView.Dismiss(false);

                        var alert = AlertUtil.ShowAlertWithMultipleButtons(
                            null,
                            "Processing export...",
                            onCancel
                        );
                        
                        this.PrepareForGoogleDrive(entry, this.TerminateAsyncShare);
                    }
                );

                var buttons = new List<AlertButton> { onCancel, onSaveFile, onDrive };
                // The returned view is stored in alertView, which the button handlers above
                // dismiss.
                alertView = AlertUtil.ShowAlertWithMultipleButtons(
                    "Replay Export",
                    "Export replay as...",
                    buttons.ToArray()
                );
            
                // Index 0 is onCancel, the first item in buttons.
                alertView.CancelButtonIndex = 0;
            });
        }

        /// <summary>
        /// Imports a file opened through a URL. A null path returns with no alert.
        /// </summary>
        internal static void ImportFileFromUrl(NSUrl url)
        {
            var path = url.Path;
            if (path == null)
            { 
                return;
            }

            // Paths containing this folder name get extra checks, because the received file may
            // have been named from the sharing text.
            const string kDocumentsOldDirectory = "Documents-old";

            // If this file is inside of Documents-old, it is very likely iOS was messing up again when
            // moving files using UIActivityViewController, so it names the received file by sharing text.
            if (path.Contains(kDocumentsOldDirectory))
            {
                var fileInfo = new FileInfo(path);
                // File names are unique within a directory, so this list holds at most the file
                // itself. The test therefore only checks whether the file's own name carries the
                // enhanced or duplicate tag.
                var foundFiles = new DirectoryInfo(Path.GetDirectoryName(path)).GetFiles().Where(f => f.Name == fileInfo.Name && (f.Name.Contains(ReplayFileEntry.ENHANCED_FILE_EXTENSION) || f.Name.Contains(ReplayFileEntry.DUPLICATE_FILE_EXTENSION))).ToList();
                // A file named from the sharing text carries neither the enhanced nor the duplicate
                // tag, so the listing finds no such file and the import stops with a rename hint.
                if (foundFiles.Count < 1)
                {
                    // The OK button also reports the failed path through Dev.AlertAnError.
                    AlertUtil.ShowAlertWithMultipleButtons(
                        "iOS failed to name the file.",
                        $"Due to the way iOS shares files, the file was not able to be named or identified."
                        + $" Before sharing again, you should go to the Files app, find the file, and edit the name to include"
                        + $" {ReplayFileEntry.ENHANCED_FILE_EXTENSION} or"
                        + $" {ReplayFileEntry.DUPLICATE_FILE_EXTENSION}.",
                        AlertButton.FromResource(
                            "OK",
                            asrg => { Dev.AlertAnError(new Exception($"Couldn't import file '{path}'")); }
                        )
                    );
                    return;
                }

                var fullPath = Path.GetFullPath(path);
                // The result rows are shown as grid data in the alert. For the clipboard, cells
                // are joined with " | " and rows with newlines: rows ["a","b"] and ["c"] give "a |
                // b\nc".
                var result = ShareToDevice.OpenFile(fullPath);
                AlertUtil.ShowAlertWithMultipleButtons(
                    "Information",
                    $"Due to the way iOS shares files, the file was not able to be identified directly."
                    + " In order to help identify this file, the following list have been identified when sharing and should be similar in metadata to this file.",
                    gridData: result,
                    AlertButton.FromResource(
                        "OK",
                        (asrg) => { }
                    ),
                    AlertButton.FromResource(
                        "Copy To Clipboard",
                        (asrg) =>
                        {
                            UIPasteboard.General.String = string.Join("\n", result.Select(a => string.Join(" | ", a)));
                        }
                    )
                );
            }

            // Also reached after the Documents-old information alert, so that path still imports.
            ReplayMenuPage.ImportFile(path);
        }

        /// <summary>
        /// Copies the stream to a temporary file and imports that file without deleting it
        /// afterwards.
        /// </summary>
        internal static void ImportFile(Stream importedFile)
        {
            // All stream imports share one fixed temporary path, so each one overwrites the
            // previous file.
            string tempFile = Path.GetTempPath() + "tempReplay";
            using (FileStream fileStream = File.Create(tempFile))
            {
                // The source is disposed here, so the caller gives up ownership of importedFile.
                importedFile.Flush();
                // Copies from the stream's current position to its end into the new file.
                importedFile.CopyTo(fileStream);
            }
            importedFile.Dispose();
            ImportFileInternal(tempFile);
        }

        private static void ImportFileInternal(string rplFileLocation)
        {
            // FileInfo turns the temporary path into a full path before the import.
            var file = new FileInfo(rplFileLocation);
            // copyFile false keeps the temporary file after import.
            ReplayMenuPage.ImportFile(file.FullName, false);
        }

        /// <summary>
        /// Imports the file into the engine log directory. When copyFile is true, the source file
        /// and its import-log line are removed after a successful decrypt.
        /// </summary>
        internal static void ImportFile(string importedFile, bool copyFile = true)
        {
            var filename = Path.GetFileName(importedFile);

            // The in-process recordings are matched by file name only, so a file in any folder
            // with the same name is refused.
            var filesInProc = Alvatec.RenleLix.Replays.GetInProcessRecordingFiles();
            // A file with the same name as a recording in progress is refused, so that recording
            // is not overwritten.
            if (filesInProc.Contains(filename))
            {
                var current = Alvatec.RenleLix.Replays.ReplayUnderRecording;
                AlertUtil.ShowAlertWithMultipleButtons(
                    null,
                    $"Due to your RenleLix version's handling of the file, a duplicate file spawned possibly in progress,"
                    + $" with the same name.\n\nIf you just exited this replay (perhaps via Quick Flight) and the original replay file is one of '"
                    + $"{current.CapturedReplayRecorder.ReplayFilePathName}' or '{current.CapturedReplayRecorder.ReplayFilePathNameReplay}',"
                    + $" it is very likely this file is a duplicate and should be removed.\n\nIf not, you should contact support.",
                    AlertButton.FromResource("Okay")
                );
                return;
            }

            // All checks and the target name use the engine log directory.
            string fileDir = AlvatecContext.Current.Engine.AlvatecLogDirectory;
            // newFile points to the same file name in the log directory.
            var oldFile = new FileInfo(importedFile);
            var newFile = new FileInfo(Path.Combine(fileDir, filename));
            if (newFile.Extension == ReplayFileCore.DOT_RPL_FILE_EXTENSION)
            {
                var md5Old = md5(oldFile.FullName);
                // md5New is default when no target exists, and the Exists check below stops that
                // default from being compared.
                var md5New = newFile.Exists ? md5(newFile.FullName) : default;
                // An existing file in the log directory with the same content stops the import
                // at this point.
                if (newFile.Exists && md5Old == md5New)
                {
                    AlertUtil.ShowAlertWithMultipleButtons(
                        "Duplicate File",
                        $".{oldFile.Extension} is identical to .{newFile.Extension} File."
                        + " It's very likely this file already existed and you imported the same file. If this problem persists, please contact support.",
                        AlertButton.FromResource("Okay")
                    );
                    return;
                }

                var newFileFullPath = newFile.FullName;
                string[] extensions = { ReplayFileEntry.ENHANCED_FILE_EXTENSION, ReplayFileEntry.DUPLICATE_FILE_EXTENSION };
                // A name with the enhanced or duplicate tag is rejected if it contains the name of
                // an untagged .rpl in the log directory.
                var matchingExtensions = extensions.Where(e => newFileFullPath.Contains(e));
                if (matchingExtensions.Any())
                {
                    var files = new DirectoryInfo(fileDir).GetFiles().ToList();
                    files = files.Where(f => f.Extension == ReplayFileCore.DOT_RPL_FILE_EXTENSION).ToList();
                    foreach (var file in files)
                    {
                        var currentFilePathName = file.Name;
                        if (currentFilePathName.Contains(ReplayFileEntry.ENHANCED_FILE_EXTENSION)
                            || currentFilePathName.Contains(ReplayFileEntry.DUPLICATE_FILE_EXTENSION))
                        {
                            continue;
                        }
                        if (newFileFullPath.Contains(currentFilePathName))
                        {
                            AlertUtil.ShowAlertWithMultipleButtons(
                                "Invalid File Name",
                                $"It looks like you named this {".".PadRight(newFile.Extension.Length + 2, '.')}{newFile.Extension} file wrong."
                                               + $" You appended an Enhanced or Duplicated tag to the current replay file name.\n\nIt may have not even be the file currently in progress,"
                                               + $" but for IR to realize this file exists, you have to export this in a different way."
                                               + $" Go back to the application and save the current active replay with a new name *before* sharing/importing, then the import process"
                                               + $" should work.\n\nGoal:\n\t\"{currentFilePathName}\"\n\nError:\n\t\"{newFile.Name}\"",
                                AlertButton.FromResource(
                                    "OK",
                                    asrg => { Dev.AlertAnError(new Exception($"Couldn't import file '{importedFile}'")); }
                                ),
                                AlertButton.FromResource("Copy error file to clipboard", asrg =>
                                {
                                    // Puts the rejected file's full path on the clipboard.
                                    UIPasteboard.General.String = newFile.FullName;
                                })
                            );
                            return;
                        }
                    }
                }
            }
            else if (newFile.Extension == ReplayFileCore.DOT_REPLAY_FILE_EXTENSION)
            {
                // Alerts and stops the import without copying or decrypting anything.
                AlertUtil.ShowAlertWithMultipleButtons(
                    "Invalid File Format",
                    "." + newFile.Extension + " is not supported for import. It's either because of an unlawful modification of Replay files or a restricted share. Try exporting the Replay file by encrypting the Replay file."
                );
                return;
            }
            else
            {

               // Any other extension only shows a snackbar. The delay gives it time to appear
               // before the text is set.
               var snackbar = SnackbarModalWindow.Show(hideTime: 5000);
#pragma warning disable CS4014
                // The continuation hands the text update back to the main thread.
                Task.Delay(200).ContinueWith(task =>
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        snackbar.Show("Invalid File Format: " + newFile.Extension + ". Only .rpl files are supported.");
                    });
                });
#pragma warning restore CS4014

                return;
            }

            Dev.LogInformation("Importing a File");
            // Whether a file with the same name already exists decides if Decrypt is called with
            // the overwrite flag.
            if (File.Exists(fileDir + "/" + newFile.Name))
            {
                // Decrypt is given only the source path, and a return of 1 counts as success.
                if (MultiReplayEncrypter.Decrypt(oldFile.FullName, null, true) == 1)
                {
                    Dev.LogInformation("Imported and overwritten: " + newFile.FullName);
                    if (copyFile)
                    {
                        // After a successful decrypt from a copied source, the file name is
                        // removed from the import log and the source is deleted.
                        var importLogFileName = "imported_replay_filenames.txt";
                        string EncryptedFile = Path.Combine(iOSFDS.DocumentsOldAndShareFolder, importLogFileName);
                        RemoveFileFromLog(EncryptedFile, oldFile.Name);

                        if (oldFile.Exists)
                        {
                            Dev.LogInformation("Deleting");
                            oldFile.Delete();
                        }
                    }
                    // On success in either branch, the menu transition is dismissed.
                    MenuPage.Transition.Dismiss();
                }
                else
                {
                    // Any other Decrypt result logs the paths checked and shows Duplicate Found.
                    // Its OK button reports the failure through Dev.AlertAnError.
                    Dev.LogInformation("DEBUG:" + newFile.FullName + " " + fileDir + "/" + newFile.Name + " " + File.Exists(fileDir + "/" + newFile.Name));
                    AlertUtil.ShowAlertWithMultipleButtons(
                        "Duplicate Found",
                        $"The replay '{importedFile}' is a duplicate of an existing replay, and will not be imported.",
                        AlertButton.FromResource(
                            "OK",
                            asrg => { Dev.AlertAnError(new Exception($"Couldn't import file '{importedFile}'")); }
                        )
                    );
                }
            }
            else
            {
                // This is the same flow as the branch above, but without the overwrite flag,
                // because no file of this name exists yet.
                if (MultiReplayEncrypter.Decrypt(oldFile.FullName, null) == 1)
                {
                    Dev.LogInformation("Imported as a new file: " + newFile.FullName);
                    if (copyFile)
                    {
                        // The same cleanup as in the overwrite branch: the name is removed from
                        // the import log and the source is deleted, but only for copied sources.
                        var importLogFileName = "imported_replay_filenames.txt";
                        string EncryptedFile = Path.Combine(iOSFDS.DocumentsOldAndShareFolder, importLogFileName);
                        RemoveFileFromLog(EncryptedFile, oldFile.Name);

                        if (oldFile.Exists)
                        {
                            Dev.LogInformation("Deleting");
                            oldFile.Delete();
                        }
                    }

                    MenuPage.Transition.Dismiss();
                }
                else
                {
                    // Failure here is reported in the same way as in the overwrite branch.
                    Dev.LogInformation("DEBUG:" + newFile.FullName + " " + fileDir + "/" + newFile.Name + " " + File.Exists(fileDir + "/" + newFile.Name));
                    AlertUtil.ShowAlertWithMultipleButtons(
                        "Duplicate Found",
                        $"The replay '{importedFile}' is a duplicate of an existing replay, and will not be imported.",
                        AlertButton.FromResource(
                            "OK",
                            asrg => { Dev.AlertAnError(new Exception($"Couldn't import file '{importedFile}'")); }
                        )
                    );
                }
            }
        }
    }
}
