using Alvatec.Framework;
using Alvatec.InfiniteRunway.Store;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

#if IPHONE
using Foundation;

using UIKit;
#endif

using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.UI;

using ConsumablePurchase = Alvatec.InfiniteRunway.Store.ConsumablePurchase;

namespace Alvatec.InfiniteRunway
{
    public partial class ReplayMenuPage : MenuPageBase
    {
        TextBlock noReplayFoundTextBlock;
        DataGrid replayFilesDataGrid;
        Button deleteButton;
        Button shareSelectedButton;
        List<ReplayFileEntry> files;

        protected ContextMenuEx contextMenu;
        UserInfo lastuser;
        bool listedOnce;
        bool fileListPending;

        static int RequestFilePermission = 1;

        ReplayFileEntry editedEntry;
        Button editButton;

        /// <summary>
        /// Edits the entry captured when the action menu was last opened, which can differ from the
        /// current grid selection.
        /// </summary>
        void EditButton_ButtonClicked(object sender, EventArgs e)
        {
            EditComment(editedEntry);
        }
        void ImportButton_ButtonClicked(object sender, EventArgs e)
        {         
            // "public.item" accepts any document type. A cancelled pick passes a null url, and
            // nothing is imported.
#if IPHONE
            new DocumentPickerController(new string[] { "public.item" }).PickFile((url) =>
            {
                if (url == null) return;
                string file = url.Path;

                // The typed text only gates the import: it must be confirmed and non-empty. The
                // picked file is then copied into the replay folder and the list reloaded.
                ModalAlert.MultilineInputBox(this, "RPL_IMPORT_PROPOSE".LocalizeFormat(file), "RPL_IMPORT_PROPOSE_TITLE".Localize(), result =>
                {
                    string ex = Path.GetExtension(file);
                    if (result.Ok && result.Text.Length > 0 && ex != null)
                    {
                        Alvatec.InfiniteRunway.ReplayMenuPage.ImportFile(file, true);
                        ListFiles();
                    }
                }, val=> {return true;}, close: false);
            });
#endif
        }
        void ReplayFilesDataGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        void ListBox_ItemTapped(object sender, EventArgs e)
        {
            this.Fly();
        }
        /// <summary>
        /// In button mode 0, share follows the selection and delete is also blocked in live mode.
        /// In any other mode, share is always disabled and its label is replaced.
        /// </summary>
        void UpdateButtons()
        {
            bool sel = replayFilesDataGrid.SelectedIndex != -1;

            if (buttonMode == 0)
            {
                shareSelectedButton.Enabled = sel;
                deleteButton.Enabled = sel && !MainFlightPage.CurrentSettings.LiveMode;
            }
            else
            {
                shareSelectedButton.Enabled = false;
                deleteButton.Enabled = sel;
                ((Label)shareSelectedButton.Content).Text = "EDIT_BUTTON_UNFOLD".Localize();
            }
        }
        /// <summary>
        /// A null entry does nothing. The new comment is written to the replay index, and the list
        /// is reloaded so the grid shows it. The input box rejects empty text with the given
        /// message.
        /// </summary>
        void EditComment(ReplayFileEntry entry)
        {
            if (entry != null)
            {
                string prompt = "EDIT_COMMENT_HINT".LocalizeFormat(entry.Name, entry.Comment);                
                ModalAlert.MultilineInputBox(this, entry.Comment, prompt, "EDIT_COMMENT_FOR_REPLAY".Localize(), result =>
                {
                    entry.Comment = result.Text;
                    SaveEntry(entry);
                }, badLengthText: "EDITED_COMMENT_MUST_NOT_BE_EMPTY".Localize());

            }
        }
        void SaveEntry(ReplayFileEntry entry)
        {
            entry.SaveIndex(MainFlightPage.CurrentSettings.ReplayPath);
            ListFiles();
        }
        /// <summary>
        /// Rows from the two purchase IDs get a 4 px colour stripe at the left edge and never the
        /// incomplete highlight. Other incomplete rows get a band inset 4 px on each side. Both use
        /// a fixed 68 px row height.
        /// </summary>
        void ReplayFilesDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition column, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
        {
            ReplayFileEntry entry = (ReplayFileEntry)item;
            if (entry.PurchaseId == Purchase.EID_DYING_STAR_PINEAPPLE || entry.PurchaseId == Purchase.EID_BIG_BUNNY_CARROT)
            {
                context.FillRectangle(new Rectangle(rowBounds.X, rowBounds.Y, 4, 68), entry.PurchaseId == Purchase.EID_DYING_STAR_PINEAPPLE ? replayFilePinapple : replayFileCarrot);
            }
            else
            {
                if (entry.Incomplete)
                {
                    context.FillRectangle(new Rectangle(rowBounds.X + 4, rowBounds.Y, rowBounds.Width - 8, 68), replayFileIncomplete);
                }
            }
        }
        /// <summary>
        /// Acts only in live mode, so SetLicensed always receives false here.
        /// </summary>
        protected override void UpdateLiveModeStatus()
        {
            if (MainFlightPage.CurrentSettings.LiveMode)
            {
                
                LimitedFeatureInfoControl.SetLicensed(!MainFlightPage.CurrentSettings.LiveMode);

                LimitedFeatureInfoControl.InitRbase("RL_INFO");
            }
        }
        /// <summary>
        /// Source values are the ids given to the menu items in Fly: 1 opens the recording, 2
        /// shares, 3 edits the comment, and 0, 4 and 5 delete the selection. Clearing whenGetFocus
        /// takes focus away from the context menu before the action runs. Any exception is
        /// swallowed.
        /// </summary>
        void ContextMenu_ItemClicked(object sender, EventArgs e)
        {
            var ie = ((ContextMenuEx)sender).SelectedItem as ContextMenuEx.MenuItem;
            try
            {
                switch (ie.Source)
                {
                    case 1:
                        MainRunwayView.whenGetFocus = null;
                        // The recording plays where it was flown.
                        LiveReplaySystem.CurrentFile = editedEntry.FullName;
                        runway.CurrentSituation.StartLocation = new SituationStartLocation { Location = editedEntry.Location };
                        base.Fly();
                        break;
                    case 2:
                        MainRunwayView.whenGetFocus = null;
                        ShareFileInternal();
                        break;
                    case 0:
                    case 4:
                    case 5:
                        MainRunwayView.whenGetFocus = null;
                        DeleteSelected();
                        break;
                    case 3:
                        EditComment(editedEntry);
                        break;
                }
            }
            catch(Exception Ex)
            {

            }
        }
        void DeleteSelectedButton_ButtonClicked(object sender, EventArgs e)
        {
            DeleteSelected();
        }
        /// <summary>
        /// Defers the first listing until a user object exists. If the user is signed in but no
        /// user has been seen since navigation, the listing is marked pending. It runs once
        /// CurrentUser is non-null; after an earlier listing it runs at once.
        /// </summary>
        public override void Udpate(float dt)
        {
            contextMenu.Update(dt);

            if(lastuser == null && CloudService.Instance.IsAuthenticated && CloudService.Instance.IsLoggedIn)
            {
                if (!listedOnce)
                {
                    fileListPending = true;
                }
                else if(lastuser == null)
                {
                    ListFiles();
                }
            }


            // Updated every frame, so the sign-in branch above only applies while no user has been
            // seen yet.
            lastuser = CloudService.Instance.CurrentUser;

            if(fileListPending && lastuser != null)
            {
                fileListPending = false;
                ListFiles();
            }
        }
        /// <summary>
        /// Bounds-checked against files because a reload can replace the list with a shorter one.
        /// Taps within 400 ms of the previous menu are ignored. lastExtraAction is reset after the
        /// menu is shown.
        /// </summary>
        protected override void Fly()
        {
            if (replayFilesDataGrid.SelectedIndex != -1 && replayFilesDataGrid.SelectedIndex < this.files.Count)
            {
                Rectangle rect = replayFilesDataGrid.GetCellBounds(replayFilesDataGrid.SelectedIndex, 0);

                if (lastExtraAction > TimeSpan.FromMilliseconds(400))
                {
                    actionMenu.Items.Clear();

                    var item = actionMenu.AddMenuItem("OPEN".Localize(), 1, 0, -1, replayFilesDataGrid);
                    if (!MainFlightPage.CurrentSettings.LiveMode)
                    {
                        // && binds tighter than ||: true when any entry is ungrouped, or is in a
                        // different group and has no shared link.
                        if (files.Any(m => m.Group == null || m.Group != files[replayFilesDataGrid.SelectedIndex].Group && m.SharedLink==null))
                        {
                            item = actionMenu.AddMenuItem("SHARE".Localize(), 2, 1, -1, replayFilesDataGrid);
                            if(files[replayFilesDataGrid.SelectedIndex].Group!=null)
                            {
                                actionMenu.AddMenuItem("DELETE".Localize(), 4, -1, -1, replayFilesDataGrid);
                            }                           
                        }
                        else
                        {
                            // Shown only for entries that are not private, or that already have a
                            // shared link.
                            if(!files[replayFilesDataGrid.SelectedIndex].IsPrivated || files[replayFilesDataGrid.SelectedIndex].SharedLink!=null)
                            {
                                item = actionMenu.AddMenuItem("SHARE".Localize(), 2, 1, -1, replayFilesDataGrid);
                            }
                            if (files[replayFilesDataGrid.SelectedIndex].Group != null)
                                actionMenu.AddMenuItem("DELETE".Localize(), 4, -1, -1, replayFilesDataGrid);
                            else
                                actionMenu.AddMenuItem("DELETE".Localize(), 0, -1, -1, replayFilesDataGrid);
                        }
                        if (!files[replayFilesDataGrid.SelectedIndex].IsPrivated || files[replayFilesDataGrid.SelectedIndex].SharedLink != null)
                        {                                                 
                            actionMenu.AddMenuItem("EDIT_BUTTON_COMMENT", 3, -1, -1, replayFilesDataGrid);
                        }
                        else
                        {
                            // Offered for private unshared entries that have at most one user, or
                            // no user of type "cloud".
                            if (files[replayFilesDataGrid.SelectedIndex].Users.Length<=1 || !files[replayFilesDataGrid.SelectedIndex].Users.Any(m=>m.Type=="cloud"))
                            {
                                actionMenu.AddMenuItem("REMOVEFROMCLOUD", 5, -1, -1, replayFilesDataGrid);
                            }
                        }
                    }
                    else
                    {
                        actionMenu.AddMenuItem("DELETE", 0, -1, -1, replayFilesDataGrid);
                    }
                    // Captured here so comment editing and deleting refer to this row even if the
                    // selection changes while the menu is open.
                    editedEntry = files[replayFilesDataGrid.SelectedIndex];
                    // Anchored 112 px right of and 8 px below the first cell of the selected row.
                    contextMenu.ShowMenu(actionMenu, new Vector2(rect.X + 112, rect.Y + 8), this, replayFilesDataGrid, new Rectangle(rect.X, rect.Y + rect.Height, rect.Width, rect.Height), 1);
                    MainRunwayView.whenGetFocus = contextMenu;
                    lastExtraAction = TimeSpan.Zero;
                }
            }
        }
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            this.ListFiles();
            this.contextMenu.Inactive();
        }
        public override void OnNavigatedFrom(PageBase nextPage)
        {
            base.OnNavigatedFrom(nextPage);
            // Cleared so that, on the next visit, Udpate treats a sign-in as a first listing and
            // waits for the user object.
            listedOnce = false;
        }

        /// <summary>
        /// Both calls are queued on the UI thread because authentication can complete elsewhere.
        /// </summary>
        void CloudService_AuthenticationCompleted(object sender, EventArgs e)
        {
            MainRunwayView.Instance.RunOnUIThread(this.UpdateLiveModeStatus);
            MainRunwayView.Instance.RunOnUIThread(this.ListFiles);
        }        
        /// <summary>
        /// The grid shows its loading state until the cloud callback arrives. An empty result hides
        /// the grid and shows the no-replay text, and leaves the previous files list in place.
        /// </summary>
        void ListFiles()
        {
            MainRunwayView.Instance.RunOnUIThread(() =>
            {
                replayFilesDataGrid.IsLoading = true;

                DateTime start = DateTime.UtcNow;

                bool includeUnshared = MainFlightPage.CurrentSettings.IncludeLocalReplays;

                CloudService.Instance.GetFiles(MainFlightPage.CurrentSettings.ReplayPath, includeUnshared, (entries) =>
                {
                    replayFilesDataGrid.IsLoading = false;

                    listedOnce = true;
                    
                    if (entries.Length > 0)
                    {                      
                        replayFilesDataGrid.Visible = true;
                        noReplayFoundTextBlock.Visible = false;
                        this.files = entries.ToList();
                        replayFilesDataGrid.SetDataSource(this.files);

                        // Keeps at least 0.45 s between starting the load and resetting the
                        // scroll. For example, a fetch taking 0.15 s gives a 0.30 s wait. If the
                        // fetch took longer, the reset happens at once.
                        TimeSpan waitSpan = TimeSpan.FromSeconds(0.45f) - (DateTime.UtcNow - start);

                        if (waitSpan.TotalSeconds > 0)
                        {
                            Timer.RunAction(waitSpan, ()=>
                            {
                                replayFilesDataGrid.ResetScrolling();                        
                                if (Theme.HighLightSnakyIfAvailable)
                                {
                                    // Random.Next() is non-negative and files holds at least one
                                    // entry here, so the index is always in range.
                                    int index = Flight.CurrentInstance.Game.Random.Next() % files.Count;

                                    replayFilesDataGrid.SelectedIndex = index;
                                    // Deselects and reselects the random row twice, the second
                                    // time 200 ms later, so the highlight blinks.
                                    Timer.RunAction(waitSpan, r =>
                                    {
                                        replayFilesDataGrid.SelectedIndex = -1;
                                    }, () =>
                                    {
                                        replayFilesDataGrid.SelectedIndex = index;
                                    });
                                    Timer.RunAction(waitSpan + TimeSpan.FromMilliseconds(200f), r =>
                                    {
                                        replayFilesDataGrid.SelectedIndex = -1;
                                    }, () =>
                                    {
                                        replayFilesDataGrid.SelectedIndex = index;
                                    });
                                }
                            });
                        }
                        else
                        {
                            replayFilesDataGrid.ResetScrolling();    
                        }
                    }
                    else
                    {
                        replayFilesDataGrid.Visible = false;
                        noReplayFoundTextBlock.Visible = true;
                    }
                    // The button state is refreshed on the next update, after the new data source
                    // is in place.
                    MainRunwayView.Instance.CallOnUpdate(UpdateButtons);
                });
            });
        }
        public static ReplayMenuPage Instance { get; private set; }

        void ShareSelectedButton_ButtonClicked(object sender, EventArgs e)
        {
            ShareFileInternal();
        }
        void TerminateAsyncShare()
        {
            MainRunwayView.Instance.RunOnUIThread(()=>SharingFinished());
        }

        /// <summary>
        /// Acts only when a row is selected and buttonMode is above 0. Every entry in the selected
        /// row's group is shared in one request, as comma-separated ids. Every failure path ends in
        /// TerminateAsyncShare, so the spinner is always dismissed.
        /// </summary>
        public void ShareFileInternal()
        {
            if (replayFilesDataGrid.SelectedIndex != -1 && buttonMode > 0)
            {
                var entries = files.Where(m => m.Group == files[replayFilesDataGrid.SelectedIndex].Group);

                MainRunwayView.Instance.RunOnUIThread(()=> {
                    MainRunwayView.Instance.ShowSpinner();
                });

                var ids = string.Join(",", entries.Select(m => m.Id));
                CloudService.Instance.ShareAction(ids, false, null, (result, files) =>
                {
                    if (result)
                    {
                        // This files is the callback parameter, which shadows the field. Its first
                        // element is stored as the last shared replay.
                        MainFlightPage.CurrentSettings.LastSharedReplay = files[0];
                        MainFlightPage.CurrentSettings.SaveSettings();

#if IPHONE
                        NSUrl url = NSUrl.FromString(files[0].SharedLink);
                        MainRunwayView.Instance.RunOnUIThread(()=> {
                            // Both closing the spinner and completing the share sheet call
                            // SharingFinished.
                            MainRunwayView.Instance.dismissSpinner = SharingFinished;
                            UIActivityViewController activityViewController = new UIActivityViewController(new NSObject[] { new NSString(url.AbsoluteString) }, null);
                            UIViewController currentViewController = MainRunwayView.Instance.ViewController;
                            currentViewController.PresentViewController(activityViewController, true, null);
                            activityViewController.SetCompletionHandler((activityType, completed, returnedItems, error) =>
                            {
                                SharingFinished();
                            });
                        });
#endif
                    }
                    else
                    {
                        TerminateAsyncShare();
                    }
                }, () =>
                {
                    TerminateAsyncShare();
                }, (req, msg) =>
                {
                    TerminateAsyncShare();
                    CloudService.Instance.DefaultErrorCallback(req, msg);
                });
            }
        }
        /// <summary>
        /// Copies the stream into the replay folder under a fresh unique name, then imports that
        /// copy. Nothing happens without a main view. Errors become a user message.
        /// </summary>
        internal static void ImportFile(Stream importedFile)
        {
            if (MainRunwayView.Instance is MainRunwayView)
            {
                MainRunwayView.Instance.RunOnUIThread(() =>
                {
                    try
                    {
                        // Path.GetTempFileName creates a file in the temp folder. Only its name is
                        // reused here.
                        string outFile = Path.Combine(MainFlightPage.CurrentSettings.ReplayPath, Path.GetFileName(Path.GetTempFileName()));

                        using (Stream dest = File.Create(outFile))
                        {
                            importedFile.CopyTo(dest);
                        }

                        ImportFileInternal(outFile);
                    }
                    catch (Exception ex)
                    {
                        Flight.AddMessage("CouldNotImportFile".LocalizeFormat(ex.Message));
                    }
                });
            }
        }
        /// <summary>
        /// Writes the metadata JSON under a new name, queues the recording's move to that name, and
        /// saves the index entry. Uploading both files is deferred to the next update. Any failure
        /// becomes a message, and files already written stay on disk.
        /// </summary>
        static void ImportFileInternal(string rplFileLocation)
        {
            try
            {
                EntryMetadata metadata = EntryMetadata.CreateFromFile(rplFileLocation);
                metadata.Source = "import";

                string outFile = Path.Combine(MainFlightPage.CurrentSettings.ReplayPath, Path.GetFileName(Path.GetTempFileName()));
                string metadataFile = outFile + ReplayFileEntry.MetaDataExtension;
                string[] filepaths = { outFile, metadataFile };

                using (Stream dest = File.Create(metadataFile))
                {
                    // Never emitting type information keeps "__type" hints out of the JSON, so the
                    // file holds only the metadata fields.
                    DataContractJsonSerializerSettings jsonSettings = new DataContractJsonSerializerSettings()
                    {
                        EmitTypeInformation = EmitTypeInformation.Never
                    };
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(EntryMetadata), jsonSettings);
                    serializer.WriteObject(dest, metadata);
                }

                MainRunwayView.Instance.RunOnUIThread(() => rplFileLocation.EnqueueMove(outFile, MainFlightPage.CurrentSettings.ReplayPath));

                string rplFileName = Path.ChangeExtension(Path.GetFileName(outFile), ReplayFileEntry.FlightRecordingExtension);

                ReplayFileEntry replayFileEntry = new ReplayFileEntry
                {
                    FileName = rplFileName,
                    FullName = outFile,
                    IsInbox = false
                };
                replayFileEntry.ApplyMetadataAndOptional(metadata, true, false);
                replayFileEntry.SaveIndex(MainFlightPage.CurrentSettings.ReplayPath);

                MainRunwayView.Instance.CallOnUpdate(
                    () => CloudService.Instance.UploadFilesAsync(
                          MainFlightPage.CurrentSettings.ReplayPath, filepaths));

                Flight.AddMessage("FileImportSuccessful".LocalizeFormat(rplFileLocation, rplFileName), MessageBoxButtons.OK, null, replayFileEntry);
            }
            catch (Exception ex)
            {
                Flight.AddMessage("CouldNotImportFile".LocalizeFormat(ex.Message));
            }
        }
        
        /// <summary>
        /// With copyFile true, the picked file is copied first and the source stays untouched. With
        /// false, the given path itself is imported.
        /// </summary>
        internal static void ImportFile(string importedFile, bool copyFile = true)
        {
            if (MainRunwayView.Instance is MainRunwayView)
            {
                MainRunwayView.Instance.RunOnUIThread(() =>
                {
                    try
                    {
                        string outFile;

                        if (copyFile)
                        {
                            outFile = Path.Combine(MainFlightPage.CurrentSettings.ReplayPath, Path.GetFileName(Path.GetTempFileName()));

                            importedFile.CopyFile(outFile);
                        }
                        else
                        {
                            outFile = string.Copy(importedFile);
                        }

                        ImportFileInternal(outFile);
                    }
                    catch (Exception ex)
                    {
                        Flight.AddMessage("CouldNotImportFile".LocalizeFormat(ex.Message));
                    }
                });
            }
        }        
    }
}
