/*
 * Handles the replay list page: it reacts to grid selection, a context menu and toolbar buttons to
 * edit a replay's comment, delete entries, import replays and fly the selected row. A comment edit
 * goes from EditComment through the alert's choice into SaveEntry, which writes the remark into
 * the replay's metadata file. When the entry is the current replay, SaveEntry edits the metadata
 * already held in memory. Import opens a document picker: a single picked file goes straight to
 * ImportFileFromUrl, while several are listed from their archives for the player to confirm before
 * extraction. Udpate keeps the empty-list message aligned with the grid and clears listedOnce when
 * a new replay is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZipArchive = System.IO.Compression.ZipArchive;
using ZipFile = System.IO.Compression.ZipFile;
using System.Net.Http;
using Foundation;
using Alvatec.Framework.Component.Ifc;
using Alvatec.Framework.Navdata;
using Alvatec.Framework.Threading;
using Alvatec.RenleLix;
using Alvatec.RenleLix.Client;
using Alvatec.InfiniteManager.iOSFDS;
using Alvatec.InfiniteRunway.Game;
using Alvatec.InfiniteRunway.ReplayParser;
using Microsoft.Xna.Framework;
using ModalAlert;
using Newtonsoft.Json;
using UIKit;

namespace Alvatec.InfiniteRunway
{
    public partial class ReplayMenuPage : MenuPageBase
    {
        TextBlock noReplayFoundTextBlock;
        DataGrid replayFilesDataGrid;
        Button deleteButton;
        Button shareSelectedButton;
        /// <summary>
        /// Rows shown in replayFilesDataGrid; Fly indexes it with the grid's SelectedIndex, and
        /// import scans it by file name.
        /// </summary>
        List<ReplayFileEntry> files;
        protected UI.ContextMenuEx contextMenu;
        User lastUser;
        /// <summary>
        /// Cleared in Udpate when ReplayMenu.LastReplayCreated changes, and in OnNavigatedTo when
        /// the user differs from lastUser.
        /// </summary>
        bool listedOnce;
        bool fileListPending;
        bool awaitingAuthentication;

        /// <summary>
        /// Does nothing when no entry is being edited. Entries flagged NeedReverification are
        /// refused, and the alert's OK handler is empty, so the entry stays unchanged.
        /// </summary>
        private void EditButton_ButtonClicked(object sender, EventArgs e)
        {
            if (this.editedEntry == null)
            {
                return;
            }
            if (editedEntry.NeedReverification)
            {
                ModalAlert.AlertUtil.ShowAlertWithMultipleButtons(
                    "Replay Modified",
                    $"You cannot edit the comment of a replay after it has been modified.",
                    ModalAlert.AlertButton.FromResource("OK", (buttonArgs) =>
                    {
                        
                    }));
            }
            else
            {
                this.EditComment(this.editedEntry);
            }
        }

        async void ImportButton_ButtonClickedAsync(object sender, EventArgs e)
        {
            // Accepts the app's replay type plus images and JSON, brought in as copies through
            // UIDocumentPickerMode.Import.
            var documetPicker = new UIDocumentPickerViewController(new []{"com.alvatec.ir.replay", "public.image", "public.json" }, UIDocumentPickerMode.Import);
            documetPicker.DidPickDocumentAtUrls += (sender2, e2) => {
                var urlsArray = e2.Urls;
                var importLogFileName = "imported_replay_filenames.txt";
                // The log file in the shared documents folder that is passed to
                // RewriteBytesToLogFile with the names of entries deleted during a multi-file
                // import.
                string EncryptedFile = Path.Combine(iOSFDS.DocumentsOldAndShareFolder, importLogFileName);
                if (urlsArray.Length == 1)
                {
                    var url = urlsArray[0];
                    ReplayMenuPage.ImportFileFromUrl(url);
                }
                else
                {
                    // This is a deferred LINQ query, so it is evaluated at each Contains call
                    // below, against the files list as it stands at that moment.
                    var existingFileNames = from entry in this.files where entry.CorrectFormat select Path.GetFileName(entry.FilePath);

                    ListModalWindow listImport = new ListModalWindow("Import Replays", "Some replays might be duplicated. Please remove all checked replays before press the Import button");
                    foreach (var url in urlsArray)
                    {
                        // Every entry of every picked archive is listed. The third argument is
                        // true when the name matches an existing correctly formatted replay, which
                        // marks it as a likely duplicate for the player to remove.
                        var files = GetFilesInZip(url.Path);
                        foreach (var file in files)
                        {
                            listImport.AddItem(Path.GetFileName(file), file, existingFileNames.Contains(Path.GetFileName(file)));
                        }
                    }
                 

                    listImport.OnClosed += async (result) =>
                    {
                        if (result == ModalAlertResult.Okay)
                        {
                            // UserData is cast to the paths that are to be imported.
                            string[] filepaths = (string[])listImport.UserData;
                            try
                            {
                                // A marker file, named after the picker URL with "_from_list"
                                // appended, exists while extraction runs. It is deleted after the
                                // last file is extracted; an exception skips that deletion.
                                File.Create(documetPicker.Url.Path + "_from_list");

                                IDataProvider dataProvider = await ReplayMenu.GetDataProvider();
                                foreach (string filepath in filepaths)
                                {
                                    // When a vertical tab appears past index 8, only the text
                                    // after it is used as the entry path; otherwise the whole
                                    // string is used.
                                    int index = filepath.IndexOf('\v');
                                    string filePath;
                                    if(index > 8)
                                    {
                                        filePath = filepath.Substring(index + 1);
                                    }
                                    else
                                    {
                                        filePath = filepath;
                                    }
                                    string filename = Path.GetFileName(filePath);
                                    // Existing entries with the same file name are logged and
                                    // deleted from disk before the checked file is extracted over them.
                                    var filesToRemove = from entry in this.files where entry.CorrectFormat && filename == Path.GetFileName(entry.FilePath) select entry;
                                    foreach (var fileEntry in filesToRemove)
                                    {
                                        // The suffix found in the existing entry's path decides
                                        // the logged name: the name with the duplicate suffix,
                                        // with the enhanced suffix, or the plain name. Each
                                        // matching entry is then removed from disk.
                                        var posDuplicate = fileEntry.FilePath.IndexOf("_" + ReplayFileEntry.DUPLICATE_FILE_EXTENSION);
                                        var posEnhance = fileEntry.FilePath.IndexOf("_" + ReplayFileEntry.ENHANCED_FILE_EXTENSION);
                                        if (posDuplicate > 0)
                                            RewriteBytesToLogFile(EncryptedFile, filename + "_" + ReplayFileEntry.DUPLICATE_FILE_EXTENSION);
                                        else if (posEnhance > 0)
                                            RewriteBytesToLogFile(EncryptedFile, filename + "_" + ReplayFileEntry.ENHANCED_FILE_EXTENSION);
                                        else
                                            RewriteBytesToLogFile(EncryptedFile, filename);

                                        fileEntry.DeleteFromSystem();
                                    }  

                                    // Only the checked file is extracted, from the picked archive
                                    // that listed it, replacing an existing file.
                                    ZipArchive archive = ZipFile.OpenRead(urlsArray.First(picked => GetFilesInZip(picked.Path).Contains(filepath)).Path);

                                    // The file is written flat into the log directory under its
                                    // bare name, overwriting any file already there.
                                    System.IO.Compression.ZipFileExtensions.ExtractToFile(archive.GetEntry(filePath), Path.Combine(AlvatecContext.Current.Engine.AlvatecLogDirectory, filename), true);
                                    archive.Dispose();
                                }
                                File.Delete(documetPicker.Url.Path + "_from_list");

                                // Refreshes the grid with the data provider fetched before
                                // extraction started.
                                UpdateReplayList(dataProvider);
                            }
                            catch (Exception ex)
                            {
                                // Any exception stops the remaining files, while files already
                                // extracted stay on disk. The alert shows the exception type and
                                // its message.
                                ModalAlert.AlertUtil.ShowAlertWithMultipleButtons(
                                    "Error",
                                    ex.GetType().ToString() + " " + ex.Message,
                                    ModalAlert.AlertButton.FromResource("OK", (buttonArgs) =>
                                    {

                                    }));
                            }
                        }
                    };
                    MenuPage.Transition.Present(listImport);
                }
            };
      
            MenuPage.Transition.Present(documetPicker);
        }

        void ReplayFilesDataGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void ListBox_ItemTapped(object sender, EventArgs e)
        {
            Transition.Invoke(() =>
            {
                Fly();
            });
        }

        void UpdateButtons()
        {
            // Delete and share follow the grid selection. Edit also needs an edited entry that is
            // not live, and lastIsLive must be exactly false, so a null status hides the button.
            bool anySelected = replayFilesDataGrid.SelectedItem != null;
            deleteButton.Visible = anySelected;
            shareSelectedButton.Visible = anySelected;
            editButton.Visible = editedEntry != null && !editedEntry.IsLiveMode && this.lastIsLive == false;
        }

        void EditComment(ReplayFileEntry entry)
        {
            // For example, a path of "/x/y/flight1.rpl" shows as "Replay: flight1.rpl" in the
            // alert body.
            string replayFormat = String.Format("Replay: {0}\nTimestamp: {1}\nRemarks: {2}", entry.FilePath.Split('/').Last(), entry.RecordingDate, entry.DisplayInfo);
            string[] comments = { "Training", "Ride", "Other" };
            ModalAlert.AlertUtil.ShowAlert("Replay Comment",
                replayFormat,
                comments,
                result =>
                { 
                    // result indexes comments, so the stored remark is always one of the three
                    // fixed labels.
                    entry.DisplayInfo = comments[result];
                    this.SaveEntry(entry);
                },
                ModalAlert.AlertButton.FromResource("Cancel", OSHelper.SelectionChangedTone));
        }

        void SaveEntry(ReplayFileEntry entry)
        {
            // The current replay's metadata is already loaded, so it is edited in place. Otherwise
            // the entry's reader loads the metadata from disk, using the aircraft and livery
            // directories, and closes its stream before the write.
            if (ReplayMenu.CurrentReplay != null && ReplayMenu.CurrentReplay.FilePath == entry.FilePath)
            {
                var metadata = ReplayMenu.CurrentReplay.Metadata;
                metadata.UserRemarks = entry.DisplayInfo;
                metadata.WriteToFile();
            }
            else
            {
                entry.ReplayFileReader.GetFileMetadata(AlvatecContext.Current.Engine.AlvatecAircraftDirectory, AlvatecContext.Current.Engine.AlvatecLiveryDirectory);
                entry.ReplayFileReader.CloseFileStream();
                var metadata = entry.ReplayFileReader.Metadata;
                metadata.UserRemarks = entry.DisplayInfo;
                metadata.WriteToFile();
            }
        }

        private void ReplayFilesDataGrid_CellRendering(DataGrid grid, Alvatec.Framework.RenderingContext context, object item, string value, DataGridColumnDefinition column, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
        {
            var replayItem = item as ReplayFileEntry;
            // Rows in an unrecognised format get a dark overlay, drawn after the scissor is
            // widened to the full coordinate size.
            if (replayItem != null && !replayItem.CorrectFormat)
            {
                Rectangle rect = new Rectangle(0, 0, SharedGame.CoordinateSize.Width, SharedGame.CoordinateSize.Height);
                context.SetScissorRectangle(rect);
                context.FillRectangle(cellBounds, Color.Black.WithOpacity(0.3f));
            }
        }

        protected override void UpdateLiveModeStatus()
        {
            base.UpdateLiveModeStatus();
            // Reading .Value throws if the base call left lastIsLive null.
            bool current = lastIsLive.Value;
            MenuPage.CheckLiveModeChanged("ReplayMenuPage", current);
        }

		void ContextMenu_ItemClicked(object sender, EventArgs e)
		{
		    // The menu items come from the strings set in DeleteSelectedButton_ButtonClicked.
		    // "__Live Mode__" falls through to default and does nothing.
		    if (contextMenu.SelectedItem == null) {
                return;
            }
            switch (contextMenu.SelectedItem.ToString()) {
                case "Delete":
                    DeleteSelectedEntries();
                    break;
                case "Edit Comment":
                    // Reuses the edit button handler, so the same reverification check applies
                    // here.
                    this.EditButton_ButtonClicked(null, null);
                    break;
                case "Select All":
                    replayFilesDataGrid.SelectedItem = null;
                    break;
                default:
                    break;
            }
		}

        void DeleteSelectedButton_ButtonClicked(object sender, EventArgs e)
        {
            // The menu is anchored at the share button's right edge and the delete button's
            // bottom. While the current replay is live, only the inert live-mode label and Select
            // All are offered.
            contextMenu.Items = new string[] { "Delete", "Edit Comment", "Select All" };
            Vector2 pos = new Vector2(shareSelectedButton.ScreenBounds.Right, deleteButton.ScreenBounds.Bottom);
            if (CurrentReplay != null && CurrentReplay.IsLive)
            {
                contextMenu.Items = new string[] { "__Live Mode__", "Select All" };
            }
            contextMenu.Show(pos, 0);
        }

        public override void Udpate(float dt)
        {
			containerControl.Update(dt);
			base.Udpate(dt);

            if (noReplayFoundTextBlock != null && replayFilesDataGrid != null) {
                noReplayFoundTextBlock.X = replayFilesDataGrid.X;
                // The empty-list message sits two header heights below the grid top when no row is
                // selected, and one header height below it otherwise.
                noReplayFoundTextBlock.Y = replayFilesDataGrid.Y + (replayFilesDataGrid.SelectedIndex < 0 ? replayFilesDataGrid.HeaderHeight * 2 : replayFilesDataGrid.HeaderHeight);
                noReplayFoundTextBlock.Width = replayFilesDataGrid.Width;
            }


            // currentY only ever decreases here: it takes the new value only when that value is
            // smaller.
            float newCurrentY = backgroundHeight - toolsControl.Height - toolsVerticalMargin - 8;
            if (newCurrentY < currentY) {
                currentY = newCurrentY;
            }

            // Comparing before storing detects each newly created replay exactly once.
            if (this.lastReplay != ReplayMenu.LastReplayCreated)
            {
                this.listedOnce = false;
            }
            this.lastReplay = ReplayMenu.LastReplayCreated;
        }

        protected override void Fly()
        {
            // With no row selected, flying is replaced by switching to live mode when a current
            // replay exists; otherwise nothing happens.
            if (replayFilesDataGrid.SelectedIndex < 0)
            {
                if (ReplayMenu.CurrentReplay != null)
                {
                    SetLiveMode();
                }
                return;
            }
            // Remembers the selected row's entry before the base class starts the flight.
            this.lastReplayFile = replayFilesDataGrid.SelectedIndex > -1 ? this.files[replayFilesDataGrid.SelectedIndex] : null;
            base.Fly();
        }
        
		public override void OnNavigatedTo()
		{
            Instance = this;
            UpdateLiveModeStatus();
            // Forces a relist when the signed-in user differs from lastUser while this page is
            // current.
            if (lastUser != AlvatecContext.Current.CurrentUser && MenuPage.CurrentPage == this) {
                listedOnce = false;
            }
            base.OnNavigatedTo();
		}

        public override void OnNavigatedFrom(PageBase nextPage)
        {
            // Instance is cleared only if it still points at this page, so a page that registered
            // later is kept.
            if (ReferenceEquals(this, Instance)) {
                Instance = null;
            }
            base.OnNavigatedFrom(nextPage);
        }

        /// <summary>
        /// Set when this page is navigated to, and cleared when it is navigated away from.
        /// </summary>
        public static ReplayMenuPage Instance { get; private set; }
    }
}
