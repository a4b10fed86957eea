/*
 * Lists one airport's local autosaves and online package versions in a single list, and restores
 * or deletes them and uploads, downloads or shares the airport package. The constructor loads the
 * XAML layout, wires its buttons, and adds Restore and Delete All buttons to a flow control.
 * RefreshList merges the local autosave files for the airport with its Original and Published
 * online versions, newest first, and the row renderer formats each entry. Restoring an online
 * entry goes through DownloadAirportFile, which downloads on a background task and then reloads
 * the model on the dispatcher. Restoring a local entry reloads SceneryDataModel straight from the
 * autosave file, switching the static FileSource around that load. Uploading runs in order:
 * confirm, changelog dialog, Callback, HandleFileUpload.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Alvatec.Framework;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The owner assigns ICAO and SceneryDataModel. RefreshList, DeleteAll and Render check
    /// SceneryDataModel for null, but the button handlers read it directly, so it is expected to be
    /// set before the panel is used.
    /// </summary>
    public class AirportEditorFileManager : Grid
    {
        Button shareButton;
        Button uploadButton;
        Button downloadButton;
        ListBox autosaveListBox;
        List<AirportFileManifest> filesInfo = new List<AirportFileManifest>();

        /// <summary>
        /// Download, UpdateList and Render use this property, while RefreshList, DeleteAll and
        /// RestoreSelected read the code from SceneryDataModel.Airport.Definition instead.
        /// </summary>
        public string ICAO { get; internal set; }
        public AirportPackageDataModel SceneryDataModel { get; internal set; }
        /// <summary>
        /// The row renderer reuses this builder for every row and clears it at the start of each
        /// one, so no row text carries over.
        /// </summary>
        StringBuilder sb = new StringBuilder();
        
        public AirportEditorFileManager()
        {
            // The XAML is loaded under Dpi scaling, and scaling is switched to Resolution before
            // the sizes of the flow buttons are computed.
            UIUtils.ScalingType = ScalingType.Dpi;
            var canvas = XamlLoader.Load(@"UI/Pages/AirportEditorFileManager.xaml");
            // Only the first child of the loaded canvas is added, at cell 0,0, but controls are
            // still looked up through canvas.FindControl.
            AddChild(0,0,canvas.Children.First());

            (canvas.FindControl("cancelButton") as Button).ButtonClicked += CancelButton_ButtonClicked;

            shareButton = canvas.FindControl("shareButton") as Button;
            shareButton.ButtonClicked += ShareButton_ButtonClicked;

            uploadButton = canvas.FindControl("uploadButton") as Button;
            uploadButton.ButtonClicked += UploadButton_ButtonClicked;

            downloadButton = canvas.FindControl("downloadButton") as Button;
            downloadButton.ButtonClicked += DownloadButton_ButtonClicked;

            autosaveListBox = canvas.FindControl("autoSavesListBox") as ListBox;
            autosaveListBox.RenderingItem += AutosaveListBox_RenderingItem;
            autosaveListBox.FontSize = Theme.TextSizes.Small;
            
            UIUtils.ScalingType = ScalingType.Resolution;
            var resolutionChildHeight = UIUtils.ScaleForCurrentDPI(75);
            var resolutionChildWidth = UIUtils.ScaleForCurrentDPI(40);
            var margin = new Margin(UIUtils.ScaleForCurrentDPI(4));
            var flow = canvas.FindControl("flowControl") as FlowLayoutControl;
            // The height is set from the value scaled from 40 and the width from the value scaled
            // from 75, so each flow button is 75 scaled units wide and 40 high.
            flow.ItemHeight = resolutionChildWidth;
            flow.ItemWidth = resolutionChildHeight;
            // The buttons stack upward, and scrolling is off, so they stay fixed in the flow
            // control.
            flow.VerticalFlowDirection = FlowLayoutVerticalDirection.Up;
            flow.DisableScrolling = true;

            var restoreButton = new Button { Text = "Restore", Margin = margin };

            restoreButton.ButtonClicked += (a, b) =>
            {
                // SelectedItem is null when no row is selected, and then the click does nothing.
                var fileInfo = (AirportBackupFile)autosaveListBox.SelectedItem;
                if (fileInfo == null)
                    return;
                
                // Online entries get a longer prompt, because restoring them only replaces the
                // local copy.
                ModalAlert.Show("Scenery Editor", fileInfo.IsCloudBackup ? "Restore online version? Note: this only restores this version locally and you will need to re-upload the airport" : "Restore backup?", "Yes", "No", (result) => {
                    if (result == ModalAlert.ModalAlertResult.Ok)
                    {
                        RestoreSelected(fileInfo);
                    }
                });
            };

            flow.AddControl(restoreButton);
            var deleteAllButton = new Button { Text = "Delete All", Margin = margin };

            deleteAllButton.ButtonClicked += (a, b) =>
            {
                ModalAlert.Show("Scenery Editor", $"Delete all local files?", "Yes", "No", (result) => {

                    if (result == ModalAlert.ModalAlertResult.Ok)
                    {
                        DeleteAll();
                    }
                });
            };

            flow.AddControl(deleteAllButton);

        }

        private void AutosaveListBox_RenderingItem(ListBox list, RenderingContext context, object item, Microsoft.Xna.Framework.Rectangle bounds, Color foreground, int rowIndex)
        {
            // Items come from RefreshList, so each one is an AirportBackupFile.
            var autoBackup = (AirportBackupFile)item;

            sb.Clear();
            if (autoBackup.IsCloudBackup)
            {
                // Online rows start with their changelog, and autosave rows carry only the tag.
                sb.Append($"[Online] {autoBackup.Changelog} - ");
            }
            else
            {
                sb.Append($"[Autosave] ");
            }

            // Each date and time part is padded to at least two digits with #00, so a month of 3
            // prints as 03 and the line reads year-month-day - hour:minute:second.
            sb.AppendFormat($"{autoBackup.LastModified.Year:#00}-{autoBackup.LastModified.Month:#00}-{autoBackup.LastModified.Day:#00} - {autoBackup.LastModified.Hour:#00}:{autoBackup.LastModified.Minute:#00}:{autoBackup.LastModified.Second:#00}");
            if (!autoBackup.IsCloudBackup)
                sb.AppendFormat($" - {autoBackup.FileSize:#0.00}KB");

            // Rows are drawn with the Normal font size here, whatever FontSize the list box was
            // given.
            context.DrawString(
                sb,
                ref bounds,
                UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Normal),
                foreground,
                VerticalAlignment.Middle,
                HorizontalAlignment.Left
                );

        }

        /// <summary>
        /// Removes only the current airport's autosave files. A failed delete is swallowed so the
        /// remaining files are still tried, and the list is not refreshed afterward.
        /// </summary>
        private void DeleteAll()
        {
            if (SceneryDataModel != null)
            {
                var directory = FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot, $"Content/Airport Autosaves"));
                // For an airport code of ABCD the pattern is ABCD_autosave*.geojson, which matches
                // every numbered or suffixed autosave of that airport.
                var airportFiles = $"{SceneryDataModel.Airport.Definition.ICAO}_autosave*.geojson";

                var files = Directory.GetFiles(directory, airportFiles);

                foreach (var fileToRemove in files)
                {
                    try
                    {
                        File.Delete(fileToRemove);
                    }
                    catch (Exception)
                    {

                    }
                }
            }

        }

        private void RestoreSelected(AirportBackupFile fileInfo)
        {
            try
            {
                // The code is read before the model is destroyed, so the fallback reload below can
                // still use it.
                var icao = SceneryDataModel.Airport.Definition.ICAO;

                if (fileInfo.IsCloudBackup)
                {
                    // For online entries RefreshList stored the package URL string in FileName, so
                    // it is turned back into a Uri for the download.
                    var airportManifest = new AirportFileManifest
                    {
                        Name = icao,
                        Url = new Uri(fileInfo.FileName),
                        Id = fileInfo.Id
                    };

                    DownloadAirportFile(airportManifest);
                }
                else
                {

                    // FileName holds only the file name, so it is joined onto the autosave folder.
                    var filePath = Alvatec.Framework.FileSystem.FixPathForPlatform(Path.Combine(Alvatec.Framework.FileSystem.ContentRoot, "Content/Airport Autosaves/", fileInfo.FileName));

                    // The current model is destroyed before the autosave loads, so a failed Load
                    // reloads the airport from the database before the alert below.
                    SceneryDataModel.Destroy();

                    // FileSource is a static switch on AirportPackageDataModel, so it is set to
                    // FileSystem only for this Load and put back to Database afterwards, also
                    // when Load throws.
                    AirportPackageDataModel.FileSource = AirportPackageDataModel.AirportFileSource.FileSystem;
                    try
                    {
                        SceneryDataModel.Load(filePath, SceneryEditor.CurrentAirport, double.MinValue);
                    }
                    catch (Exception)
                    {
                        AirportPackageDataModel.FileSource = AirportPackageDataModel.AirportFileSource.Database;
                        SceneryDataModel.Destroy();
                        SceneryDataModel.Load(icao, SceneryEditor.CurrentAirport, double.MinValue);
                        // Rethrowing sends the failure on to the outer catch, which shows the
                        // alert after the database copy has been reloaded.
                        throw;
                    }
                    finally
                    {
                        AirportPackageDataModel.FileSource = AirportPackageDataModel.AirportFileSource.Database;
                    }
                }
            }
            catch (Exception)
            {
                // This catches local restore failures and errors raised while starting a download.
                // Download errors inside the background task are reported by DownloadAirportFile
                // itself.
                ModalAlert.Show("Scenery Editor", "File restore failed.");
            }
        }

        /// <summary>
        /// Rebuilds the list from the local autosave files and the online version list. Because the
        /// online call is awaited, the list box changes only after it returns, including the local
        /// entries.
        /// </summary>
        public async void RefreshList()
        {
            if (SceneryDataModel != null)
            {
                var backupDirectory = Alvatec.Framework.FileSystem.FixPathForPlatform(Path.Combine(Alvatec.Framework.FileSystem.ContentRoot, "Content/Airport Autosaves/"));
                var file = $"{SceneryDataModel.Airport.Definition.ICAO}_autosave*.geojson";
                // Before the first autosave the folder is not there yet.
                if (!Alvatec.Framework.FileSystem.DirectoryExists(backupDirectory))
                    Alvatec.Framework.FileSystem.CreateDirectory(backupDirectory);

                var files = Directory.GetFiles(backupDirectory, file);

                var fullList = new List<AirportBackupFile>();

                foreach (var localFile in files)
                {
                    var fileInfo = new FileInfo(localFile);

                    fullList.Add(new AirportBackupFile
                    {
                        IsCloudBackup = false,
                        FileName = Path.GetFileName(localFile),
                        FileSize = fileInfo.Length / 1024,
                        LastModified = File.GetLastWriteTimeUtc(localFile),
                    });
                }

                var onlineVersions = await ApiCall.GetAirportPackageVersions(SceneryDataModel.Airport.Definition.ICAO);

                for (int i = 0; i < onlineVersions.Length; i++)
                {
                    // Only Original and Published versions are offered for restore; other statuses
                    // are skipped.
                    if (onlineVersions[i].PackageStatus == AirportPackageStatus.Original || onlineVersions[i].PackageStatus == AirportPackageStatus.Published)
                    {
                        fullList.Add(new AirportBackupFile
                        {
                            IsCloudBackup = true,
                            FileName = onlineVersions[i].Url.ToString(),
                            LastModified = onlineVersions[i].LastUploaded,
                            Changelog = onlineVersions[i].Changelog,
                            Id = onlineVersions[i].Id
                        });
                    }
                }

                // The ordering is deferred and is evaluated when the list box enumerates
                // ItemsSource.
                var ordered = fullList.OrderByDescending(x => x.LastModified);
                autosaveListBox.ItemsSource = ordered;
            }

        }

        public override void Update(float p)
        {
            base.Update(p);
        }

        private void DownloadButton_ButtonClicked(object sender, EventArgs e)
        {
            // With no manifest the click does nothing.
            var airportManifest = SceneryDataModel.Manifest;
            if (airportManifest != null)
            {
                // If a local copy of the airport file already exists, the user confirms before it
                // is overwritten.
                if (AirportPackageDataModel.IsAirportFilePresent(SceneryDataModel.AirportProperties.ICAO))
                {
                    ModalAlert.Show("Scenery Editor", $"Override local version of {SceneryDataModel.AirportProperties.Name}?", "Yes", "No", (result) => {

                        if (result == ModalAlert.ModalAlertResult.Ok)
                        {
                            DownloadAirportFile(airportManifest);
                        }
                    });
                }
                else
                {
                    DownloadAirportFile(airportManifest);
                }
            }
        }

        private void DownloadAirportFile(AirportFileManifest airportManifest)
        {
            // The button stays disabled while the download runs and is re-enabled on both success
            // and failure.
            downloadButton.Enabled = false;
            airportManifest.Status = "Downloading...";

            Task.Run(async () =>
            {
                try
                {
                    // The download and the reload that follows read from the Database source,
                    // whatever a previous operation left in the static switch.
                    AirportPackageDataModel.FileSource = AirportPackageDataModel.AirportFileSource.Database;
                    await AirportPackageDataModel.DownloadAirport(ICAO, airportManifest);

                    airportManifest.Status = "Loading...";

                    downloadButton.Enabled = true;

                    // The reload and UpdateList are queued onto the UI dispatcher. BeginInvoke
                    // does not wait, so Status can become OK before the model has reloaded.
                    Dispatcher.BeginInvoke(() =>
                    {
                        UpdateList();
                        SceneryDataModel.Destroy();
                        SceneryDataModel.Load(ICAO, SceneryEditor.CurrentAirport, double.MinValue);
                    });

                    airportManifest.Status = "OK";
                }
                catch (Exception)
                {
                    airportManifest.Status = "Download failed";
                    downloadButton.Enabled = true;
                    // The alert is raised from the background task, not from the dispatcher.
                    ModalAlert.Show("Scenery Editor", $"Error downloading file.");
                }
            });
        }

        private void UploadButton_ButtonClicked(object sender, EventArgs e)
        {
            var airportManifest = SceneryDataModel.Manifest;
            var uploadString = $"Upload your version of {airportManifest.Name}?";

            ModalAlert.Show("Scenery Editor", uploadString, "Yes", "No", result =>
            {
                if (result == ModalAlert.ModalAlertResult.Ok)
                {
                    // The keyboard dialog finishes asynchronously and then calls Callback with its
                    // result.
                    InputDialog.BeginShowKeyboardInput("Changelog", "What's new in this upload?", "New Bundle", Callback, null, false);
                }
            });
        }

        private void Callback(IAsyncResult ar)
        {
            // The text entered here is the changelog sent with the upload.
            SceneryDataModel.Manifest.Changelog = InputDialog.EndShowKeyboardInput(ar);
            
            HandleFileUpload();
        }

        private void HandleFileUpload()
        {
            var currentAirportInfo = SceneryDataModel.Manifest;

            AirportPackageDataModel.FileSource = AirportPackageDataModel.AirportFileSource.Database;
            // The current edits are saved to the database before the package file is written from
            // the model.
            SceneryDataModel.SaveJson(SceneryDataModel.AirportProperties.ICAO, null, AirportPackageDataModel.AirportFileSource.Database);

            if (currentAirportInfo != null)
            {
                try
                {
                    currentAirportInfo.Status = "Uploading...";

                    Task.Run(async () =>
                    {
                        try
                        {
                            // Writes the package into the temp folder and returns its path, which
                            // is opened for the upload stream.
                            var uploadPath = SceneryDataModel.WriteAirportPackage(Path.GetTempPath());

                            using (var fileContent = File.Open(uploadPath, FileMode.Open))
                            {
                                var airportResponse = await ApiCall.UploadAirport(currentAirportInfo.Name, fileContent, currentAirportInfo.Changelog, SceneryDataModel.Is3DAirport());

                                // Fields from the server response are copied onto the manifest,
                                // which Render shows in the panel's status text.
                                currentAirportInfo.Changelog = airportResponse.Changelog;
                                currentAirportInfo.Url = airportResponse.Url;
                                currentAirportInfo.UserId = airportResponse.UserId;
                                currentAirportInfo.UploaderUsername = airportResponse.UploaderUsername;
                                currentAirportInfo.LastUploaded = airportResponse.LastUploaded;
                                currentAirportInfo.Date = airportResponse.Date;
                                currentAirportInfo.Status = "Uploaded";

                                ModalAlert.Show($"Upload Completed");
                            }
                        }
                        catch (Exception uploadException)
                        {
                            currentAirportInfo.Status = "Upload failed";
                            ModalAlert.Show($"Upload failed: {uploadException}");
                        }
                    });
                }
                catch (Exception e)
                {
                    currentAirportInfo.Status = "Upload failed";
                    ModalAlert.Show($"Upload failed: {e}");
                }

            }
            else
            {
                ModalAlert.Show("Unable to upload, current airport info is null");
            }

        }

        private void ShareButton_ButtonClicked(object sender, EventArgs e)
        {
            if (SceneryDataModel.Manifest != null)
            {
                // Sharing writes the same package as an upload and hands the file to the platform
                // share sheet without awaiting it.
                var uploadPath = SceneryDataModel.WriteAirportPackage(Path.GetTempPath());
                Platform.ShareFileAsync(uploadPath, "application/json");
            }
        }

        private void CancelButton_ButtonClicked(object sender, EventArgs e)
        {
            // Cancel only hides the panel; the model and the list stay as they are.
            Visibility = false;
        }

        public override void Render(RenderingContext spriteBatch)
        {
            // The null-conditional lets Render run before SceneryDataModel is assigned, and then
            // the "create new airport" text is shown.
            var manifest = SceneryDataModel?.Manifest;

            base.Render(spriteBatch);
            var font = UIUtils.GetFontForCurrentDpi("SegoeWP", 10);
            var offset = UIUtils.ScaleForCurrentDPI(5);

            if (manifest != null)
            {
                // Shows the manifest fields, including Status, which the download and upload tasks
                // update as they progress.
                spriteBatch.DrawString($"Airport: {manifest.Name}\nLast Modified Locally: {manifest.Date}\nLast Uploaded: {manifest.LastUploaded}\nChangelog: {manifest.Changelog}\nBy: {manifest.UploaderUsername}\n\nStatus: {manifest.Status}", TransformedBounds.X + offset, TransformedBounds.Y + offset, font, Color.White);
            }
            else
            {
                spriteBatch.DrawString($"Create new airport for {ICAO}", TransformedBounds.X + offset, TransformedBounds.Y + offset, font, Color.White);
            }
        }

        /// <summary>
        /// Fetches the online scenery manifest and finds the entry named after ICAO. If a matching
        /// geojson exists locally, it marks that entry Downloaded with the local file's time.
        /// </summary>
        internal async void UpdateList()
        {
            filesInfo.Clear();
            var latest = await ApiCall.GetSceneryManifest();

            if (latest != null)
            {
                var filePath = FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot, $"Content/Airport Assets/Airport Files/"));

                if (!FileSystem.DirectoryExists(filePath))
                {
                    FileSystem.CreateDirectory(filePath);
                }

                // FirstOrDefault yields null when the airport has no online entry, and nothing is
                // marked.
                var onlineFile = latest.Where(x => x.Name == ICAO).FirstOrDefault();

                if (onlineFile != null)
                {
                    // Check if we were downloaded
                    var localBinaryFilePath = Path.Combine(filePath, $"{onlineFile.Name}.geojson");

                    if (FileSystem.FileExists(localBinaryFilePath))
                    {
                        onlineFile.Status = "Downloaded";
                        // This uses the local LastWriteTime, unlike the UTC times RefreshList
                        // shows.
                        onlineFile.Date = new FileInfo(localBinaryFilePath).LastWriteTime;
                    }
                }
            }

        }
    }
}
